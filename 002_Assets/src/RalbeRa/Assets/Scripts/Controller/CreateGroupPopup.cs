/*
 * Popup for creating a chat group. Two toggles act as a pair choosing academy or global. Selecting
 * one makes it non-interactable and turns the other off and interactable, so the chosen toggle
 * cannot be unticked directly. OnCreateClick checks the name length and sends a CreateGroup
 * message with the current institution id for academy or 0 for global.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class CreateGroupPopup : BasePopup
{
    [SerializeField]
    private Text groupName = null;

    [SerializeField]
    private Toggle academyButton = null;

    [SerializeField]
    private Toggle globalButton = null;

    [SerializeField]
    private Text academyNameText = null;

    [SerializeField]
    private GameObject academySelectionPanel = null;

    [SerializeField]
    private Transform groupNameInput = null;

    [SerializeField]
    private Transform createButton = null;

    private void Start()
    {
        // Academy is selected first. Without an institution id above 0 the academy panel is
        // hidden, and the name input and create button move up to y = -170 and -300.
        AcademySelected(true);

        if (GlobalData.Instance.CurrentInstitutionID > 0)
        {
            academyNameText.text = GlobalData.Instance.CurrentInstitution.institutionName;
        }
        else
        {
            academySelectionPanel.SetActive(false);
            ViewUtils.SetYPos(groupNameInput, -170);
            ViewUtils.SetYPos(createButton, -300);
        }
    }

    public void OnCreateClick()
    {
        string groupName = this.groupName.text;
        // Names shorter than 5 characters are not sent; an information popup on Layer2 explains
        // the rule instead.
        if (groupName.Length >= 5)
        {
            int institutionId = academyButton.isOn ? GlobalData.Instance.CurrentInstitutionID : 0;

            CreateGroup message = new CreateGroup();
            message.groupName = groupName;
            message.institutionId = institutionId;
            MessageHandler.Instance.SendMessage(message);
        }
        else
        {
            InformationPopup information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            information.SetMessage("Invalid Group Name", "Group name should be at least 5 letters in length.", "Okay");
            information.showPopup();
        }
    }

    public void GlobalSelected(bool isOn)
    {
        // The interactable check stops this from running again when the handler fires for a toggle
        // that is already chosen.
        if (isOn && globalButton.interactable)
        {
            globalButton.interactable = false;
            academyButton.interactable = true;
            academyButton.isOn = false;
        }
    }

    public void AcademySelected(bool isOn)
    {
        if (isOn && academyButton.interactable)
        {
            academyButton.interactable = false;
            globalButton.interactable = true;
            globalButton.isOn = false;
        }
    }

    protected override void onCloseComplete()
    {
        // The busy cursor is hidden once the close has finished, after the base close handling.
        base.onCloseComplete();
        PopupLayer.Instance.HideBusyCursor();
    }
}
