/*
 * Holds a property-key constant and NavigationLoadItem, a record pairing a target control and a
 * property name with the ID of a source control.
 */
using Microsoft.Xna.Framework;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI.SceneManagement
{
    public class SceneLoadingContextProperties
    {
        /// <summary>
        /// Key string whose value is its own name.
        /// </summary>
        public static readonly string NavigationData = "NavigationData";
    }

    /// <summary>
    /// All three values are fixed by the constructor; the type exposes no setters.
    /// </summary>
    public class NavigationLoadItem
    {
        // targetControl and Property Name represents the context we need to setup.
        private UIControl _targetControl;
        private string _propName;
        private string _sourceControlID;

        public NavigationLoadItem(UIControl targetControl, string propName, string sourceControlID)
        {
            _targetControl = targetControl;
            _propName = propName;
            _sourceControlID = sourceControlID;
        }

        public UIControl TargetControl { get { return _targetControl; } }
        public string PropertyName { get { return _propName; } }
        public string SourceControlID { get { return _sourceControlID; } }
    }
}
