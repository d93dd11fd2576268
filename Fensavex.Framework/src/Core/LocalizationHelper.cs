namespace Fensavex.Framework.Core
{
    public class LocalizationHelper
    {
        /// <summary>
        /// With no localization service, or no package holding the ID, the ID is returned as the
        /// text, so callers always get a string.
        /// </summary>
        public static string GetStringByID(string stringID)
        {
            ILocalizationService service = (ILocalizationService)GameServiceHelper.GetService(typeof(ILocalizationService));
            if(service != null)
            {
                return service.GetStringByID(stringID) ?? stringID;
            }

            return stringID;
        }
    }
}
