/*
 * Lazily creates a single SpriteBatch on the engine's graphics device and returns that same
 * instance to every caller, so all text renderers share it.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.Core;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T2D;
using GarageGames.Torque.T3D;
using GarageGames.Torque.XNA;

namespace Fensavex.Framework.UI.Text
{
	/// <summary>
	/// Class that encapsolates creation of a SpriteBatch object
	/// </summary>
	public class SpriteBatchFactory
	{
		static SpriteBatch _spriteBatch;

		static SpriteBatchFactory()
		{
			_spriteBatch = null;
		}

		public static SpriteBatch GetSpriteBatch()
		{
			// The batch is built on the first request, so the game's graphics device must exist
			// before the first call.
			if (_spriteBatch == null)
				_spriteBatch = new SpriteBatch(TorqueEngineComponent.Instance.Game.GraphicsDevice);
			return _spriteBatch;
		}
	}
}
