/*
 * Wraps the system guide as a service. The Begin methods take a callback and a state object, and
 * the IAsyncResult the callback receives goes to the matching End method to get the keyboard text,
 * message box choice or storage device. The Show methods open guide screens for a player. IsTrial
 * reports a cached trial state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Queued access to the system guide: requests start one at a time on later Updates.
	/// </summary>
	public interface IGuideService
	{
		/// <summary>
		/// Returns void, so the IAsyncResult reaches the caller only through the callback.
		/// </summary>
		void BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state);
		void BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state);
		void BeginShowStorageDeviceSelector(AsyncCallback callback, object state);
		void BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state);
		/// <summary>
		/// The size and directory count state how much storage the chosen device must offer.
		/// </summary>
		void BeginShowStorageDeviceSelector(int sizeInBytes, int directoryCount, AsyncCallback callback, object state);
		void BeginShowStorageDeviceSelector(PlayerIndex player, int sizeInBytes, int directoryCount, AsyncCallback callback, object state);

		string EndShowKeyboardInput(IAsyncResult result);
		/// <summary>
		/// Nullable like XNA's Guide.EndShowMessageBox, where null means the box closed without a
		/// button being chosen.
		/// </summary>
		int? EndShowMessageBox(IAsyncResult result);
		StorageDevice EndShowStorageDeviceSelector(IAsyncResult result);

		void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients);
		void ShowFriendRequest(PlayerIndex player, Gamer gamer);
		void ShowFriends(PlayerIndex player);
		void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients);
		void ShowGamerCard(PlayerIndex player, Gamer gamer);
		void ShowMarketplace(PlayerIndex player);
		void ShowMessages(PlayerIndex player);
		void ShowPlayerReview(PlayerIndex player, Gamer gamer);
		void ShowPlayers(PlayerIndex player);
		/// <summary>
		/// As in XNA's Guide.ShowSignIn, paneCount is 1, 2 or 4, and onlineOnly limits sign-in to
		/// online profiles.
		/// </summary>
		void ShowSignIn(int paneCount, bool onlineOnly);

		/// <summary>
		/// Trial state as of the last poll
		/// </summary>
		bool IsTrial();
	}
}
