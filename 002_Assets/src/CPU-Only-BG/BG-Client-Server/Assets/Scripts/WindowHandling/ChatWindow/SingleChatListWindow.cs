using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Messages;
using CommonLib;

public class SingleChatListWindow : MonoBehaviour {

	[SerializeField] private GameObject listHolder;
	[SerializeField] private ScrollRect scroll;
	[SerializeField] private InputField chatInput;

	[SerializeField] private MyChatView myChatView;
	[SerializeField] private OpponentsChatView opponentsChatView;
	[SerializeField] private GroupInfoMessageView groupInfoMessageView;

	public void SetChats(List<SingleChat> chatList)
	{
		clearAllRows();

		int size = chatList.Count;
		for (int i = 0; i < size; i++)
		{
			// Skip scrolling for each message and scroll once after the whole list is added.
			AddChat(chatList[i], false);
		}
		scrollDown();
		ChatGroup chatGroup = ChatController.Instance.CurrentChatGroup;
		// A group chat with fewer than two members opens the add-participants flow.
		if(!chatGroup.isSingleUser && chatGroup.membersList.Count < 2)
		{
			ChatController.Instance.OnAddParticipants();
		}
	}

	private List<GameLinkPrefab> gameLinkPrefabList = new List<GameLinkPrefab>();
	private List<MyChatView> myChatList = new List<MyChatView>();
	private List<OpponentsChatView> opponentsChatList = new List<OpponentsChatView>();
	private List<GroupInfoMessageView> groupInfoList = new List<GroupInfoMessageView>();

	/// <summary>
	/// Rows are hidden, not destroyed. The add methods reuse hidden rows before creating new ones.
	/// </summary>
	private void clearAllRows()
	{
		int size = gameLinkPrefabList.Count;
		for (int i = 0; i < size; i++)
		{
			gameLinkPrefabList[i].gameObject.SetActive(false);
		}

		size = myChatList.Count;
		for (int i = 0; i < size; i++)
		{
			myChatList[i].gameObject.SetActive(false);
		}

		size = opponentsChatList.Count;
		for (int i = 0; i < size; i++)
		{
			opponentsChatList[i].gameObject.SetActive(false);
		}

		size = groupInfoList.Count;
		for (int i = 0; i < size; i++)
		{
			groupInfoList[i].gameObject.SetActive(false);
		}
	}

	public void AddChat(SingleChat singleChat, bool scrollDown = true)
	{
		// Read before adding the row, so auto-scroll happens only if the user was already at the
		// bottom (0 is the bottom).
		bool isScrolledEnd = scroll.verticalNormalizedPosition < 0.01f;
		switch((MessageDataConstants.SingleChatType)singleChat.chatType)
		{
		case MessageDataConstants.SingleChatType.UserAdd:
		case MessageDataConstants.SingleChatType.UserRemove:
		case MessageDataConstants.SingleChatType.UserLeft:
		case MessageDataConstants.SingleChatType.ChangeGroupName:
		case MessageDataConstants.SingleChatType.ChangeGroupIcon:
		case MessageDataConstants.SingleChatType.GroupCreated:
			addGroupInfoView(singleChat);
			break;
		case MessageDataConstants.SingleChatType.GameLink:
		case MessageDataConstants.SingleChatType.GameDeleteLink:
			addGameLink(singleChat);
			break;
		case MessageDataConstants.SingleChatType.SimpleChat:
			if(singleChat.chatOwner.playerId == PlayerInfo.Instance.playerId)
			{
				addMyChatView(singleChat);
			}
			else
			{
				addOpponentsChatView(singleChat);
			}
			break;
		}

		if(scrollDown && isScrolledEnd)
		{
			this.scrollDown();
		}
	}

