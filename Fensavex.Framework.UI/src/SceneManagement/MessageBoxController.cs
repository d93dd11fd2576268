using System;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Event;
using Fensavex.Framework.UI.Behaviors;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// A collection of methods that are useful for showing message boxes on the screen.
    /// </summary>
    public class MessageBoxController
    {
        /// <summary>
        /// Shows a message box with the given header and body text and a variable amount of buttons.
        /// </summary>
        public static void ShowMessageBox(string messageBoxPath,
            string headerTextID, string bodyTextID, string[] buttonTextIDs)
        {
            // An empty string is rejected the same as null; both throw ArgumentException naming
            // the parameter rather than ArgumentNullException.
            if (messageBoxPath == null || String.Empty == messageBoxPath)
            {
                throw new ArgumentException("messageBoxPath");
            }

            if (headerTextID == null || String.Empty == headerTextID)
            {
                throw new ArgumentException("headerTextID");
            }

            if (bodyTextID == null || String.Empty == bodyTextID)
            {
                throw new ArgumentException("bodyTextID");
            }

            // An empty button array is accepted, so a message box with no buttons can be described
            // here; only null is rejected.
            if (buttonTextIDs == null)
            {
                throw new ArgumentException("buttonTextIDs");
            }

            MessageBoxDescription messageBoxDescription = new MessageBoxDescription(
                headerTextID, bodyTextID, buttonTextIDs);

            // Validation here repeats in the two-argument overload, so a bad path is caught before
            // the description is built.
            ShowMessageBox(messageBoxPath, messageBoxDescription);
        }

        /// <summary>
        /// Shows a message box as defined by the given path
        /// </summary>
        /// <param name="messageBoxPath">root relative path to .xml file (include extension)</param>
        public static void ShowMessageBox(string messageBoxPath)
        {
            if (messageBoxPath == null || String.Empty == messageBoxPath)
            {
                throw new ArgumentException("messageBoxPath");
            }

            // A null description means the behaviors of the loaded box get no header, body or
            // button text from this call.
            ShowMessageBox(messageBoxPath, null);
        }

        /// <summary>
        /// Shows a message box as defined by the given path in the SceneManager
        /// </summary>
        /// <param name="messageBoxPath">xml file path (include extension)</param>
        /// <param name="messageBoxDescription">Context-specific information needed by the behaviors for this message box</param>
        public static void ShowMessageBox(string messageBoxPath, MessageBoxDescription messageBoxDescription)
        {
            if (messageBoxPath == null || String.Empty == messageBoxPath)
            {
                throw new ArgumentException("messageBoxPath");
            }

            // The service is cast without a null check, so showing a message box before the event
            // service is registered throws.
            IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

            // The true flag keeps the scene underneath visible, the same flag a NavButtonBehavior
            // sets through StayVisible.
            SceneNavigateForwardEventArgs args = new SceneNavigateForwardEventArgs(messageBoxPath, true, messageBoxDescription);
            // Navigation is posted as an event rather than done directly, so the box appears only
            // when the event service dispatches it.
            eventService.PostEvent(UILibEvents.Scene_NavigateForward, null, args);
        }
    }
}
