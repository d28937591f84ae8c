/*
 * Shows predefined chat rows, reusing rows from earlier calls before cloning the template for
 * extra messages; every row gets the same callback.
 */
using CommonLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static CommonLib.CommonUtils;

public class PredefinedChatListPopup : BasePopup {
	[SerializeField] private PredefinedChatRow chatRow;

	List<PredefinedChatRow> predefinedChatList = new List<PredefinedChatRow> ();

	public void SetData (List<string> chatList, GenericCallbackWithData callbackWithData) {
		// Hiding every pooled row first keeps rows beyond the new list's length hidden.
		clearAll ();
		int i = 0;
		// Example: with 3 pooled rows and 5 messages, rows 0-2 are reused, and the second loop
		// clones rows for indexes 3 and 4.
		int min = Mathf.Min (predefinedChatList.Count, chatList.Count);
		int max = chatList.Count;
		PredefinedChatRow pcr = null;
		for (; i < min; i++) {
			pcr = predefinedChatList[i];
			pcr.SetData (chatList[i], callbackWithData);
			pcr.gameObject.SetActive (true);
		}

		for (; i < max; i++) {
			pcr = Instantiate (chatRow);
			pcr.transform.SetParent (chatRow.transform.parent, false);
			pcr.SetData (chatList[i], callbackWithData);
			pcr.gameObject.SetActive (true);
			predefinedChatList.Add (pcr);
		}
	}

	private void clearAll () {
		int i = 0, max = predefinedChatList.Count;
		for (; i < max; i++) {
			predefinedChatList[i].gameObject.SetActive (false);
		}
	}
}
