namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Localized strings by ID, looked up across the added string packages.
	/// </summary>
	public interface ILocalizationService
	{
		/// <summary>
		/// Add a package of strings from its XML text
		/// </summary>
		void AddPackage(string name, string xml);

		void RemovePackage(string name);

		void ClearPackages();

		/// <summary>
		/// Return the string by ID, null if no package holds it
		/// </summary>
		string GetStringByID(string stringID);

		string GetStringByID(string stringID, string replaceKey0, string replaceValue0);

		string GetStringByID(string stringID, string replaceKey0, string replaceValue0, string replaceKey1, string replaceValue1);

		string GetStringByID(string stringID, string[] replaceKeys, string[] replaceValues);

		string Locale { get; set; }
	}
}
