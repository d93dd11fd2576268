using System;

namespace Fensavex.Framework.GameLogic
{
	/// <summary>
	/// Game run by the game holder.
	/// </summary>
	public interface IFensavexGame
	{
		bool Initialize(Object context);

		void Update();

		void Freeze();

		void UnFreeze();

		void Terminate(bool force);
	}
}