	private void scrollDown()
	{
		// Deferred by 0.1 s so the position is applied after the newly added rows are in place.
		Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
			scroll.verticalNormalizedPosition = 0;
		});
	}

	private void addGroupInfoView(SingleChat singleChat)
	{
		GroupInfoMessageView view = null;
		int size = groupInfoList.Count;
		for (int i = 0; i < size; i++)
		{
			if(!groupInfoList[i].gameObject.activeSelf)
			{
				view = groupInfoList[i];
				break;
			}
		}

		if(view == null)
		{
			view = Instantiate(groupInfoMessageView);
			view.transform.SetParent(groupInfoMessageView.transform.parent, false);
			groupInfoList.Add(view);
		}

		view.gameObject.SetActive(true);
		// Reused rows keep their old position, so move them last to keep message order.
		view.transform.SetAsLastSibling();
		view.SetData(singleChat);
	}

	private void addMyChatView(SingleChat singleChat)
	{
		MyChatView view = null;
		int size = myChatList.Count;
		for (int i = 0; i < size; i++)
		{
			if(!myChatList[i].gameObject.activeSelf)
			{
				view = myChatList[i];
				break;
			}
		}

		if(view == null)
		{
			view = Instantiate(myChatView);
			view.transform.SetParent(myChatView.transform.parent, false);
			myChatList.Add(view);
		}

		view.gameObject.SetActive(true);
		view.transform.SetAsLastSibling();
		view.SetData(singleChat);
	}

	private void addOpponentsChatView(SingleChat singleChat)
	{
		OpponentsChatView view = null;
		int size = opponentsChatList.Count;
		for (int i = 0; i < size; i++)
		{
			if(!opponentsChatList[i].gameObject.activeSelf)
			{
				view = opponentsChatList[i];
				break;
			}
		}

		if(view == null)
		{
			view = Instantiate(opponentsChatView);
			view.transform.SetParent(opponentsChatView.transform.parent, false);
			opponentsChatList.Add(view);
		}

		view.gameObject.SetActive(true);
		view.transform.SetAsLastSibling();
		view.SetData(singleChat);
	}

	private void addGameLink(SingleChat singleChat)
	{
		GameLinkPrefab gameLinkPrefab = null;
		GameLinkPrefab emptyLinkPrefab = null;
		bool shouldExpand = true;
		int size = gameLinkPrefabList.Count;
		for(int i=0; i<size; i++)
		{
			if(gameLinkPrefabList[i].gameObject.activeSelf)
			{
				// A visible card with the same link ID is updated in place without the expand
				// animation, and is moved to the bottom.
				if(gameLinkPrefabList[i].GameLinkID != singleChat.gameLink?.gameLinkId)
				{
					continue;
				}
				gameLinkPrefab = gameLinkPrefabList[i];
				shouldExpand = false;
				break;
			}
			else if(emptyLinkPrefab == null)
			{
				emptyLinkPrefab = gameLinkPrefabList[i];
			}
		}

		if((MessageDataConstants.SingleChatType)singleChat.chatType == MessageDataConstants.SingleChatType.GameDeleteLink)
		{
			// A delete for a missing link, or one at Canceled or later, only shrinks an existing
			// card. It never creates one.
			if(singleChat.gameLink == null || (MessageDataConstants.GameLinkStatus)singleChat.gameLink.linkStatus >= MessageDataConstants.GameLinkStatus.Canceled)
			{
				if(gameLinkPrefab != null)
				{
					gameLinkPrefab.ShrinkMe(true);
				}
				return;
			}
		}

		if(gameLinkPrefab == null)
		{
			if(emptyLinkPrefab == null)
			{
				// New cards go under the same parent as the chat rows, so they sort among
				// messages.
				gameLinkPrefab = PrefabHandler.Instance.getNewPrefab<GameLinkPrefab>(myChatView.transform.parent, true);
				gameLinkPrefabList.Add(gameLinkPrefab);
			}
			else
			{
				gameLinkPrefab = emptyLinkPrefab;
			}
		}
		gameLinkPrefab.ExpandMe(shouldExpand);
		gameLinkPrefab.SetGameLink(singleChat.gameLink);
		gameLinkPrefab.transform.SetAsLastSibling();
	}

	public void OnSendChatButtonClick()
	{
		// Empty input is not sent, but the click is still logged.
		if(chatInput.text.Length > 0)
		{
			ChatController.Instance.OnSendChat(chatInput.text);
			chatInput.text = "";
		}
		TrackingUtility.Instance.LogEvent("ChatSendClicked", "ChatPopup", "", "", "");
	}
}
