/*
 * Splits a tournament's pairings into running, scheduled and completed lists and shows each list
 * in its own sliding panel, with a count badge on that panel's tab. SetData must run first,
 * because every later refresh reads the stored tournament and pairing response. Category and
 * table-range pickers rebuild or refilter the lists. Range values live only in the two range Texts
 * and are parsed back whenever needed; evaluateRange clamps them against maxTableNumber.
 * OnTournamentResultUpdate moves a finished pairing from running to completed and adjusts both
 * badges in place.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWatchAllPlayersPopup : BasePopup {
	[SerializeField]
	private TournamentPairing runningViewList, scheduledViewList, completedViewList;

	[SerializeField]
	private Text categoryText, rangeFromText, rangeToText;

	[SerializeField]
	private RectTransform bottomBarSize;

	[SerializeField]
	private Button scheduledButton;

	[SerializeField]
	private Image scheduledSelectedImage;

	[SerializeField]
	private GameObject scheduledNotifIcon;

	[SerializeField]
	private Text scheduledNotifText;

	[SerializeField]
	private Button runningButton;

	[SerializeField]
	private Image runningSelectedImage;

	[SerializeField]
	private GameObject runningNotifIcon;

	[SerializeField]
	private Text runningNotifText;

	[SerializeField]
	private Button completedButton;

	[SerializeField]
	private Image completedSelectedImage;

	[SerializeField]
	private GameObject completedNotifIcon;

	[SerializeField]
	private Text completedNotifText;

	/***********************************************/

	private List<Transform> pairingTransformList = new List<Transform>();

	/// <summary>
	/// Both are assigned by SetData and stay null until then, so the click handlers assume SetData
	/// has already run.
	/// </summary>
	private PairingListResponse pairingListResponse;
	private TournamentItem tournamentItem;

	//data
	private List<PairingItem> runningTables = new List<PairingItem>();
	private List<PairingItem> scheduledTables = new List<PairingItem>();
	private List<PairingItem> completedTables = new List<PairingItem>();

	private const string ALL_CATEGORY = "All";
	/// <summary>
	/// Holds the largest single category's pairing count under "All", or the matched category's
	/// count otherwise. It stays 0 when no category matches, which evaluateRange turns into a 0..0
	/// range.
	/// </summary>
	private int maxTableNumber;

	/// <summary>
	/// True only while SetData selects the running tab itself, so that selection plays no click
	/// sound and does not animate the slide.
	/// </summary>
	private bool isPreselecting;

	protected override void Awake () {
		base.Awake();

		// These defaults give a 1..15 range, which updateDisplayTables clamps to the real table
		// count.
		rangeFromText.text = "1";
		rangeToText.text = "15";
		categoryText.text = ALL_CATEGORY;

		// The Selected*Tab methods rely on this order and index it as 0 running, 1 scheduled, 2
		// completed.
		pairingTransformList.Add(runningViewList.transform);
		pairingTransformList.Add(scheduledViewList.transform);
		pairingTransformList.Add (completedViewList.transform);

		ViewUtils.SetWidth (runningViewList.transform, popupSize.x);
		ViewUtils.SetWidth (scheduledViewList.transform, popupSize.x);
		ViewUtils.SetWidth (completedViewList.transform, popupSize.x);

		//set bottom bar data
		float onethirdWidth = bottomBarSize.rect.width / 3;
		// The three buttons each take a third of the bar at x = -w, 0 and +w; for example, a
		// 900-wide bar gives 300-wide buttons at -300, 0 and 300.
		ViewUtils.SetWidth (runningButton.transform, onethirdWidth);
		ViewUtils.SetXPos (runningButton.transform, -onethirdWidth);

		ViewUtils.SetWidth (scheduledButton.transform, onethirdWidth);
		ViewUtils.SetXPos (scheduledButton.transform, 0);

		ViewUtils.SetWidth (completedButton.transform, onethirdWidth);
		ViewUtils.SetXPos (completedButton.transform, onethirdWidth);


	}

	public void SetData(TournamentItem tournamentItem, PairingListResponse pairingListResponse) {
		this.tournamentItem = tournamentItem;
		this.pairingListResponse = pairingListResponse;

		this.isPreselecting = true;
		SelectedRunningTab();
		this.isPreselecting = false;

		// Passing true forces refreshView even when the stored range needs no clamping.
		updateDisplayTables (true);
	}

	//running games
	public void OnTournamentResultUpdate(TournamentResultUpdate resultUpdate){
		// A non-null link means the running view handed this pairing over as finished, so it is
		// moved to completed. The badge arithmetic relies on each badge Text already holding a
		// number written by setWatchList.
		PairingLink pairingLink = runningViewList.OnResultUpdate (resultUpdate, "", true);

		if (pairingLink != null) {
			runningTables.Remove (pairingLink.PairingData);
			completedTables.Add (pairingLink.PairingData);
			completedViewList.AddCompletedGameAndSort(pairingLink);

			//update the chips
			runningNotifText.text = "" + (int.Parse (runningNotifText.text) - 1);
			completedNotifText.text = "" + (int.Parse (completedNotifText.text) + 1);
		}
	}


	public void OnCategoryClick(){
		// The picker is offered only when there is more than one category and lists "All" first,
		// then each name. Tables are rebuilt only if the choice differs from the current one.
		if (tournamentItem.categoryList.Count > 1) {
			AudioObject.Instance.PlayButtonClick();
			List<string> categoryList = new List<string>();
			categoryList.Add (ALL_CATEGORY);
			foreach(TournamentCategory category in tournamentItem.categoryList) {
				categoryList.Add(category.categoryName);

			}
			RangeSelectionPopup rangeSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
			rangeSelectionPopup.SetData ("Category", categoryText.text, categoryList, delegate(string selectedName, int selectedIndex) {
				if(!(categoryText.text.Equals(selectedName))){
					categoryText.text = selectedName;
					updateDisplayTables (true);
				}
			});
			rangeSelectionPopup.showPopup();
		}
	}

	public void OnRangeFromClick(){
		// "0" is the no-tables state written by evaluateRange, so the picker stays closed.
		if (!(rangeFromText.text.Equals ("0"))) {
			AudioObject.Instance.PlayButtonClick ();
			List<string> rangeFromList = new List<string> ();
			// This offers 1..max-1 so that a To value can still sit above From; for example, max
			// 20 gives 1..19.
			for (int iter = 0; iter < maxTableNumber - 1; iter++) {
				rangeFromList.Add ("" + (iter + 1));
			}

			RangeSelectionPopup rangeSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup> (PopupLayer.Instance.Layer2, true);
			rangeSelectionPopup.SetData ("Tables From", rangeFromText.text, rangeFromList, delegate(string selectedName, int selectedIndex) {
				int rangeFrom = int.Parse (selectedName);
				int rangeTo = int.Parse (rangeToText.text);

				// A true result means evaluateRange already rewrote the range Texts, so the view
				// is refreshed with those values.
				if (!evaluateRange(rangeFrom, rangeTo, true)) {	
					if(!(rangeFromText.text.Equals(selectedName))){
						rangeFromText.text = selectedName;
						// When From reaches To, To is pushed to From+1. For example, To 15 with 15
						// picked gives To 16, and this never exceeds max because From is at most
						// max-1.
						if(rangeFrom >= rangeTo) {
							rangeToText.text = (rangeFrom + 1) + "";
						}
						refreshView();
					}
				}
				else {
					refreshView();
				}
			});
			rangeSelectionPopup.showPopup();
		}
	}

	public void OnRangeToClick(){
		if (!(rangeToText.text.Equals ("0"))) {
			AudioObject.Instance.PlayButtonClick ();
			List<string> rangeToList = new List<string> ();

			// From is read when the picker opens, and the callback checks against that captured
			// value.
			int rangeFrom = int.Parse (rangeFromText.text);

			// This offers From+1..max; for example, From 5 and max 20 give 6..20.
			for (int iter = rangeFrom; iter < maxTableNumber; iter++) {
				rangeToList.Add ("" + (iter + 1));
			}

			RangeSelectionPopup rangeSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup> (PopupLayer.Instance.Layer2, true);
			rangeSelectionPopup.SetData ("Tables To", rangeToText.text, rangeToList, delegate(string selectedName, int selectedIndex) {
				int rangeTo = int.Parse (selectedName);

				if (!evaluateRange(rangeFrom, rangeTo, true)) {

					if(!(rangeToText.text.Equals(selectedName))){
						rangeToText.text = selectedName;
						refreshView();
					}
				}
				else {
					refreshView();
				}
			});
			rangeSelectionPopup.showPopup();
		}
	}

	/*************************** Display Logics ****************************/

	private void updateDisplayTables(bool refreshDisplay) {

		//clear all list
		runningTables.Clear ();
		scheduledTables.Clear ();
		completedTables.Clear ();

		//all pairings
		maxTableNumber = 0;
		// Every category's pairings are divided, but maxTableNumber is the largest single count
		// rather than the sum. For example, counts of 12 and 30 give 30.
		if (ALL_CATEGORY.Equals (categoryText.text)) {
			foreach(TournamentPairingCategory pairingCategory in pairingListResponse.categoryList) {
				maxTableNumber = maxTableNumber > pairingCategory.pairingList.Count ? maxTableNumber : pairingCategory.pairingList.Count;
				divideTables (pairingCategory.pairingList);
			}
		} 
		//filtered pairings
		else {
			// Only the first category with a matching name is used, and within it the first
			// pairing category with the same id.
			foreach (TournamentCategory category in tournamentItem.categoryList) {
				if (category.categoryName.Equals (categoryText.text)) {
					foreach (TournamentPairingCategory pairingCategory in pairingListResponse.categoryList) {
						if (pairingCategory.categoryID == category.categoryID) {
							maxTableNumber = pairingCategory.pairingList.Count;
							divideTables (pairingCategory.pairingList);
							break;
						}
					}
					break;
				}
			}
		}

		//check from and to
		int rangeTo = int.Parse (rangeToText.text);
		int rangeFrom = int.Parse (rangeFromText.text);
		bool invalidValue = evaluateRange (rangeFrom, rangeTo, false);

		// The non-short-circuit | still calls evaluateRange first, so clamping happens even when
		// refreshDisplay alone would trigger the refresh.
		if (invalidValue | refreshDisplay) {
			refreshView ();
		}
	}

	/// <summary>
	/// Returns true whenever it rewrote the range Texts, checking in order: no tables, To of 0,
	/// then To above max. For example, with max 10, To 15 and From 12, it sets To to 10 and From to
	/// 9.
	/// </summary>
	private bool evaluateRange(int rangeFrom, int rangeTo, bool updateRangeFrom) {
		if (maxTableNumber == 0) {
			rangeFromText.text = "0";
			rangeToText.text = "0";
			return true;
		}
		// To is 0 only after an earlier no-tables state, so the default 1..min(15, max) is
		// restored.
		if (rangeTo == 0) {
			rangeFromText.text = "1";
			rangeToText.text = Math.Min (15, maxTableNumber) + "";
			return true;
		}
		// When From is still below max, it is kept, and is rewritten with its own value only if
		// updateRangeFrom is set.
		if (rangeTo > maxTableNumber) {
			rangeToText.text = maxTableNumber + "";
			if (rangeFrom >= maxTableNumber) {
				rangeFromText.text = Math.Max (1, maxTableNumber - 1) + "";
			} else if (updateRangeFrom) {
				rangeFromText.text = rangeFrom + "";
			}
			return true;
		}
		return false;

	}

	private void refreshView() {
		int rangeFrom = int.Parse (rangeFromText.text);
		int rangeTo = int.Parse (rangeToText.text);

		//scheduled tables
		scheduledTables.Sort(sortOnTime);
		//update the chips
		setWatchList(scheduledTables, scheduledViewList, scheduledNotifIcon, scheduledNotifText, false, 0, 0f, 25, 1, maxTableNumber);

		//completed tables
		setWatchList(completedTables, completedViewList, completedNotifIcon, completedNotifText, false, 0, 0f, 25, rangeFrom, rangeTo);

		//running tables
		setWatchList(runningTables, runningViewList, runningNotifIcon, runningNotifText, true, pairingListResponse.messageId, 2.0f, 5, rangeFrom, rangeTo);
	}

	/// <summary>
	/// Start times more than 60000 apart order by gameStartsIn; closer ones order by table number.
	/// For example, 30000 and 70000 differ by 40000, so they are ordered by table.
	/// </summary>
	private int sortOnTime(PairingItem pairing1, PairingItem pairing2) {
		//sort on the time if diff is huge | larger than a min
		if (Math.Abs(pairing1.gameStartsIn - pairing2.gameStartsIn) > 60000) {
			return pairing1.gameStartsIn.CompareTo (pairing2.gameStartsIn);
		}
		return pairing1.tableNumber.CompareTo (pairing2.tableNumber);
	}

	private void setWatchList(List<PairingItem> pairingList, TournamentPairing pairingView, GameObject notifIcon, Text notifText, bool withVideo, int cursorID, float loadDelay, int refreshRate, int rangeFrom, int rangeTo) {
		// When either bound is 0 or less (the 0..0 state), the badge stays hidden and the panel is
		// not sent a new list.
		notifIcon.SetActive (false);
		if (rangeFrom > 0 && rangeTo > 0) {
			List<PairingItem> pairingRange = new List<PairingItem>();
			foreach(PairingItem pairingItem in pairingList) {
				if (pairingItem.tableNumber >= rangeFrom && pairingItem.tableNumber <= rangeTo) {
					pairingRange.Add (pairingItem);
				}
			}

			notifIcon.SetActive (true);
			notifText.text = pairingRange.Count + "";
			pairingView.SetWatchAllList (cursorID, tournamentItem, pairingRange, withVideo, loadDelay, refreshRate);
		}
	}

	/// <summary>
	/// NotStarted goes to scheduled and Running to running; any other status counts as completed.
	/// It only appends, so updateDisplayTables clears the lists first.
	/// </summary>
	private void divideTables(List<PairingItem> allTables) {
		foreach(PairingItem pairingItem in allTables) {
			if (pairingItem.gameStatus == (int)MessageDataConstants.PairingLinkStatus.NotStarted) {
				scheduledTables.Add (pairingItem);
			} else if (pairingItem.gameStatus == (int)MessageDataConstants.PairingLinkStatus.Running) {
				runningTables.Add (pairingItem);
			} else {
				completedTables.Add (pairingItem);
			}
		}

	}

	/******************* Panel Selection *********************/

	public void SelectedRunningTab(){
		if(!isPreselecting)
			AudioObject.Instance.PlayButtonClick ();
		// Choosing the tab that is already active only plays the sound. SetAsLastSibling draws the
		// chosen button above the other two.
		if (!runningSelectedImage.gameObject.activeSelf) {
			clearAllSelection ();
			ViewUtils.SlidePanels (pairingTransformList, pairingTransformList [0], !isPreselecting);
			runningSelectedImage.gameObject.SetActive (true);
			runningButton.transform.SetAsLastSibling ();
		}
	}

	public void SelectedScheduledTab(){
		if(!isPreselecting)
			AudioObject.Instance.PlayButtonClick ();
		if (!scheduledSelectedImage.gameObject.activeSelf) {
			clearAllSelection ();
			ViewUtils.SlidePanels (pairingTransformList, pairingTransformList [1], !isPreselecting);
			scheduledSelectedImage.gameObject.SetActive (true);
			scheduledButton.transform.SetAsLastSibling ();
		}
	}

	public void SelectedCompletedTab(){
		if(!isPreselecting)
			AudioObject.Instance.PlayButtonClick ();
		if (!completedSelectedImage.gameObject.activeSelf) {
			clearAllSelection ();
			ViewUtils.SlidePanels (pairingTransformList, pairingTransformList [2], !isPreselecting);
			completedSelectedImage.gameObject.SetActive (true);
			completedButton.transform.SetAsLastSibling ();
		}
	}

	/// <summary>
	/// All three highlights are cleared so that after a Selected*Tab call exactly one remains
	/// visible.
	/// </summary>
	private void clearAllSelection() {
		runningSelectedImage.gameObject.SetActive (false);
		scheduledSelectedImage.gameObject.SetActive (false);
		completedSelectedImage.gameObject.SetActive (false);

	}
		
}
