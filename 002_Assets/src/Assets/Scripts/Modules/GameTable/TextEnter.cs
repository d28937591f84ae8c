/*
 * Manages the game chat input bar. Awake sets its layout for online coaching, landscape or
 * portrait; the bar sends typed text through GameTableController and shows an unread-message
 * badge. gameMenuButton is created only in portrait outside coaching, or later by
 * RemoveArrowButton, so SetMenuCallback has no effect until one of those has run.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class TextEnter : MonoBehaviour {
	[SerializeField] private InputField chatInput;
	[SerializeField] private RectTransform sendButton;
	[SerializeField] private GameObject bottomBarArrow;
	[SerializeField] private GameObject chatNotifIcon;
	[SerializeField] private Text chatNotifText;

	private GameMenuButton gameMenuButton;
    private bool isOpponentsChat;
    private void Awake() {
		// In coaching, the arrow is hidden, and both the input field and the bar end 7 units from
		// their parent's right edge.
		if (GameTableController.Instance.IsOnlineCoaching) {
			if (bottomBarArrow != null) {
				bottomBarArrow.SetActive(false);
			}
			chatInput.transform.GetComponent<RectTransform>().offsetMax = new Vector2(-7, chatInput.transform.GetComponent<RectTransform>().offsetMax.y);
			((RectTransform)transform).offsetMax = new Vector2(-7, ((RectTransform)transform).offsetMax.y);
		}
		else {
			// In landscape, only the input field is narrowed. In portrait, a menu button is
			// instantiated as a child instead.
			if (GlobalData.Instance.IsLandscape) {
				Vector2 inputFieldOffset = chatInput.transform.GetComponent<RectTransform>().offsetMax;
				chatInput.transform.GetComponent<RectTransform>().offsetMax = new Vector2(-7, inputFieldOffset.y);
				if (bottomBarArrow != null) {
					bottomBarArrow.SetActive(false);
				}
			}
			else {
				gameMenuButton = PrefabHandler.Instance.getNewPrefab<GameMenuButton>(transform, true);
			}
		}
	}
    /// <summary>
    /// Write-only. When true, sent messages carry team id -1 instead of the player's own team id.
    /// </summary>
    public bool IsOpponentsChat {
        set {
            isOpponentsChat = value;
        }
    }
    /// <summary>
    /// The x value is negated, so a positive rightEdge pulls the right edge inward. The default of
    /// 0 keeps it flush.
    /// </summary>
    public void SetRightEdgeValue(float rightEdge = 0) {
        ((RectTransform)transform).offsetMax = new Vector2(-rightEdge, ((RectTransform)transform).offsetMax.y);
    }
    public void SetPlaceHolder(string placeHolderValue) {
        chatInput.placeholder.GetComponent<Text>().text = placeHolderValue;
    }

    /// <summary>
    /// Turns the bar into a read-only status line by removing the arrow and making the input both
    /// non-interactable and disabled.
    /// </summary>
    public void SetAsPuzzleStatusCheck() {
        RemoveArrowButton();
        chatInput.interactable = false;
        chatInput.enabled = false;
    }
    
    /// <summary>
    /// Ensures a menu button exists, reserves 60 units on the right of the input field, moves the
    /// send button to x = 250, and hides the arrow.
    /// </summary>
    public void RemoveArrowButton() {
        if (gameMenuButton == null) {
            gameMenuButton = PrefabHandler.Instance.getNewPrefab<GameMenuButton>(transform, true);
        }
        Vector2 inputFieldOffset = chatInput.transform.GetComponent<RectTransform>().offsetMax;
        chatInput.transform.GetComponent<RectTransform>().offsetMax = new Vector2(-60, inputFieldOffset.y);
        ViewUtils.SetXPos(sendButton, 250);
        if (bottomBarArrow != null) {
            bottomBarArrow.SetActive(false);
        }
    }
	public void SetMenuCallback(CommonUtils.GenericCallback clickCallback) {
		if (gameMenuButton != null) {
			gameMenuButton.ClickCallback = clickCallback;
		}
	}
	public void DisableChat() {
		chatInput.enabled = false;
	}
    public void OnSendButtonClick() {
        // Empty text is ignored. Text is sent only while the current controller is
        // GameTableController and the game is not complete. The field is cleared only after a
        // send, so text typed in other cases stays in place.
        if (chatInput.text.Length > 0) {
            if (BaseController.Instance is GameTableController && !GameTableController.Instance.IsGameComplete) {
                AudioObject.Instance.PlayButtonClick();
                GameTableController.Instance.OnSendGameChat(chatInput.text, isOpponentsChat? -1 : GameTableController.Instance.MyTeamID);
                chatInput.text = "";
            }
        }
    }
    public void UpdateGameChatNotification() {
        int totalUnread = GameTableController.Instance.TotalUnreadMessages;
        if (totalUnread > 0) {
            // The badge caps at 999, so 1500 unread messages show as "999".
            if (totalUnread >999) {
                totalUnread = 999;
            }
            chatNotifIcon.SetActive(true);
            chatNotifText.text = $"{totalUnread}";
        }
        else {
            chatNotifIcon.SetActive(false);
            chatNotifText.text = "";
        }
    }
    public void OnBottomBarSlideClicked() {
        AudioObject.Instance.PlayButtonClick();
        // The bottom bar may not exist, and in that case the click only plays the sound.
        if (GameBottomBar.Instance != null) {
            GameBottomBar.Instance.SlideOpen(true);
        }
    }
}
