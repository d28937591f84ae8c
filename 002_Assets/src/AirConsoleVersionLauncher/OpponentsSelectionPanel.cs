/*
 * Tab-style chooser for the kind of opponent. Initiate lays out two or four bottom buttons
 * depending on whether the player has an institution, creates five child panels and opens a
 * starting tab; it has to run before SetData or any click, since the panels are created there.
 * SetData then hands every panel its list type and the shared selection callback. A click turns
 * off all selected-marker images, slides the matching panel in, turns on its marker and refreshes
 * that panel. The marker images are the only record of the current tab, which ShowingView reads
 * back, and isInitiate keeps the startup selection silent.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsSelectionPanel : MonoBehaviour
{
    [SerializeField]
    Transform panelHolder;
    [SerializeField]
    GameObject teamBottomBar, oneVsOneBottomBar;
    [SerializeField]
    Button teamGroupOpponentButton, challengeAcademyButton;
    [SerializeField]
    GameObject teamGroupSelectedImage, challengeAcademySelectedImage;
    [SerializeField]
    Button fightInAGroupButton, fightAFriendButton, fightACoachButton, fightAComputerButton;
    [SerializeField]
    GameObject fightInAGroupSelectedImage, fightAFriendSelectedImage, fightACoachSelectedImage, fightAComputerSelectedImage;

    private List<Transform> teamGroupPanelList, oneVsOnePanelList;
    
    TeamSelectionPanel teamGroupOpponentPanel, fightAFriendPanel, fightACoachPanel, fightAComputerPanel;
    TeamOpponentSelectionPanel fightInAGroupPanel, challengeAcademyPanel;
    
    /// <summary>
    /// True only while Initiate runs, so the opening tab plays no click sound and slidePanel passes
    /// false to ViewUtils.SlidePanels.
    /// </summary>
    private bool isInitiate;

    public void Initiate()
    {
        isInitiate = true;

        teamBottomBar.SetActive(false);
        oneVsOneBottomBar.SetActive(true);
        // The bottom bar's width is split evenly among the buttons that are shown.
        float width = ((RectTransform)oneVsOneBottomBar.transform).sizeDelta.x;
        float newWidth = 0;
        List<Transform> activeList = new List<Transform>();

        // An institution id of 0 or less leaves only the friend and computer buttons at half width
        // each; otherwise all four share the bar at a quarter each.
        if (GlobalData.Instance.CurrentInstitutionID <= 0)
        {
            fightInAGroupButton.gameObject.SetActive(false);
            fightACoachButton.gameObject.SetActive(false);
            newWidth = width / 2;
            activeList.Add(fightAFriendButton.transform);
            activeList.Add(fightAComputerButton.transform);
        }
        else
        {
            fightInAGroupButton.gameObject.SetActive(true);
            fightACoachButton.gameObject.SetActive(true);
            newWidth = width / 4;
            activeList.Add(fightInAGroupButton.transform);
            activeList.Add(fightAFriendButton.transform);
            activeList.Add(fightACoachButton.transform);
            activeList.Add(fightAComputerButton.transform);
        }

        for (int i = 0; i < activeList.Count; ++i)
        {
            ViewUtils.SetWidth(activeList[i], newWidth);
            // Each button is centred in its share: for a width of 800 with four buttons, newWidth
            // is 200 and the centres are -300, -100, 100 and 300; with two buttons they are -200
            // and 200.
            ViewUtils.SetXPos(activeList[i], -(width * 0.5f) + (newWidth * (i + 0.5f)));
        }

        // All five panels are created under the same holder, but only the two
        // TeamOpponentSelectionPanel instances get an Initiate call.
        fightInAGroupPanel = PrefabHandler.Instance.getNewPrefab<TeamOpponentSelectionPanel>(panelHolder);
        fightAFriendPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder);
        fightACoachPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder);
        fightAComputerPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder);
        challengeAcademyPanel = PrefabHandler.Instance.getNewPrefab<TeamOpponentSelectionPanel>(panelHolder);

        fightInAGroupPanel.Initiate();
        challengeAcademyPanel.Initiate();

        // This list holds every panel the one against one tabs slide between, so each click
        // handler passes it to slidePanel.
        oneVsOnePanelList = new List<Transform>();
        oneVsOnePanelList.Add(fightInAGroupPanel.transform);
        oneVsOnePanelList.Add(fightAFriendPanel.transform);
        oneVsOnePanelList.Add(fightACoachPanel.transform);
        oneVsOnePanelList.Add(fightAComputerPanel.transform);
        oneVsOnePanelList.Add(challengeAcademyPanel.transform);

        // A player with an institution starts on the group tab; otherwise the friend tab opens if
        // the profile list for the current institution id has entries, or else the computer tab.
        if (GlobalData.Instance.CurrentInstitutionID > 0)
        {
            FightInAGroupClicked();
        }
        else
        {
            if (SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true).Count > 0)
            {   // Opponents are available
                FightAFriendClicked();
            }
            else
            {   // No opponets yet
                FightAComputerClicked();
            }
        }
        // From here on, clicks are treated as user actions with sound and animation.
        isInitiate = false;
    }

    public void SetData(TeamSelectionPanel.SelectionChangeCallback selectionChange, long selectedGroupID)
    {
        // All five panels share the same callback and preselected group id, so a pick in any tab
        // reports through one function; three of them also get a null and a text string.
        fightInAGroupPanel.SetData(TeamSelectionPanel.PanelListType.OnlyAcademyGroups, selectionChange, selectedGroupID);
        fightAFriendPanel.SetData(TeamSelectionPanel.PanelListType.OnlyAcademyFriends, selectionChange, selectedGroupID, null, "You do not have any friends to start the game with.\nPlease make some friends by playing games and chatting with them.");

        fightACoachPanel.SetData(TeamSelectionPanel.PanelListType.OnlyCoaches, selectionChange, selectedGroupID, null, "Coming Soon");
        fightAComputerPanel.SetData(TeamSelectionPanel.PanelListType.ComputerLevel, selectionChange, selectedGroupID, null, "Coming Soon");
        
        challengeAcademyPanel.SetData(TeamSelectionPanel.PanelListType.OtherAcademyList, selectionChange, selectedGroupID);
    }

    public void ShowingView()
    {
        // The first active marker decides which panel is refreshed; because every click clears all
        // markers before setting one, at most one is active, and with none active nothing is
        // refreshed.
        if (fightInAGroupSelectedImage.activeSelf)
        {
            fightInAGroupPanel.ShowingView();
        }
        else if (fightAFriendSelectedImage.activeSelf)
        {
            fightAFriendPanel.ShowingView();
        }
        else if (fightACoachSelectedImage.activeSelf)
        {
            fightACoachPanel.ShowingView();
        }
        else if (fightAComputerSelectedImage.activeSelf)
        {
            fightAComputerPanel.ShowingView();
        }
        else if (challengeAcademySelectedImage.activeSelf)
        {
            challengeAcademyPanel.ShowingView();
        }
    }

    public void TeamGroupOpponentClicked()
    {
        if(!teamGroupSelectedImage.activeSelf)
        {
            if (!isInitiate)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            clearAllTeamOpponentSelection();
            slidePanel(teamGroupOpponentPanel.transform, teamGroupSelectedImage, teamGroupOpponentButton, teamGroupPanelList);
            teamGroupOpponentPanel.ShowingView();
        }
    }

    public void ChallengeAcademyClicked()
    {
        // Clicking the tab that is already selected does nothing, with no sound and no slide.
        if (!challengeAcademySelectedImage.activeSelf)
        {
            if (!isInitiate)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            // The one against one clear also turns off the challenge marker, so this tab behaves
            // as a sixth member of that group and slides among oneVsOnePanelList.
            clearAllOneVsOneSelection();
            slidePanel(challengeAcademyPanel.transform, challengeAcademySelectedImage, challengeAcademyButton, oneVsOnePanelList);
            challengeAcademyPanel.ShowingView();
        }
    }

    private void clearAllTeamOpponentSelection()
    {
        teamGroupSelectedImage.SetActive(false);
        challengeAcademySelectedImage.SetActive(false);
    }

    public void FightInAGroupClicked()
    {
        if (!fightInAGroupSelectedImage.activeSelf)
        {
            if (!isInitiate)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            clearAllOneVsOneSelection();
            slidePanel(fightInAGroupPanel.transform, fightInAGroupSelectedImage, fightInAGroupButton, oneVsOnePanelList);
            fightInAGroupPanel.ShowingView();
        }
    }
	
	
	public void FightAFriendClicked()
    {
        if (!fightAFriendSelectedImage.activeSelf)
        {
            if (!isInitiate)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            clearAllOneVsOneSelection();
            slidePanel(fightAFriendPanel.transform, fightAFriendSelectedImage, fightAFriendButton, oneVsOnePanelList);
            fightAFriendPanel.ShowingView();
        }
    }

    public void FightACoachClicked()
    {
        if (!fightACoachSelectedImage.activeSelf)
        {
            if (!isInitiate)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            clearAllOneVsOneSelection();
            slidePanel(fightACoachPanel.transform, fightACoachSelectedImage, fightACoachButton, oneVsOnePanelList);
            fightACoachPanel.ShowingView();
        }
    }

    public void FightAComputerClicked()
    {
        if(!fightAComputerSelectedImage.activeSelf)
        {
            if (!isInitiate)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            clearAllOneVsOneSelection();
            slidePanel(fightAComputerPanel.transform, fightAComputerSelectedImage, fightAComputerButton, oneVsOnePanelList);
            fightAComputerPanel.ShowingView();
        }
    }

    /// <summary>
    /// Only the academy challenge panel uses the institution list.
    /// </summary>
    public void OnAllInstutionResponse(AllInstitutionResponse allInstitution)
    {
        challengeAcademyPanel.OnAllInstitutionResponse(allInstitution);
    }

    private void clearAllOneVsOneSelection()
    {
        // All five markers go off before slidePanel turns one on, which keeps ShowingView's
        // single-marker rule.
        fightInAGroupSelectedImage.SetActive(false);
        fightAFriendSelectedImage.SetActive(false);
        fightACoachSelectedImage.SetActive(false);
        fightAComputerSelectedImage.SetActive(false);
        challengeAcademySelectedImage.SetActive(false);
    }

    private void slidePanel(Transform panel, GameObject selectedImage, Button selectedButton, List<Transform> panelList)
    {
        // Slide first, then mark; moving the button to last sibling makes Unity UI draw it above
        // the other buttons.
        ViewUtils.SlidePanels(panelList, panel, !isInitiate);
        selectedImage.SetActive(true);
        selectedButton.transform.SetAsLastSibling();
    }
}
