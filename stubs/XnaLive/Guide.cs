// Stand-in for XNA's Xbox LIVE parts (Microsoft.Xna.Framework.GamerServices.Guide), which MonoGame
// lacks; not rebuilt: no system overlay is shown (a test may mark it shown).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    /// <summary>
    /// The overlay shows only while a test sets SimulateVisible. Dialogs answer, after their Begin call has returned, as dismissed
    /// (no button, no text); the storage device selector answers with the one device. The LIVE
    /// screens have nothing to show and return at once. The game runs in trial mode.
    /// </summary>
    public static class Guide
    {
        private static volatile bool _simulateTrialMode = true;
        private static volatile bool _simulateVisible;

        public static bool IsVisible
        {
            get { return _simulateVisible; }
        }

        /// <summary>
        /// For tests only: true marks the overlay shown, false (the default) hidden.
        /// </summary>
        public static bool SimulateVisible
        {
            get { return _simulateVisible; }
            set { _simulateVisible = value; }
        }

        public static bool IsTrialMode
        {
            get { return _simulateTrialMode; }
        }

        /// <summary>
        /// For tests only: true (the default) keeps the game in trial mode, false runs it as the
        /// full game.
        /// </summary>
        public static bool SimulateTrialMode
        {
            get { return _simulateTrialMode; }
            set { _simulateTrialMode = value; }
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (buttons == null)
            {
                throw new ArgumentNullException("buttons");
            }
            return LiveAsyncResult.Begin(delegate { return (int?)null; }, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return LiveAsyncResult.End<int?>(result);
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            return LiveAsyncResult.Begin(delegate { return (string)null; }, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return LiveAsyncResult.End<string>(result);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return LiveAsyncResult.Begin(delegate { return StorageDevice.TheDevice; }, callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return BeginShowStorageDeviceSelector(callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(int sizeInBytes, int directoryCount, AsyncCallback callback, object state)
        {
            return BeginShowStorageDeviceSelector(callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, int sizeInBytes, int directoryCount, AsyncCallback callback, object state)
        {
            return BeginShowStorageDeviceSelector(callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return LiveAsyncResult.End<StorageDevice>(result);
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }

        public static void ShowFriendRequest(PlayerIndex player, Gamer gamer)
        {
        }

        public static void ShowFriends(PlayerIndex player)
        {
        }

        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
        }

        public static void ShowGamerCard(PlayerIndex player, Gamer gamer)
        {
        }

        /// <summary>
        /// Nothing can be bought here, so trial mode stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowMessages(PlayerIndex player)
        {
        }

        public static void ShowPlayerReview(PlayerIndex player, Gamer gamer)
        {
        }

        public static void ShowPlayers(PlayerIndex player)
        {
        }

        /// <summary>
        /// Profiles are signed in by GamerServicesComponent; there is no sign-in screen.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }
}
