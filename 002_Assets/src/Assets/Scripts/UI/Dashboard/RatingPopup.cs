using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class RatingPopup : BasePopup {

	[SerializeField]
	Text excellentText;
	[SerializeField]
	List<Image> excellentStars;
	[SerializeField]
	Text veryGoodText;
	[SerializeField]
	List<Image> veryGoodStars;
	[SerializeField]
	Text goodText;
	[SerializeField]
	List<Image> goodStars;
	[SerializeField]
	Text okayText;
	[SerializeField]
	List<Image> okayStars;
	[SerializeField]
	Text notBadText;
	[SerializeField]
	List<Image> notBadStars;

	int rateValue;

	// Use this for initialization
	void Start () {
		clearAll();
	}

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="response">Response.</param>
	public void SetData(Messages.MyRatingResponse response) {
		if(response.myRating == 1) {
			OnNotBadClick();
		} else if(response.myRating == 2) {
			OnOkayClick();
		} else if(response.myRating == 3) {
			OnGoodClick();
		} else if(response.myRating == 4) {
			OnVeryGoodClick();
		} else if(response.myRating == 5) {
			OnExcellentClick();
		}
	}

	/// <summary>
	/// Raises the excellent click event.
	/// </summary>
	public void OnExcellentClick() {
		if(rateValue != excellentStars.Count) {
			// playing sound when button is clicked
			AudioObject.Instance.PlayButtonClick();
			selectStars(excellentStars, excellentText);
		}
	}

	/// <summary>
	/// Raises the very good click event.
	/// </summary>
	public void OnVeryGoodClick() {
		if(rateValue != veryGoodStars.Count) {
            Debug.LogError("Setting Rating");
			// playing sound when button is clicked
			AudioObject.Instance.PlayButtonClick();
			selectStars(veryGoodStars, veryGoodText);
		}
	}

	/// <summary>
	/// Raises the good click event.
	/// </summary>
	public void OnGoodClick() {
		if(rateValue != goodStars.Count) {
			// playing sound when button is clicked
			AudioObject.Instance.PlayButtonClick();
			selectStars(goodStars, goodText);
		}
	}

	/// <summary>
	/// Raises the okay click event.
	/// </summary>
	public void OnOkayClick() {
		if(rateValue != okayStars.Count) {
			// playing sound when button is clicked
			AudioObject.Instance.PlayButtonClick();
			selectStars(okayStars, okayText);
		}
	}

	/// <summary>
	/// Raises the not bad click event.
	/// </summary>
	public void OnNotBadClick() {
		if(rateValue != notBadStars.Count) {
			// playing sound when button is clicked
			AudioObject.Instance.PlayButtonClick();
			selectStars(notBadStars, notBadText);
		}
	}

	void selectStars(List<Image> selectedStars, Text selectedText) {
		clearAll();
		rateValue = selectedStars.Count;
		for(int i = 0; i < rateValue; i++ ) {
			selectedStars[i].color = Color.yellow;
		}
		selectedText.color = Color.yellow;
	}

	void clearAll() {
		clearSelection(excellentStars, excellentText);
		clearSelection(veryGoodStars, veryGoodText);
		clearSelection(goodStars, goodText);
		clearSelection(okayStars, okayText);
		clearSelection(notBadStars, notBadText);
	}

	void clearSelection(List<Image> stars, Text text) {
		int count = stars.Count;
		for(int i = 0; i < count; i++ ) {
			stars[i].color = Color.gray;
		}
		text.color = Color.gray;
	}

	/// <summary>
	/// Raises the submit click event.
	/// </summary>
	public void OnSubmitClick() {
		// playing sound when button is clicked
		AudioObject.Instance.PlayButtonClick();
		if(rateValue > 0) {
			var rating = new Messages.AppRatingUpdateRequest();
			rating.myRating = rateValue;
			Messages.MessageHandler.Instance.SendMessage(rating);
			if(rateValue < 4) {
				Application.OpenURL("https://docs.google.com/forms/d/e/FEEDBACK_FORM_ID/viewform?vc=0&c=0&w=1");
			}
			hidePopup();
		} else {
			Toast.Instance.ShowToast("Please choose a rating", 3.0f, Toast.DisplayPosition.Middle);
		}
	}
}
