namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Object that sets and reads its own properties by name, so loaders and animations can
	/// reach them without reflection.
	/// </summary>
	public interface IPropertyProvider
	{
		/// <summary>
		/// Set property value by name
		/// </summary>
		void SetProperty(string propName, object propValue);

		/// <summary>
		/// Return property value by name
		/// </summary>
		object GetProperty(string propName);
	}
}
