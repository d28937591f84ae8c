/*
 * Edits the rated flag, color preference, rating range and game variation of a
 * NewGameCreationRequest through UI controls, writing each change straight into the request. Awake
 * builds the rated on/off switch, and SetData supplies the request, the allowed variation ids and
 * a variation-change callback. Rating and variation choices come back from RangeSelectionPopup
 * callbacks into the set methods, which update both the label and the request. A rated game locks
 * the color to random and shows colorHider over the other choices. ratingHider covers the switch
 * when playing against the computer.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class OtherOptionsPanel : MonoBehaviour
{

	[SerializeField] Text minRatingText, maxRatingText;

	[Header("Sync")]
	[SerializeField] Text myRatingText;

	[SerializeField] Text gameTypeText1, gameTypeText2;

	[Header("Switch")]
	[SerializeField] Transform	onOffSwitchHolder;

	[SerializeField] Toggle randomColor, whiteColor, blackColor;
	[SerializeField] Image					colorHider;
	[SerializeField] GameObject				ratingHider;

	[SerializeField] GameObject ratedAndColorSelectionRow;
	[SerializeField] GameObject ratingRangeAndGameTypeRow;
	[SerializeField] GameObject withoutRatingGameTypeRow;

	OnOffSwitch	ratingOnOffSwitch;

	List<String> gameVariationList = new List<string>();
	List<int> gameVariationIds = new List<int>();

	const int WITHOUT_RATING_HEIGHT = 226, WITH_RATING_HEIGHT = 264;

	NewGameCreationRequest				gameCreationRequest;
	CommonUtils.GenericCallbackWithData gameVariationChangeCallback;

	private void Awake()
	{
		ratingOnOffSwitch = PrefabHandler.Instance.getNewPrefab<OnOffSwitch>(onOffSwitchHolder);
		// Turning the switch on locks the color to random. Turning it off re-enables the white and
		// black toggles and hides the color cover. Either way the new flag is copied into the
		// request, which this callback dereferences.
		ratingOnOffSwitch.SetChangeCallback(delegate (bool isOn) {
			if (isOn) {
				selectedRatedGame();
			} else {
				isRatedGame = false;
				whiteColor.interactable = true;
				blackColor.interactable = true;
				colorHider.gameObject.SetActive(false);
			}
			this.gameCreationRequest.isRated = isRatedGame;
		});
	}

	public void SetData(List<int> gameVariations, NewGameCreationRequest gameCreationRequest, CommonUtils.GenericCallbackWithData variationChangeCallback) {
		this.gameCreationRequest = gameCreationRequest;
		this.gameVariationChangeCallback = variationChangeCallback;

		gameVariationList.Clear();
		gameVariationIds.Clear();

		for (int i = 0; i < gameVariations.Count; i++) {
			// Variation ids are 1-based indexes into the name table, so id 3 shows
			// GAME_VARIATIONS_LIST[2]. The name list and id list stay parallel by index.
			gameVariationList.Add(ValueConstants.GAME_VARIATIONS_LIST[gameVariations[i] - 1]);
			gameVariationIds.Add(gameVariations[i]);
		}
		
		this.IsRatedView = false;
		this.ratingHider.SetActive(false);
		// Starts with the rated switch on as the default state.
		this.ratingOnOffSwitch.SetState(true, true);

		// Each side starts at 200 points. The setters drop the sign character, so both minRating
		// and maxRating are stored as 200.
		setMinRating("-" + 200);
		setMaxRating("+" + 200);

		// The first allowed variation becomes the default, so gameVariations must not be empty.
		setGameVariation(gameVariationList[0]);
	}

	/// <summary>
	/// Against the computer the switch is covered and turned off. Otherwise it is uncovered and
	/// turned back on.
	/// </summary>
	public bool VsComputer {
		set {
			this.ratingHider.SetActive(value);
			ratingOnOffSwitch.SetState(!value, true);
		}
	}

	bool isRatedGame;

	/// <summary>
	/// Shows either the row with the rating range or the row without it, then resizes the panel to
	/// 264 or 226 to fit.
	/// </summary>
	bool IsRatedView {
		set {
			int moveHeight = 0;
			if (value) {
				moveHeight = WITH_RATING_HEIGHT;
				this.ratingRangeAndGameTypeRow.SetActive(true);
				this.withoutRatingGameTypeRow.SetActive(false);
			} else {
				moveHeight = WITHOUT_RATING_HEIGHT;
				this.ratingRangeAndGameTypeRow.SetActive(false);
				this.withoutRatingGameTypeRow.SetActive(true);
			}
			ViewUtils.SetHeight(transform, moveHeight);
		}
	}

	/// <summary>
	/// Re-applies whatever the labels and toggles currently show to the request, so the request
	/// matches the UI. If no color toggle is on, colorPreference is left unchanged.
	/// </summary>
	public void ShowingView () {
		setMinRating(minRatingText.text);
		setMaxRating(maxRatingText.text);
		setGameVariation(gameTypeText1.text);
		if (randomColor.isOn) {
			BothSelected();
		} else if (whiteColor.isOn) {
			WhiteSelected();
		} else if (blackColor.isOn) {
			BlackSelected();
		}
		this.gameCreationRequest.isRated = isRatedGame;
	}

	/// <summary>
	/// The null check lets this run when the switch fires before SetData has supplied a request.
	/// </summary>
	private void selectedRatedGame() {
		isRatedGame = true;
		if (gameCreationRequest != null) {
			this.gameCreationRequest.isRated = isRatedGame;	
		}
		this.colorSelected(randomColor);
		whiteColor.interactable = false;
		blackColor.interactable = false;
		colorHider.gameObject.SetActive(true);
	}

	public void ClickedOnColorHider () {
		InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
		infoPopup.SetMessage("Rated Game", "You cannot choose your own color with a Rated Game.", "Okay");
		infoPopup.showPopup();
	}

	public void ClickedOnRatingHider () {
		InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
		infoPopup.SetMessage("Unrated Game", "You cannot play a rated game against Computer.", "Okay");
		infoPopup.showPopup();
	}

	/// <summary>
	/// Preference codes are 3 for random, 1 for white and 2 for black. The interactable check skips
	/// a toggle that is already the locked selection.
	/// </summary>
	public void BothSelected () {
		gameCreationRequest.colorPreference = 3;
		if (randomColor.isOn && randomColor.interactable) {
			colorSelected(randomColor);
		}
	}
	public void WhiteSelected () {
		gameCreationRequest.colorPreference = 1;
		if (whiteColor.isOn && whiteColor.interactable) {
			colorSelected(whiteColor);
		}
	}
	public void BlackSelected () {
		gameCreationRequest.colorPreference = 2;
		if (blackColor.isOn && blackColor.interactable) {
			colorSelected(blackColor);
		}
	}

	/// <summary>
	/// Acts like a radio group. All toggles are cleared and re-enabled, then the chosen one is
	/// turned on and made non-interactable so it cannot be unselected by clicking it again.
	/// </summary>
	void colorSelected (Toggle selected) {
		randomColor.isOn = false;
		whiteColor.isOn = false;
		blackColor.isOn = false;

		randomColor.interactable = true;
		whiteColor.interactable = true;
		blackColor.interactable = true;

		selected.interactable = false;
		selected.isOn = true;
	}

	public void OnGameTypeClick () {
		RangeSelectionPopup rangePopup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
		rangePopup.SetData("Game Type", gameTypeText1.text, gameVariationList, delegate(string selectedItem, int selectedIndex) {
			setGameVariation(selectedItem);
		});
		rangePopup.showPopup();
	}

	public void OnMinRatingClick () {
		showRatingSelectionPopup(true);
	}

	public void OnMaxRatingClick () {
		showRatingSelectionPopup(false);
	}

	/// <summary>
	/// Options come from ABFeatures.ratingRange, and any negative entry becomes "No Limit". For a
	/// minimum, a range of [100, -1] lists "-100" and "No Limit".
	/// </summary>
	private void showRatingSelectionPopup(bool isMinRating) {
		Text ratingText = maxRatingText;
        string availableValue = "+";
		string header = "Maximum Rating";
		if (isMinRating) {
			ratingText = minRatingText;
			availableValue = "-";
			header = "Minimum Rating";
		}

		ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

		List<string> ratingList = new List<string>();
		for (int i = 0, length = abFeatures.ratingRange.Count; i < length; i++) {
            if (abFeatures.ratingRange[i] < 0) {
                ratingList.Add("No Limit");
            } else {
                ratingList.Add(availableValue + abFeatures.ratingRange[i]);
            }
			
		}

		String currentSelection = ratingText.text;
		// A label of "-" stands for no limit, so it is shown as "No Limit" to match the popup
		// entry.
		if ("-".Equals(currentSelection)) {
			currentSelection = "No Limit";
		}
		RangeSelectionPopup rangePopup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
		rangePopup.SetData(header, currentSelection, ratingList, delegate(string selectedItem, int selectedIndex) {
            string ratingString;
            // The choice is turned back into label form, with "No Limit" becoming "-".
            if (selectedItem.Equals("No Limit")) {
                ratingString = "-";
            }
            else {
                ratingString = selectedItem ?? "";
            }
            
            if (isMinRating) {
                setMinRating(ratingString);
            } else {
                setMaxRating(ratingString);
            }
        });
		rangePopup.showPopup();
	}

	/// <summary>
	/// "-" is stored as -1. Any other label loses its first character before parsing, so "-150" is
	/// stored as 150.
	/// </summary>
	private void setMinRating(string ratingText) {
		this.minRatingText.text = ratingText;
		int minRating = -1;
		if (!"-".Equals(ratingText)) {
			minRating = int.Parse(ratingText.Substring(1));
		}
		this.gameCreationRequest.minRating = minRating;
	}

	private void setMaxRating(string ratingText) {
		this.maxRatingText.text = ratingText;
		int maxRating = -1;
		if (!"-".Equals(ratingText)) {
			maxRating = int.Parse(ratingText.Substring(1));
		}
		this.gameCreationRequest.maxRating = maxRating;
	}

	private void setGameVariation (string variationString) {
		this.gameTypeText1.text = this.gameTypeText2.text = variationString;
		// Finds the id by the name's position in the parallel lists, so the name must be one of
		// the allowed variations.
		this.gameCreationRequest.gameTemplate.gameVariation = gameVariationIds[gameVariationList.IndexOf(variationString)];
		if (gameVariationChangeCallback != null) {
			gameVariationChangeCallback(variationString);
		}
	}
}
