namespace Fensavex.Framework.Core
{
    public class LocalizationHelper
    {
        /// <summary>
        /// With no localization service the ID is returned as the text, so callers always get a
        /// string.
        /// </summary>
        public static string GetStringByID(string stringID)
        {
            ILocalizationService service = (ILocalizationService)GameServiceHelper.GetService(typeof(ILocalizationService));
            if(service != null)
            {
                return service.GetStringByID(stringID);
            }

            return stringID;
        }
    }
}
