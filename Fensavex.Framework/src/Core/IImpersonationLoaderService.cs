namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Loads persons from XML into the impersonation service.
	/// </summary>
	public interface IImpersonationLoaderService
	{
		void SetPersonContainer(BasePersonContainer container);

		void SetXmlHelper(IPersonXmlHelper xmlHelper);

		/// <summary>
		/// Load persons from XML text
		/// </summary>
		void LoadPersons(string valueXml);
	}
}
