/*
 * Shows tournaments in three tabs (EvteFen, Others, Academy), each with sub-panels for running,
 * upcoming and completed tournaments. Awake lays out the tab buttons, status buttons and panels,
 * hides the academy tab unless an institution is set, and creates an empty view list for each tab
 * and status. SetData sorts the response into per-tab, per-status item lists, fills the views one
 * item per frame through coroutines, then preselects a tab and status from a priority value worked
 * out while sorting. While isPreselecting is true, the Selected methods skip the click sound and
 * slide panels without animation.
 */
using DG.Tweening;
using Messages;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentListPopup : BasePopup
{
    [SerializeField]
    private RectTransform listContent;

    [SerializeField]
    private RectTransform runningButton;
    [SerializeField]
    private RectTransform runningCheckbox;
    [SerializeField]
    private GameObject runningRightMark;
    [SerializeField]
    private TextMeshProUGUI runningText;

    [SerializeField]
    private RectTransform upcomingButton;
    [SerializeField]
    private RectTransform upcomingCheckbox;
    [SerializeField]
    private GameObject upcomingRightMark;
    [SerializeField]
    private TextMeshProUGUI upcomingText;

    [SerializeField]
    private RectTransform completedButton;
    [SerializeField]
    private RectTransform completedCheckbox;
    [SerializeField]
    private GameObject completedRightMark;
    [SerializeField]
    private TextMeshProUGUI completedText;

    [SerializeField]
    private Button evteFenButton;
    [SerializeField]
    private Button othersButton;
    [SerializeField]
    private Button academyButton;

    [SerializeField]
    private Image evteFenLogo;
    [SerializeField]
    private TextMeshProUGUI evteFenButtonName;
    [SerializeField]
    private Image othersLogo;
    [SerializeField]
    private TextMeshProUGUI othersButtonName;
    [SerializeField]
    private Image academyLogo;
    [SerializeField]
    private TextMeshProUGUI academyName;

    [SerializeField]
    private GameObject evteFenSelectedImage;
    [SerializeField]
    private GameObject othersSelectedImage;
    [SerializeField]
    private GameObject academySelectedImage;

    /// <summary>
    /// Tab panels, indexed 0 EvteFen, 1 Others, 2 Academy; Awake and the tab handlers rely on this
    /// order.
    /// </summary>
    [SerializeField]
    private List<Transform> mainPanelList = new List<Transform>();

    [SerializeField]
    private GameObject evteFenNotifIcon;
    [SerializeField]
    private Text evteFenNotifText;
    [SerializeField]
    private GameObject otherNotifIcon;
    [SerializeField]
    private Text othersNotifText;
    [SerializeField]
    private GameObject academyNotifIcon;
    [SerializeField]
    private Text academyNotifText;

    /// <summary>
    /// One reusable view list per status index (0 running, 1 upcoming, 2 completed).
    /// SetViewCoroutine appends to these and nothing here removes from them, so views are kept
    /// across SetData calls.
    /// </summary>
    private List<List<TournamentItemView>> evteFenTournamentItemViewList = new List<List<TournamentItemView>>();
    private List<List<TournamentItemView>> othersTournamentItemViewList = new List<List<TournamentItemView>>();
    private List<List<TournamentItemView>> academyTournamentItemViewList = new List<List<TournamentItemView>>();

    /// <summary>
    /// Parents for newly created item views, indexed by status like the view lists.
    /// </summary>
    [SerializeField]
    private List<Transform> evteFenListHolder;
    [SerializeField]
    private List<Transform> othersListHolder;
    [SerializeField]
    private List<Transform> academyListHolder;

    /// <summary>
    /// Status panels slid by SelectedRunning, SelectedUpcoming and SelectedCompleted. The count of
    /// evteFenTournamentList sets how many status slots all three tabs get.
    /// </summary>
    [SerializeField]
    private List<Transform> evteFenTournamentList;
    [SerializeField]
    private List<Transform> othersTournamentList;
    [SerializeField]
    private List<Transform> academyTournamentList;

    /// <summary>
    /// True only while SetData makes its automatic selection, so the Selected methods can tell it
    /// apart from a user click.
    /// </summary>
    private bool isPreselecting = false;

    protected override void Awake()
    {
        base.Awake();

        // Logo bounds default to 220 by 70. In landscape they become 250 wide and the academy
        // button height minus 10.
        int logoMaxHeight = 70;
        int logoMaxWidth = 220;
        if (GlobalData.Instance.IsLandscape)
        {
            logoMaxWidth = 250;
            logoMaxHeight = (int)((RectTransform)academyButton.transform).rect.height - 10;
        }
        // The academy tab and panel start hidden. They are shown only when CurrentInstitutionID >
        // 0, which also raises the column count from 2 to 3.
        academyButton.gameObject.SetActive(false);
        mainPanelList[2].gameObject.SetActive(false);
        int totalColumn = 2;
        if (GlobalData.Instance.CurrentInstitutionID > 0)
        {
            academyButton.gameObject.SetActive(true);
            mainPanelList[2].gameObject.SetActive(true);
            academyLogo.sprite = CommonSprites.Instance.AcademyLogo;
            ViewUtils.SetNativeSize(academyLogo, logoMaxWidth, logoMaxHeight);
            academyName.text = GlobalData.Instance.CurrentInstitution.institutionName;
            totalColumn++;
        }
        
        // Columns split the parent width equally, and positions are column centres around the
        // parent centre. Example: parent 900 with 3 columns gives width 300 and x = -300, 0, 300.
        // With 2 columns, width 450 gives -225 and 225, and the hidden academy tab is placed at
        // 675.
        float popupWidth = ((RectTransform)academyButton.transform.parent.transform).rect.width;
        float width = popupWidth / totalColumn;

        float xPositionCounter = (width - popupWidth) * 0.5f;
        //EvteFen panel and tab button
        ViewUtils.SetWidth(evteFenButton.transform, width);
        ViewUtils.SetXPos(evteFenButton.transform, xPositionCounter);
        ViewUtils.SetXPos(mainPanelList[0], xPositionCounter);
        xPositionCounter += width;

        //Others
        ViewUtils.SetWidth(othersButton.transform, width);
        ViewUtils.SetXPos(othersButton.transform, xPositionCounter);
        ViewUtils.SetXPos(mainPanelList[1], xPositionCounter);
        xPositionCounter += width;

        //Academy
        ViewUtils.SetWidth(academyButton.transform, width);
        ViewUtils.SetXPos(academyButton.transform, xPositionCounter);
        ViewUtils.SetXPos(mainPanelList[2], xPositionCounter);

        // The three status buttons share 97% of listContent's width, and the other 3% is split
        // into four margins. Example: width 1000 gives buttons of 323.33, margin 7.5 and gap
        // 330.83, so the buttons sit at -330.83, 0 and 330.83.
        float totalButtonWith = listContent.rect.width*0.97f;
        float singleButtonWidth = totalButtonWith/3;
        float marginSpace = (listContent.rect.width - totalButtonWith)/4;
        float inBetweenGap = singleButtonWidth + marginSpace;
        ViewUtils.SetWidth(runningButton, singleButtonWidth);
        ViewUtils.SetXPos(runningButton, -inBetweenGap);
        ViewUtils.SetWidth(upcomingButton, singleButtonWidth);
        ViewUtils.SetXPos(upcomingButton, 0);
        ViewUtils.SetWidth(completedButton, singleButtonWidth);
        ViewUtils.SetXPos(completedButton, inBetweenGap);

        if (GlobalData.Instance.IsLandscape)
        {
            handleLandscapeView(width, logoMaxWidth, logoMaxHeight);
        }
        else
        {
            // In portrait the academy name is clamped to the column width, and every tab panel is
            // stretched to listContent's height.
            ViewUtils.SetWidth(academyName.transform, academyName.preferredWidth< width ? academyName.preferredWidth : width);
            float mainPanelHeight = listContent.rect.height;
            foreach (Transform mainPanel in mainPanelList)
            {
                ViewUtils.SetHeight(mainPanel, mainPanelHeight);
            }
        }
        
        // Creates one empty view list per status slot for each tab. SetData's coroutines index
        // these lists, so Awake has to run before SetData.
        for (int i = 0; i < evteFenTournamentList.Count; i++)
        {
            othersTournamentItemViewList.Add(new List<TournamentItemView>());
            academyTournamentItemViewList.Add(new List<TournamentItemView>());
            evteFenTournamentItemViewList.Add(new List<TournamentItemView>());
        }
    }

    /// <summary>
    /// The first argument is the tab column width from Awake. Centres each status checkbox and its
    /// label as one group inside its button, raises listContent's bottom offset to 110, scales the
    /// tab panels, and places each tab's logo beside its name.
    /// </summary>
    private void handleLandscapeView(float singleButtonWidth, int logoMaxWidth, int logoMaxHeight)
    {
        float smallGap = 15;
        float width = runningCheckbox.rect.width;
        // Room left for a label after the checkbox and two 15-unit gaps. Each label gets this
        // width first, and then its width is set to its preferred width.
        float totalSmalGap = (runningButton.rect.width - width) - (smallGap * 2);
        
        //First button
        ViewUtils.SetWidth(runningText.transform, totalSmalGap);
        ViewUtils.SetWidth(runningText.transform, runningText.preferredWidth);
        float singleSmalWidth = width + smallGap + runningText.preferredWidth;
        // Centres the checkbox-plus-label group on zero. Example: checkbox 40, label 100, gap 15
        // gives a group of 155. The checkbox goes to -57.5 and the label to -57.5 + 70 + 15 =
        // 27.5, so as centres the group spans -77.5 to 77.5.
        float panelStart = 0 - (singleSmalWidth - width) * 0.5f;
        ViewUtils.SetXPos(runningCheckbox, panelStart);
        panelStart += ((width + runningText.preferredWidth)*0.5f) + smallGap;
        ViewUtils.SetXPos(runningText.transform, panelStart);
        
        //Second button
        ViewUtils.SetWidth(upcomingText.transform, totalSmalGap);
        ViewUtils.SetWidth(upcomingText.transform, upcomingText.preferredWidth);
        singleSmalWidth = width + smallGap + upcomingText.preferredWidth;
        panelStart = 0 - (singleSmalWidth - width) * 0.5f;
        ViewUtils.SetXPos(upcomingCheckbox, panelStart);
        panelStart += ((width + upcomingText.preferredWidth) * 0.5f) + smallGap;
        ViewUtils.SetXPos(upcomingText.transform, panelStart);

        //Third button
        ViewUtils.SetWidth(completedText.transform, totalSmalGap);
        ViewUtils.SetWidth(completedText.transform, completedText.preferredWidth);
        singleSmalWidth = width + smallGap + completedText.preferredWidth;
        panelStart = 0 - (singleSmalWidth - width) * 0.5f;
        ViewUtils.SetXPos(completedCheckbox, panelStart);
        panelStart += ((width + completedText.preferredWidth) * 0.5f) + smallGap;
        ViewUtils.SetXPos(completedText.transform, panelStart);
        listContent.offsetMin = new Vector2(listContent.offsetMin.x, 110);

        //Main panel
        float tournamentButtonWidth = ((RectTransform)mainPanelList[0].transform).sizeDelta.x;
        float scaleX = GlobalData.Instance.CurrentInstitutionID > 0 ? singleButtonWidth / tournamentButtonWidth : 1;
        float panelHeight = listContent.rect.height / scaleX;
        foreach (Transform mainPanel in mainPanelList)
        {
            mainPanel.localScale = new Vector3(scaleX, scaleX);
            ViewUtils.SetHeight(mainPanel, panelHeight);
        }

        // Subtracts the logo's maximum width from the column to leave room for the name. Each name
        // below is clamped to that room and given the logo's height.
        singleButtonWidth = singleButtonWidth - logoMaxWidth;
        //Logo and Text
        float academyTextWidth = academyName.preferredWidth < singleButtonWidth ? academyName.preferredWidth : singleButtonWidth;
        float othersButtonTextWidth = othersButtonName.preferredWidth < singleButtonWidth ? othersButtonName.preferredWidth : singleButtonWidth;
        float evteFenButtonTextWidth = evteFenButtonName.preferredWidth < singleButtonWidth ? evteFenButtonName.preferredWidth : singleButtonWidth;
        ViewUtils.SetSize(academyName.transform, academyTextWidth, logoMaxHeight);
        ViewUtils.SetSize(othersButtonName.transform, othersButtonTextWidth, logoMaxHeight);
        ViewUtils.SetSize(evteFenButtonName.transform, evteFenButtonTextWidth, logoMaxHeight);
        ViewUtils.SetNativeSize(othersLogo, logoMaxWidth, logoMaxHeight);
        ViewUtils.SetNativeSize(evteFenLogo, logoMaxWidth, logoMaxHeight);
        
        //Positioning
        float smallTotalWidth = evteFenLogo.rectTransform.rect.width * 1.1f + evteFenButtonTextWidth;
        float xPosition = (evteFenLogo.rectTransform.sizeDelta.x - smallTotalWidth) * 0.5f;
        ViewUtils.SetPosition(evteFenLogo.transform, xPosition, 0);
        xPosition = evteFenLogo.rectTransform.sizeDelta.x * 0.6f;
        ViewUtils.SetPosition(evteFenButtonName.transform, xPosition, 0);

        smallTotalWidth = othersLogo.rectTransform.rect.width * 1.1f + othersButtonTextWidth;
        xPosition = (othersLogo.rectTransform.sizeDelta.x - smallTotalWidth) * 0.5f;
        ViewUtils.SetPosition(othersLogo.transform, xPosition, 0);
        xPosition = othersLogo.rectTransform.sizeDelta.x * 0.6f;
        ViewUtils.SetPosition(othersButtonName.transform, xPosition, 0);

        smallTotalWidth = academyLogo.rectTransform.rect.width * 1.1f + academyTextWidth;
        xPosition = (academyLogo.rectTransform.sizeDelta.x - smallTotalWidth) * 0.5f;
        ViewUtils.SetPosition(academyLogo.transform, xPosition, 0);
        xPosition = academyLogo.rectTransform.sizeDelta.x * 0.6f;
        ViewUtils.SetPosition(academyName.transform, xPosition, 0);
    }
    
    /// <summary>
    /// Rebuilds all lists from the response. Private items go to Academy, items whose organiser id
    /// equals EVTEFEN_ORGANISER_ID go to EvteFen, and the rest go to Others. Each tab keeps a
    /// running priority returned by addTournamentItem.
    /// </summary>
    public void SetData(TournamentListResponse tournamentList, TournamentItem showExcept)
	{
		HeaderText = "Tournaments";

        List<List<TournamentItem>> othersTournamensList = new List<List<TournamentItem>>();
        List<List<TournamentItem>> academyTournamensList = new List<List<TournamentItem>>();
        List<List<TournamentItem>> evteFenTournamensList = new List<List<TournamentItem>>();

        // Temporary buckets per status slot. addTournamentItem writes to indices 0 to 2, so at
        // least three slots are needed.
        for (int i = 0; i < evteFenTournamentList.Count; i++)
        {
            othersTournamensList.Add(new List<TournamentItem>());
            academyTournamensList.Add(new List<TournamentItem>());
            evteFenTournamensList.Add(new List<TournamentItem>());
        }

        int tournamentOthers = 0;
        int tournamentAcademy = 0;
        int tournamentEvteFen = 0;

        foreach (TournamentItem tournamentItem in tournamentList.itemList)
        {
            // A null showExcept skips nothing. Otherwise the item with the same tID is left out of
            // every list.
            if (showExcept != null && tournamentItem.tID == showExcept.tID)
            {
                continue;
            }
            if (tournamentItem.isPrivate) //Academy tournament
            {
                tournamentAcademy = addTournamentItem(academyTournamensList, tournamentItem, tournamentAcademy);
            }
            else
            {
                if (tournamentItem.organiser.id == ValueConstants.EVTEFEN_ORGANISER_ID)   //evtefen tournament
                {
                    tournamentEvteFen = addTournamentItem(evteFenTournamensList, tournamentItem, tournamentEvteFen);
                }
                else  //Others tournament
                {
                    tournamentOthers = addTournamentItem(othersTournamensList, tournamentItem, tournamentOthers);
                }
            }
        }
        // Starts three coroutines per status slot, which run side by side. SetData returns before
        // the views are filled, since each coroutine fills one item per frame.
        for (int i = 0; i < evteFenTournamentList.Count; i++)
        {
            StartCoroutine(SetViewCoroutine(othersTournamensList[i], othersTournamentItemViewList[i], othersListHolder[i]));
            StartCoroutine(SetViewCoroutine(academyTournamensList[i], academyTournamentItemViewList[i], academyListHolder[i]));
            StartCoroutine(SetViewCoroutine(evteFenTournamensList[i], evteFenTournamentItemViewList[i], evteFenListHolder[i]));
        }
        // Priority 5 wins over 4, 4 over 3, and 3 over 2. Levels 5 and 3 check EvteFen, Others,
        // Academy in that order and open Running. Levels 4 and 2 check EvteFen, Academy, Others
        // and open Upcoming. Otherwise (0 or 1) EvteFen and Completed are shown. Example: EvteFen
        // at 1 and Others at 3 gives Others with Running. In landscape the tab calls return at
        // once, so only the status changes.
        isPreselecting = true;
        if (tournamentEvteFen == 5)
        {
            SelectedEvteFen();
            SelectedRunning();
        }
        else if (tournamentOthers == 5)
        {
            SelectedOthers();
            SelectedRunning();
        }
        else if (tournamentAcademy == 5)
        {
            SelectedAcademy();
            SelectedRunning();
        }
        else if (tournamentEvteFen == 4)
        {
            SelectedEvteFen();
            SelectedUpcoming();
        }
        else if (tournamentAcademy == 4)
        {
            SelectedAcademy();
            SelectedUpcoming();
        }
        else if (tournamentOthers == 4)
        {
            SelectedOthers();
            SelectedUpcoming();
        }
        else if (tournamentEvteFen == 3)
        {
            SelectedEvteFen();
            SelectedRunning();
        }
        else if (tournamentOthers == 3)
        {
            SelectedOthers();
            SelectedRunning();
        }
        else if (tournamentAcademy == 3)
        {
            SelectedAcademy();
            SelectedRunning();
        }
        else if (tournamentEvteFen == 2)
        {
            SelectedEvteFen();
            SelectedUpcoming();
        }
        else if (tournamentAcademy == 2)
        {
            SelectedAcademy();
            SelectedUpcoming();
        }
        else if (tournamentOthers == 2)
        {
            SelectedOthers();
            SelectedUpcoming();
        }
        else
        {
            SelectedEvteFen();
            SelectedCompleted();
        }
        isPreselecting = false;
    }

    /// <summary>
    /// Puts the item in its status slot and returns the tab's updated priority. Completed items go
    /// to slot 2 and raise the priority to at least 1. Items with startsIn &gt; 1000 go to slot 1;
    /// if joined they set it to 4, otherwise they raise it to at least 2. All other items go to
    /// slot 0 and set it outright to 5 if joined or 3 if not, replacing any earlier value, so the
    /// value depends on item order.
    /// </summary>
    private int addTournamentItem(List<List<TournamentItem>> tournamentList, TournamentItem tournamentItem, int tournamentPriority)
    {

        if (tournamentItem.isCompleted)
        {
            tournamentList[2].Add(tournamentItem);
            //All are completed
            if (tournamentPriority < 1)
                tournamentPriority = 1;
        }
        else if (tournamentItem.startsIn > 1000)
        {
            tournamentList[1].Add(tournamentItem);
            //Joined upcoming tournament is most priority, running tournaments are secondary.
            if (tournamentItem.joined)
                tournamentPriority = 4;
            else if (tournamentPriority < 2)
                tournamentPriority = 2;
        }
        else
        {
            tournamentList[0].Add(tournamentItem);
            //Live joined tournament has more priority, live open tournament has priority.
            tournamentPriority = tournamentItem.joined ? 5 : 3;
        }
        return tournamentPriority;
    }

    /// <summary>
    /// Fills one status slot's views from its items, one item per frame. Every existing view is
    /// hidden first, then the first min(views, items) views get data. If there are more items than
    /// views, the extra views are requested from PrefabHandler under listHolder, added to the list
    /// and filled. Example: 4 views and 6 items hide 4, fill 4 over four frames, create 2 and fill
    /// them over two more frames. With 6 views and 4 items, the last two stay hidden. An empty item
    /// list leaves every view hidden.
    /// </summary>
    private IEnumerator SetViewCoroutine(List<TournamentItem> tournamentList, List<TournamentItemView> viewList, Transform listHolder)
	{
		int totalItemView = viewList.Count;
		int totalTournaments = tournamentList.Count;
		int min = totalItemView < totalTournaments ? totalItemView : totalTournaments;
        int remainingTournament;
        for (int i = 0; i < totalItemView; i++)
        {
            viewList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < min; i++)
		{
			viewList[i].SetData(tournamentList[i]);
			yield return null;
		}
		remainingTournament = totalTournaments - totalItemView;
		if (remainingTournament>0)
        {
			viewList.AddRange(PrefabHandler.Instance.getPrefabList<TournamentItemView>(remainingTournament, listHolder, true));
			for (int i = totalItemView; i < totalTournaments; i++)
			{
				viewList[i].SetData(tournamentList[i]);
				yield return null;
			}
		}
    }

	public void OnClickCreate()
	{
		// Opens the shared CreateTournamentPopup on the second popup layer.
		PrefabHandler.Instance.getSingleTonPrefabs<CreateTournamentPopup>(PopupLayer.Instance.Layer2, true).showPopup(0f);
	}

	/// <summary>
	/// Tab handlers do nothing in landscape, not even the sound. The click sound plays only for
	/// user clicks. Selecting the tab that is already selected changes nothing else.
	/// </summary>
	public void SelectedEvteFen()
	{
        if (GlobalData.Instance.IsLandscape)
        {
            return;
        }
		if (!isPreselecting)
        {
			AudioObject.Instance.PlayButtonClick();
        }
		if (!evteFenSelectedImage.activeSelf)
		{
			clearAllSelection();
			// Slides to panel 0, animated only for user clicks. Moving the button to the last
			// sibling draws it above the other tabs.
			ViewUtils.SlidePanels(mainPanelList, mainPanelList[0], !isPreselecting);
			evteFenSelectedImage.SetActive(true);
			evteFenButton.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Same flow as SelectedEvteFen, for panel 1.
	/// </summary>
	public void SelectedOthers()
	{
        if (GlobalData.Instance.IsLandscape)
        {
            return;
        }
		if (!isPreselecting)
        {
			AudioObject.Instance.PlayButtonClick();
        }
		if (!othersSelectedImage.activeSelf)
		{
			clearAllSelection();
			ViewUtils.SlidePanels(mainPanelList, mainPanelList[1], !isPreselecting);
			othersSelectedImage.SetActive(true);
			othersButton.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Same flow as SelectedEvteFen, for panel 2. It is reached only when the academy tab is
	/// visible or during preselection.
	/// </summary>
	public void SelectedAcademy()
	{
        if (GlobalData.Instance.IsLandscape)
        {
            return;
        }
		if (!isPreselecting)
        {
			AudioObject.Instance.PlayButtonClick();
        }
		if (!academySelectedImage.activeSelf)
		{
			clearAllSelection();
			ViewUtils.SlidePanels(mainPanelList, mainPanelList[2], !isPreselecting);
			academySelectedImage.SetActive(true);
			academyButton.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Hides every tab's selected image so exactly one can be turned on after it.
	/// </summary>
	private void clearAllSelection()
	{
		evteFenSelectedImage.SetActive(false);
		othersSelectedImage.SetActive(false);
		academySelectedImage.SetActive(false);
	}

	/// <summary>
	/// Status handlers run in both orientations. They slide the status panels of all three tabs to
	/// the same index, so switching tabs keeps the chosen status.
	/// </summary>
	public void SelectedRunning()
	{
		if (!isPreselecting)
        {
			AudioObject.Instance.PlayButtonClick();
        }
		if (!runningRightMark.activeSelf)
		{
			clearAllRightMark();
			ViewUtils.SlidePanels(evteFenTournamentList, evteFenTournamentList[0], !isPreselecting);
			ViewUtils.SlidePanels(othersTournamentList, othersTournamentList[0], !isPreselecting);
			ViewUtils.SlidePanels(academyTournamentList, academyTournamentList[0], !isPreselecting);
			runningRightMark.SetActive(true);
		}
	}
	/// <summary>
	/// Same flow as SelectedRunning, for status index 1.
	/// </summary>
	public void SelectedUpcoming() 
	{
		if (!isPreselecting)
        {
			AudioObject.Instance.PlayButtonClick();
        }
		if (!upcomingRightMark.activeSelf)
		{
			clearAllRightMark();
			ViewUtils.SlidePanels(evteFenTournamentList, evteFenTournamentList[1], !isPreselecting);
			ViewUtils.SlidePanels(othersTournamentList, othersTournamentList[1], !isPreselecting);
			ViewUtils.SlidePanels(academyTournamentList, academyTournamentList[1], !isPreselecting);
			upcomingRightMark.SetActive(true);
		}
	}
	/// <summary>
	/// Same flow as SelectedRunning, for status index 2.
	/// </summary>
	public void SelectedCompleted() 
	{
		if (!isPreselecting)
        {
			AudioObject.Instance.PlayButtonClick();
        }
		if (!completedRightMark.activeSelf)
		{
			clearAllRightMark();
			ViewUtils.SlidePanels(evteFenTournamentList, evteFenTournamentList[2], !isPreselecting);
			ViewUtils.SlidePanels(othersTournamentList, othersTournamentList[2], !isPreselecting);
			ViewUtils.SlidePanels(academyTournamentList, academyTournamentList[2], !isPreselecting);
			completedRightMark.SetActive(true);
		}
	}

	/// <summary>
	/// Hides every status mark so that only the one chosen next is shown.
	/// </summary>
	private void clearAllRightMark()
	{
		runningRightMark.SetActive(false);
		upcomingRightMark.SetActive(false);
		completedRightMark.SetActive(false);
	}
}
