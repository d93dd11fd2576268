/*
 * Groups the static event IDs for the results of loading and saving user settings, for the start
 * of a load and for load readiness, under EventIDAttribute.
 */
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Core
{
    [EventIDAttribute]
    public class UserSettingsEvents
    {
        public static EventID UserSettingsLoadResult;
        public static EventID UserSettingsSaveResult;
        public static EventID UserSettingsBeginLoad;
        public static EventID UserSettingsReadyToLoad;
    }
}
