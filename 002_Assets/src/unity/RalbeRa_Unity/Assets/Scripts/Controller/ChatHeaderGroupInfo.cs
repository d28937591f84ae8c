/*
 * Header of the group info view. In landscape it shows only the close button, otherwise only the
 * back button. LoadingChatGroupInfoView sets the group name. Back goes through
 * ChatController.OnBackButtonClicked while close calls CloseGroupInfoPanel, each after a click
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class ChatHeaderGroupInfo : MonoBehaviour 
{    
    [SerializeField]
    private GameObject backButton = null;

    [SerializeField]
    private GameObject closeButton = null;

    [SerializeField]
    private Text groupNameText = null;

    private void Awake()
    {
        backButton.SetActive(!GlobalData.Instance.IsLandscape);
        closeButton.SetActive(GlobalData.Instance.IsLandscape);
    }

    public void LoadingChatGroupInfoView(ChatGroup chatGroup)
    {
        groupNameText.text = chatGroup.groupName;
    }

    public void OnGroupInfoClicked()
    {

    }

    public void OnBackButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        ChatController.Instance.OnBackButtonClicked();
    }

    public void OnCloseButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        ChatController.Instance.CloseGroupInfoPanel();
    }
}
