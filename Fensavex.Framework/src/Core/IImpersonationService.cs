namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Read access to the loaded persons.
	/// </summary>
	public interface IImpersonationService
	{
		int PersonCount { get; }

		PersonInfo GetPersonByIndex(int index);

		PersonInfo GetPersonByID(ulong id);
	}
}
