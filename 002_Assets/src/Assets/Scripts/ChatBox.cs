/*
 * Shows a game screen's chat and move-suggestion feed. Incoming game or discussion chats are
 * routed by their type code to helpers that clone a hidden template component, parent it under the
 * chat or suggestion holder, fill it in and schedule a scroll to the bottom. Suggestion and
 * game-end clones are kept in two lists so that later vote responses, team updates and stop or
 * disable calls can reach them. A move display disables and forgets all of those clones and adds a
 * move-break row. SetSize lays out the left chat/task panels and the right suggestion panel.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using CommonLib;

public class ChatBox : MonoBehaviour {

	/// <summary>
	/// The component fields below are templates: Awake hides them, and each new entry is a clone of
	/// one of them.
	/// </summary>
	[SerializeField]
	private ChatText chatText;
	[SerializeField]
	private MoveSuggestion moveSuggestion;
	[SerializeField]
	private MoveBreak chatMoveBreak;
	[SerializeField]
	private MoveBreak suggestionMoveBreak;
	/// <summary>
	/// These rows are never cloned here; SetSize only resizes them.
	/// </summary>
	[SerializeField]
	private List<TaskHistoryRow> taskHistoryList = new List<TaskHistoryRow>();
	[SerializeField]
	private GameChatInfoPanel chatInfoPanel;
	[SerializeField]
	private GameEndSuggestionPanel endSuggestionPanel;
	[SerializeField]
	private Transform chatHolder;
	[SerializeField]
	private Transform taskHolder;
	[SerializeField]
	private Transform suggestionHolder;
	[SerializeField]
	private ScrollRect chatScroller;
	[SerializeField]
	private ScrollRect taskScroller;
	[SerializeField]
	private ScrollRect suggestionScroller;

	/// <summary>
	/// Holds clones that can still take votes; makeAMove empties both lists but leaves the objects
	/// in the hierarchy.
	/// </summary>
	private List<MoveSuggestion> currentSuggestionList = new List<MoveSuggestion>();
	private List<GameEndSuggestionPanel> currentGameEndList = new List<GameEndSuggestionPanel>();

	/// <summary>
	/// Hides every template, and the task panel, so that only clones are ever visible.
	/// </summary>
	private void Awake() {
		chatText.gameObject.SetActive(false);
		moveSuggestion.gameObject.SetActive(false);
		chatMoveBreak.gameObject.SetActive(false);
		suggestionMoveBreak.gameObject.SetActive(false);
		chatInfoPanel.gameObject.SetActive(false);
		endSuggestionPanel.gameObject.SetActive(false);
		taskHolder.gameObject.SetActive(false);
	}

	/// <summary>
	/// A leftPanelWidth below 1, including the default -1, means half the parent. With parentWidth
	/// 800 and no second argument, left and right are both 400. The chat and task panels get x -197
	/// ((400-800)*0.5+3) and width 394, and the suggestion panel gets x 197 ((800-400)*0.5-3) and
	/// width 394.
	/// </summary>
	public void SetSize(float parentWidth, float leftPanelWidth = -1) {
		if (leftPanelWidth < 1) {
			leftPanelWidth = parentWidth * 0.5f;
		}
		float rightPanelWidth = parentWidth - leftPanelWidth;
		float tempSpace = (leftPanelWidth - parentWidth) * 0.5f + 3f;
		ViewUtils.SetXPos(chatHolder.parent.transform, tempSpace);
		ViewUtils.SetWidth(chatHolder.parent.transform, leftPanelWidth - 6f);
		ViewUtils.SetXPos(taskHolder.parent.transform, tempSpace);
		ViewUtils.SetWidth(taskHolder.parent.transform, leftPanelWidth - 6f);
		// In online coaching, the bottom offset of the chat and task panels becomes 83 units, and
		// their left offset is kept.
		if (GameTableController.Instance.IsOnlineCoaching) {
			RectTransform chatParent = (RectTransform)chatHolder.parent.transform;
			chatParent.offsetMin = new Vector2(chatParent.offsetMin.x, 83f);
			RectTransform taskParent = (RectTransform)taskHolder.parent.transform;
			taskParent.offsetMin = new Vector2(taskParent.offsetMin.x, 83f);
		}
		ViewUtils.SetXPos(suggestionHolder.parent.transform, (parentWidth - rightPanelWidth) * 0.5f - 3f);
		ViewUtils.SetWidth(suggestionHolder.parent.transform, rightPanelWidth - 6f);
		// Row widths end up 10 units narrower than the left width and 5 narrower than the right
		// width, and the suggestion move break a further 5 narrower.
		leftPanelWidth -= 10f;
		rightPanelWidth -= 5f;
		taskHistoryList.ForEach(item => {
			ViewUtils.SetWidth(item.transform, leftPanelWidth);
		});
		ViewUtils.SetWidth(chatText.transform, leftPanelWidth);
		ViewUtils.SetWidth(chatMoveBreak.transform, leftPanelWidth);
		ViewUtils.SetWidth(chatInfoPanel.transform, rightPanelWidth);
		ViewUtils.SetWidth(endSuggestionPanel.transform, rightPanelWidth);
		ViewUtils.SetWidth(moveSuggestion.transform, rightPanelWidth);
		ViewUtils.SetWidth(suggestionMoveBreak.transform, rightPanelWidth - 5f);
	}

	/// <summary>
	/// Casts the raw chatType to the enum; a type not listed falls through with nothing shown.
	/// </summary>
	public void ReceivedGameChat(GameChat gameChat) {
		switch ((MessageDataConstants.GameChatType)gameChat.chatType) {
		case MessageDataConstants.GameChatType.Suggestion:
			showSuggestion(gameChat);
			break;
		case MessageDataConstants.GameChatType.Draw:
		case MessageDataConstants.GameChatType.Resign:
		case MessageDataConstants.GameChatType.DrawAccept:
			showGameEndSuggestion(gameChat);
			break;
		case MessageDataConstants.GameChatType.MoveDisplay:
			makeAMove(gameChat);
			break;
		case MessageDataConstants.GameChatType.SimpleChat:
			showChat(gameChat.chatOwner, gameChat.chatMessage);
			break;
		case MessageDataConstants.GameChatType.Available:
		case MessageDataConstants.GameChatType.OnVacation:
			showGameChatInfo(gameChat);
			break;
		}
	}

	/// <summary>
	/// Only Variation and SimpleChat are handled. For a simple chat, the owner is read from
	/// whichever of the three subclasses the object is, and any other subclass or a null owner
	/// drops the message.
	/// </summary>
	public void ReceivedDiscussionChat(BaseDiscussionChat discussionChat, bool isWhiteMove) {
		MessageDataConstants.PuzzleChatType discussType = (MessageDataConstants.PuzzleChatType)discussionChat.chatType;
		switch (discussType) {
		case MessageDataConstants.PuzzleChatType.Variation:
			showSuggestion(discussionChat, isWhiteMove);
			break;
		case MessageDataConstants.PuzzleChatType.SimpleChat:
			BasePlayer chatOwner = null;
			if (discussionChat is PuzzleChat) {
				chatOwner = ((PuzzleChat)discussionChat).chatOwner;
			} else if (discussionChat is CourseChat) {
				chatOwner = ((CourseChat)discussionChat).chatOwner;
			} else if (discussionChat is OnlineCoachingChat) {
				chatOwner = ((OnlineCoachingChat)discussionChat).chatOwner;
			}
			if (chatOwner != null) {
				showChat(chatOwner, discussionChat.chatMessage);
			}
			break;
		}
	}

	/// <summary>
	/// Each submitted solution becomes its own suggestion row, in list order.
	/// </summary>
	public void UpdatePuzzleSolutions(List<SubmittedPuzzleVariation> puzzleSolutions, bool isWhiteMove) {
		int listCount = puzzleSolutions.Count;
		for (int i = 0; i < listCount; i++) {
			showSuggestion(puzzleSolutions[i], isWhiteMove);
		}
	}

	public void UpdateCourseSolutions(List<SubmittedCourseAnswer> courseAnswers, bool isWhiteMove) {
		int listCount = courseAnswers.Count;
		for (int i = 0; i < listCount; i++) {
			showSuggestion(courseAnswers[i], isWhiteMove);
		}
	}

	/// <summary>
	/// Suggestions are searched before game-end panels, and the first clone whose ChatID matches
	/// gets the response. An id with no match is ignored.
	/// </summary>
	public void ReceivedVote(ChatVoteResponse voteResponse) {
		int suggestionCount = currentSuggestionList.Count;
		for (int i = 0; i < suggestionCount; i++) {
			if (currentSuggestionList[i].ChatID == voteResponse.chatId) {
				currentSuggestionList[i].OnVoteResponse(voteResponse);
				return;
			}
		}
		int gamePanelCount = currentGameEndList.Count;
		for (int i = 0; i < gamePanelCount; i++) {
			if (currentGameEndList[i].ChatID == voteResponse.chatId) {
				currentGameEndList[i].OnVoteResponse(voteResponse);
				return;
			}
		}
	}

	/// <summary>
	/// Asks every tracked clone to recompute its vote state.
	/// </summary>
	public void TeamPlayersUpdated() {
		int suggestionCount = currentSuggestionList.Count;
		for (int i = 0; i < suggestionCount; i++) {
			currentSuggestionList[i].RefreshVote();
		}
		int gamePanelCount = currentGameEndList.Count;
		for (int i = 0; i < gamePanelCount; i++) {
			currentGameEndList[i].RefreshVote();
		}
	}

	public void AutoStopMovePlay() {
		int suggestionCount = currentSuggestionList.Count;
		for (int i = 0; i < suggestionCount; i++) {
			currentSuggestionList[i].StopMovePlay();
		}
	}

	public void DisableAllSuggestions() {
		int suggestionCount = currentSuggestionList.Count;
		for (int i = 0; i < suggestionCount; i++) {
			currentSuggestionList[i].DisableSuggestion();
		}
	}
	
	/// <summary>
	/// The four showSuggestion overloads differ only in their SetData call; the puzzle and course
	/// ones pass an extra true.
	/// </summary>
	private void showSuggestion(GameChat gameChat) {
		MoveSuggestion tempText = GameObject.Instantiate(moveSuggestion) as MoveSuggestion;
		tempText.transform.SetParent(suggestionHolder, false);
		tempText.gameObject.SetActive(true);
		tempText.SetData(gameChat);
		currentSuggestionList.Add(tempText);
		scrollDown(suggestionScroller);
	}
	private void showSuggestion(BaseDiscussionChat discussionChat, bool isWhiteMove) {
		MoveSuggestion tempText = GameObject.Instantiate(moveSuggestion) as MoveSuggestion;
		tempText.transform.SetParent(suggestionHolder, false);
		tempText.gameObject.SetActive(true);
		tempText.SetData(discussionChat, isWhiteMove);
		currentSuggestionList.Add(tempText);
		scrollDown(suggestionScroller);
	}
	private void showSuggestion(SubmittedPuzzleVariation submittedVariation, bool isWhiteMove) {
		MoveSuggestion tempText = GameObject.Instantiate(moveSuggestion) as MoveSuggestion;
		tempText.transform.SetParent(suggestionHolder, false);
		tempText.gameObject.SetActive(true);
		tempText.SetData(submittedVariation, isWhiteMove, true);
		currentSuggestionList.Add(tempText);
		scrollDown(suggestionScroller);
	}
	private void showSuggestion(SubmittedCourseAnswer courseAnswer, bool isWhiteMove) {
		MoveSuggestion tempText = GameObject.Instantiate(moveSuggestion) as MoveSuggestion;
		tempText.transform.SetParent(suggestionHolder, false);
		tempText.gameObject.SetActive(true);
		tempText.SetData(courseAnswer, isWhiteMove, true);
		currentSuggestionList.Add(tempText);
		scrollDown(suggestionScroller);
	}
	private void showGameEndSuggestion(GameChat gameChat) {
		GameEndSuggestionPanel tempText = GameObject.Instantiate(endSuggestionPanel) as GameEndSuggestionPanel;
		tempText.transform.SetParent(suggestionHolder, false);
		tempText.gameObject.SetActive(true);
		tempText.SetData(gameChat);
		currentGameEndList.Add(tempText);
		scrollDown(suggestionScroller);
	}
	/// <summary>
	/// Info panels are not added to any list, so votes, refreshes and disabling never reach them.
	/// </summary>
	private void showGameChatInfo(GameChat gameChat) {
		GameChatInfoPanel tempText = GameObject.Instantiate(chatInfoPanel) as GameChatInfoPanel;
		tempText.transform.SetParent(suggestionHolder, false);
		tempText.gameObject.SetActive(true);
		tempText.SetData(gameChat);
		scrollDown(suggestionScroller);
	}
	private void showChat(BasePlayer chatOwner, string chatMessage) {
		ChatText tempText = GameObject.Instantiate(chatText) as ChatText;
		tempText.transform.SetParent(chatHolder, false);
		tempText.gameObject.SetActive(true);
		tempText.SetChat(chatOwner, chatMessage);
		scrollDown(chatScroller);
	}
	/// <summary>
	/// Closes voting on everything so far: game-end panels and suggestions are disabled, then both
	/// lists are cleared.
	/// </summary>
	private void makeAMove(GameChat gameChat) {
		int suggestionCount = currentGameEndList.Count;
		for (int i = 0; i < suggestionCount; i++) {
			currentGameEndList[i].DisableSuggestion();
		}
		DisableAllSuggestions();
		currentGameEndList.Clear();
		currentSuggestionList.Clear();
		// With startingMoveNumber 12, isWhiteMove true and moveNotations "e4 e5", the label is
		// "13. e4"; with isWhiteMove false it is "12.  ...  e4". Only the first space-separated
		// token is shown.
		int moveNum = gameChat.startingMoveNumber;
		if (gameChat.isWhiteMove) {
			moveNum++;
		}
		string moveName = moveNum + "." + (gameChat.isWhiteMove ? " " : "  ...  ") + gameChat.moveNotations.Split(' ')[0];
		MoveBreak tempBreak = GameObject.Instantiate(suggestionMoveBreak) as MoveBreak;
		tempBreak.transform.SetParent(suggestionHolder, false);
		tempBreak.gameObject.SetActive(true);
		tempBreak.SetMoveName(moveName);
		// Both feeds are scrolled, even though the break row goes only under the suggestion
		// holder.
		scrollDown(chatScroller);
		scrollDown(suggestionScroller);
	}

	/// <summary>
	/// Sets the position 0.1 seconds later through Scene0Controller; a verticalNormalizedPosition
	/// of 0 is the bottom of a ScrollRect.
	/// </summary>
	private void scrollDown(ScrollRect scroller) {
		Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
			scroller.verticalNormalizedPosition = 0;
		});
	}
}
