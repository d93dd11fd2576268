namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Object that releases its resources, and those of its children, when its scene goes away.
	/// </summary>
	public interface IFensavexDisposable
	{
		void FensavexDispose();
	}
}
