/*
 * Drives a profile form that shows a player's details, locks fields that already hold values
 * unless the viewing user's type is above 1, and sends the edited profile to the server. SetData
 * fills the fields, builds a snapshot of them in myOldProfile through collectData and then calls
 * blockFields. Save, add-user and close actions all compare against or rebuild from that snapshot.
 * OnSaveClick and the add-user path validate first, then createNewProfile uploads any pending
 * photo and rebuilds the profile, which is sent as an UpdateProfile or CreateUserRequest. Tab and
 * Shift+Tab cycle through selectableObjects, and Enter saves while the save button is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Messages;
using CommonLib;
using TMPro;

public class PlayerProfilePopup : BasePopup {

	/// <summary>
	/// Order of this list is the Tab order used in Update; entries that canSelect rejects are
	/// skipped.
	/// </summary>
	[SerializeField]
	private List<Selectable> selectableObjects = new List<Selectable>(); 

	[SerializeField]
	private Image profileImage;

	[SerializeField]
	private Text dobHeader;
	[SerializeField]
	private InputField playerName;
	[SerializeField]
	private InputField DOByear;
	[SerializeField]
	private InputField DOBmonth;
	[SerializeField]
	private InputField DOBday;
	[SerializeField]
	private Button DOBbutton;
	[SerializeField]
	private InputField fatherName;
	[SerializeField]
	private InputField motherName;
	[SerializeField]
	private InputField mobile1;
	[SerializeField]
	private InputField mobile2;
	[SerializeField]
	private InputField email;
	[SerializeField]
	private Text countryIDName;
	[SerializeField]
	private InputField countryPlayerID;
	[SerializeField]
	private InputField fideId;
	[SerializeField]
	private InputField state;
	[SerializeField]
	private Text stateIDName;
	[SerializeField]
	private InputField statePlayerID;
	[SerializeField]
	private InputField language;
	[SerializeField]
	private InputField city;
	[SerializeField]
	private InputField description;
	[SerializeField]
	private Toggle contactMeButton;
	[SerializeField]
	private Toggle maleButton;
	[SerializeField]
	private Toggle femaleButton;
	[SerializeField]
	private Text maleText;
	[SerializeField]
	private Text femaleText;

	/// <summary>
	/// Overlay objects shown over locked fields; blockFields turns each on together with disabling
	/// its input, and the matching On...Blocker handler explains the lock.
	/// </summary>
	[SerializeField]
	private GameObject nameBlocker;
	[SerializeField]
	private GameObject dobBlocker;
	[SerializeField]
	private GameObject genderBlocker;
	[SerializeField]
	private GameObject fatherNameBlocker;
	[SerializeField]
	private GameObject motherNameBlocker;
	[SerializeField]
	private GameObject mobile1Blocker;
	[SerializeField]
	private GameObject mobile2Blocker;
	[SerializeField]
	private GameObject emailBlocker;
	[SerializeField]
	private GameObject countryPlayerIDBlocker;
	[SerializeField]
	private GameObject fideIDBlocker;
	[SerializeField]
	private GameObject stateBlocker;
	[SerializeField]
	private GameObject stateIDBlocker;
	[SerializeField]
	private GameObject cityBlocker;

	/// <summary>
	/// All five action buttons start hidden in Awake and SetData shows the ones that fit the popup
	/// type.
	/// </summary>
	[SerializeField]
	private GameObject saveButton;
	[SerializeField]
	private GameObject removeUserButton;
	[SerializeField]
	private GameObject addStudentButton;
	[SerializeField]
	private GameObject addCoachButton;
	[SerializeField]
	private GameObject addCoachOnlyButton;

	/// <summary>
	/// Picture picked in the upload popup but not yet uploaded; while non-null, hidePopup treats
	/// the form as changed and createNewProfile uploads it.
	/// </summary>
	private Texture2D uploadedPic;
	/// <summary>
	/// This is the current data used in this page.
	/// </summary>
	private MyProfile myOldProfile;
	/// <summary>
	/// Getting this data after editing profile.
	/// </summary>
	public MyProfile NewProfile { get; private set; }
	/// <summary>
	/// The selected state from the dropdown.
	/// </summary>
	private StateDetails selectedState;

	/// <summary>
	/// This is used to detect the current selectable
	/// </summary>
	private EventSystem eventSystem;
	/// <summary>
	/// This is used to find the player Type
	/// </summary>
	private SinglePlayerProfile singlePlayerProfile;
	/// <summary>
	/// Stays -1 until SetData copies the profile's value; it is changed by the upload popup
	/// callback and compared in hidePopup and createNewProfile.
	/// </summary>
	private int profileImageType = -1;
	/// <summary>
	/// Rich-text suffix that appends a bold coloured asterisk to a header to mark the field as
	/// required.
	/// </summary>
	private string starDisplay = " <b><color=#FF0000>*</color></b>";

	private void Start() {
		eventSystem = EventSystem.current;
	}

	/// <summary>
	/// Runs every frame to give keyboard navigation and Enter-to-save across the form.
	/// </summary>
	public void Update() {
		if (Input.GetKeyDown(KeyCode.Tab)) {
			Selectable next = null;
			Selectable selected = null;
			// A selected object that is inactive in the hierarchy counts as no selection, so Tab
			// then starts from the first entry.
			if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.activeInHierarchy)
			{
				selected = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
			}

			// Tab moves one step forward and Shift+Tab one step back from the selected entry; when
			// nothing in the list is selected, the start point is 0.
			int currentIndex = selectableObjects.IndexOf(selected);
			if (selectableObjects.Contains(selected))
			{
				if (selected != null)
				{
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
					{
						currentIndex--;
					}
					else
					{
						currentIndex++;
					}
				}
				else
				{
					currentIndex = 0;
				}
			}
			else
			{
				currentIndex = 0;
			}

			// Adding Count before the modulo wraps both ends, e.g. with 5 entries a Tab from index
			// 4 gives (0+5+5)%5 = 0, and Shift+Tab from 0 gives (0-1+5)%5 = 4. The scan then
			// always moves forward from that start until it finds an entry canSelect accepts.
			for (int i = 0; i < selectableObjects.Count; i++)
			{
				int index = (i + currentIndex + selectableObjects.Count) % selectableObjects.Count;
				if (canSelect(selectableObjects[index]))
				{
					next = selectableObjects[index];
					break;
				}
			}

			if (next != null)
			{
				next.Select();

				// Reaching the date-of-birth button or the state field by keyboard opens their
				// pickers, since these values are chosen through popups rather than typed.
				if (next.Equals(DOBbutton))
				{
					onDOBSelection();
				}
				if (next.Equals(state))
				{
					OnStateSelection();
				}
			}
		}

		// Enter only saves while the save button is active, which SetData allows for the editing
		// and member popup types.
		if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && saveButton.activeSelf) {
			OnSaveClick();
		}
	}

	/// <summary>
	/// InputFields and Toggles count as selectable when the component is enabled, which blockFields
	/// turns off for locked fields. Buttons count when their GameObject is active, as the
	/// date-of-birth button is hidden when locked. Any other Selectable is always accepted.
	/// </summary>
	public static bool canSelect(Selectable selectableObject)
	{
		bool result = true;
		if (selectableObject is InputField || selectableObject is Toggle)
		{
			result = selectableObject.enabled;
		}
		else if (selectableObject is Button)
		{
			result = selectableObject.gameObject.activeSelf;
		}
		return result;
	}

	/******************************************/
	#region Handling the Data

	protected override void Awake()
	{
		// Hiding every action button here means only the ones SetData turns on for the chosen
		// popup type stay visible.
		base.Awake();

		saveButton.SetActive(false);
		removeUserButton.SetActive(false);
		addStudentButton.SetActive(false);
		addCoachButton.SetActive(false);
		addCoachOnlyButton.SetActive(false);
	}

	public enum ProfilePopupType {
		EditingProfile,
		MembersProfile,
		ProfileToAdd
	}

	/// <summary>
	/// Used to get the immediate initialization of the data.
	/// </summary>
	public void SetData(SinglePlayerProfile playerProfile, ProfilePopupType popupType)
	{
		singlePlayerProfile = playerProfile;
		SetData(singlePlayerProfile.profile, popupType);
	}
	/// <summary>
	/// Loads a profile into the form for one of the three popup types, then snapshots the form and
	/// applies the field locks.
	/// </summary>
	public void SetData(MyProfile myprofileresponse, ProfilePopupType popupType)
	{
		// A negative FIDE ID is shown and stored as 0, which also keeps the FIDE field unlocked in
		// blockFields.
		if (myprofileresponse.fideID < 0)
		{
			myprofileresponse.fideID = 0;
		}

		dobHeader.text = "Date of Birth";

		// The required marker appears only on the current player's own profile, matching
		// validateInputs, which checks the date of birth only in that case.
		if (myprofileresponse.playerId == PlayerInfo.Instance.playerId)
		{
			dobHeader.text += starDisplay;
		}

		switch (popupType)
		{
			case ProfilePopupType.EditingProfile:
				saveButton.SetActive(true);
				break;
			case ProfilePopupType.MembersProfile:
				saveButton.SetActive(true);
				// The remove button is never offered for the current player's own profile.
				removeUserButton.SetActive(myprofileresponse.playerId != PlayerInfo.Instance.playerId);
				break;
			case ProfilePopupType.ProfileToAdd:
				// A wrapper whose userType is above 1 gets only the coach-only button; without a
				// wrapper, or with type 1 or below, both student and coach buttons are shown.
				bool isStoreUser = singlePlayerProfile != null && (singlePlayerProfile.userType > 1);
				addStudentButton.SetActive(!isStoreUser);
				addCoachButton.SetActive(!isStoreUser);
				addCoachOnlyButton.SetActive(isStoreUser);
				break;
		}

		// Assigning through the SelectedState property also writes the state name and the state ID
		// labels.
		SelectedState = GlobalData.Instance.GetStateDetails(ValueConstants.COUNTRY_INDIA, myprofileresponse.state);
		bool contMe = myprofileresponse.contactMe;
		// For a profile being added, contact-me is switched on when the profile has no name yet.
		if (popupType == ProfilePopupType.ProfileToAdd)
		{
			contMe = contMe || string.IsNullOrEmpty(myprofileresponse.name);
		}

		playerName.text = myprofileresponse.name;
		fatherName.text = myprofileresponse.fatherName;
		motherName.text = myprofileresponse.motherName;
		mobile1.text = myprofileresponse.mobile1;
		mobile2.text = myprofileresponse.mobile2;
		email.text = myprofileresponse.email;
		countryPlayerID.text = myprofileresponse.countryID;
		fideId.text = myprofileresponse.fideID.ToString();
		statePlayerID.text = myprofileresponse.stateID;
		language.text = myprofileresponse.language;
		city.text = myprofileresponse.city;
		description.text = myprofileresponse.description;
		contactMeButton.isOn = contMe;
		profileImageType = myprofileresponse.profileImageType;

		// Gender is matched against the toggle labels' text; any other non-empty value selects
		// male, and an empty value leaves both toggles off and free to pick.
		if (myprofileresponse.gender != null && myprofileresponse.gender.Length > 0)
		{
			if (myprofileresponse.gender.Equals(maleText.text))
			{
				genderSelected(maleButton);
			}
			else if (myprofileresponse.gender.Equals(femaleText.text))
			{
				genderSelected(femaleButton);
			}
			else
			{
				genderSelected(maleButton);
			}
		}
		else
		{
			maleButton.isOn = false;
			femaleButton.isOn = false;
			maleButton.interactable = true;
			femaleButton.interactable = true;
		}

		if (myprofileresponse.dob != null && myprofileresponse.dob.Length > 0)
		{
			// Expects a leading "year-month-day" part before any space, e.g. "2005-07-09
			// 00:00:00.0" gives day "09", month MONTH_LIST[6] and year "2005".
			string[] dob = myprofileresponse.dob.Split(new char[] { ' ' })[0].Split(new char[] { '-' });
			DOBday.text = dob[2];
			DOBmonth.text = ValueConstants.MONTH_LIST[int.Parse(dob[1]) - 1];
			DOByear.text = dob[0];
		}
		else
		{
			DOBday.text = "";
			DOBmonth.text = "";
			DOByear.text = "";
		}

		ImageHandler.Instance.DownloadProfilePic(myprofileresponse.playerId, myprofileresponse.fbID, profileImageType, profileImage, true, true);

		// The snapshot is built from the fields just filled, not from the server object, so later
		// comparisons use the same formats collectData produces, such as the state ID and the
		// rebuilt date string.
		myOldProfile = collectData(myprofileresponse);
		blockFields(myOldProfile, popupType);
	}
	/// <summary>
	/// Locks each field that already holds a value when the viewing player's userType is 1 or
	/// below; mobile and email are also locked when adding a profile, whatever the viewer's type.
	/// </summary>
	private void blockFields(MyProfile myProfile, ProfilePopupType popupType)
	{
		// This local shadows the playerName field, which is why the last line uses
		// this.playerName.
		string playerName = myProfile.name;
		bool paid = (PlayerInfo.Instance.userType > 1);
        bool isAddProfile = (popupType == ProfilePopupType.ProfileToAdd);

        // The date-of-birth button is hidden rather than disabled, so canSelect also drops it from
        // Tab order.
        dobBlocker.SetActive(!paid && myProfile.dob != null && myProfile.dob.Length > 0);
		DOBbutton.gameObject.SetActive(!dobBlocker.activeSelf);

		genderBlocker.SetActive(!paid && myProfile.gender != null && myProfile.gender.Length > 0);
		maleButton.enabled = !genderBlocker.activeSelf;
		femaleButton.enabled = !genderBlocker.activeSelf;

		fatherNameBlocker.SetActive(!paid && myProfile.fatherName != null && myProfile.fatherName.Length > 0);
		fatherName.enabled = !fatherNameBlocker.activeSelf;

		motherNameBlocker.SetActive(!paid && myProfile.motherName != null && myProfile.motherName.Length > 0);
		motherName.enabled = !motherNameBlocker.activeSelf;

		mobile1Blocker.SetActive((isAddProfile || !paid) && myProfile.mobile1 != null && myProfile.mobile1.Length > 0);
		mobile1.enabled = !mobile1Blocker.activeSelf;
		mobile2Blocker.SetActive((isAddProfile || !paid) && myProfile.mobile2 != null && myProfile.mobile2.Length > 0);
		mobile2.enabled = !mobile2Blocker.activeSelf;

		emailBlocker.SetActive((isAddProfile || !paid) && myProfile.email != null && myProfile.email.Length > 0);
		email.enabled = !emailBlocker.activeSelf;

		countryPlayerIDBlocker.SetActive(!paid && myProfile.countryID != null && myProfile.countryID.Length > 0);
		countryPlayerID.enabled = !countryPlayerIDBlocker.activeSelf;

		// FIDE ID locks only when above 0, since 0 stands for an empty field in collectData.
		fideIDBlocker.SetActive(!paid && myProfile.fideID > 0);
		fideId.enabled = !fideIDBlocker.activeSelf;

		stateBlocker.SetActive(!paid && myProfile.state != null && myProfile.state.Length > 0);
		state.enabled = !stateBlocker.activeSelf;

		stateIDBlocker.SetActive(!paid && myProfile.stateID != null && myProfile.stateID.Length > 0);
		statePlayerID.enabled = !stateIDBlocker.activeSelf;

		cityBlocker.SetActive(!paid && myProfile.city != null && myProfile.city.Length > 0);
		city.enabled = !cityBlocker.activeSelf;

		// Name starts locked and is unlocked for paid viewers, an empty name, or a name that
		// matches a value derived from a locked contact field.
		nameBlocker.SetActive(true);
        if (paid || playerName == null || playerName.Length == 0)
        {
            nameBlocker.SetActive(false);
        }
        else if (mobile1Blocker.activeSelf && playerName.Equals(myProfile.mobile1.Substring(0, 5)))
		{
			nameBlocker.SetActive(false);
		}
		else if (mobile2Blocker.activeSelf && playerName.Equals(myProfile.mobile2.Substring(0, 5)))
		{
			nameBlocker.SetActive(false);
		}
		else if (emailBlocker.activeSelf && playerName.Equals(myProfile.email.Substring(0, myProfile.email.IndexOf("@",
							System.StringComparison.InvariantCultureIgnoreCase)), System.StringComparison.OrdinalIgnoreCase))
		{
			nameBlocker.SetActive(false);
		}
		this.playerName.enabled = !nameBlocker.activeSelf;

	}

	/// <summary>
	/// Builds a profile from the current form contents, taking only playerId and fbID from the
	/// given profile; the country is always COUNTRY_INDIA.
	/// </summary>
	private MyProfile collectData(MyProfile currentData)
	{
		// The month label's list position plus one, zero-padded, e.g. "March" at index 2 gives
		// "03" and the date "2005-03-09 00:00:00.0". A label not in the list gives IndexOf -1, so
		// month 0 and "00". An empty day field yields an empty date.
		int month = (ValueConstants.MONTH_LIST.IndexOf(DOBmonth.text) + 1);
		string day = DOBday.text;
		string monthString = (month < 10 ? "0" : "") + month;
		string year = DOByear.text;
		string strDOB = day.Length == 0 ? "" : year + "-" + monthString + "-" + day + " 00:00:00.0";

		return new MyProfile
		{
			playerId = currentData.playerId,
			fbID = currentData.fbID,
			name = playerName.text,
			dob = strDOB,
			gender = maleButton.isOn ? maleText.text : (femaleButton.isOn ? femaleText.text : ""),
			fatherName = fatherName.text,
			motherName = motherName.text,
			mobile1 = mobile1.text,
			mobile2 = mobile2.text,
			email = email.text,
			country = ValueConstants.COUNTRY_INDIA,
			countryID = countryPlayerID.text,
			fideID = int.Parse(fideId.text.Length > 0 ? fideId.text : "0"),
			state = selectedState != null ? selectedState.stateID : "",
			stateID = statePlayerID.text,
			language = language.text,
			city = city.text,
			description = description.text,
			contactMe = contactMeButton.isOn,
			profileImageType = profileImageType
		};
	}

	/// <summary>
	/// This is a stopper in creating a new profile. A 100% filled-with-logics function.
	/// </summary>
	private bool validateInputs()
	{
		// Checks run in a fixed order (date of birth, mobile 1, mobile 2, duplicate mobiles,
		// email, gender) and the first failure ends the chain with its message.
		string errorMsg = "";

		if (myOldProfile.playerId == PlayerInfo.Instance.playerId)
		{
			errorMsg = evaluateDOB(DOByear.text);
		}
		if (errorMsg.Length == 0)
		{
			string mobileNumberCheck = Utilities.ValidateMobile(mobile1.text);
			// The validators return either a string starting with "Error", whose remainder is the
			// message, or the accepted value, which is written back into the field.
			if (mobileNumberCheck.Contains("Error"))
			{
				errorMsg = mobileNumberCheck.Substring("Error".Length);
			}
			else
			{
				string mobile2Check = Utilities.ValidateMobile(mobile2.text);
				if (mobile2Check.Contains("Error"))
				{
					errorMsg = mobile2Check.Substring("Error".Length);
				}
				else
				{
					// Both mobile fields are rewritten before the duplicate and email checks, so
					// they keep the returned values even if a later check fails.
					mobile1.text = mobileNumberCheck;
					mobile2.text = mobile2Check;
					// Two empty mobile numbers are allowed; only a non-empty repeat is rejected.
					if (mobileNumberCheck.Length > 0 && mobileNumberCheck.Equals(mobile2Check))
                    {
						errorMsg = "Same mobile number in both the fields. Please provide different numbers.";
					}
					else
                    {
						string emailCheck = Utilities.ValidateEmail(email.text);
						if (emailCheck.Contains("Error"))
						{
							errorMsg = emailCheck.Substring("Error".Length);
						}
						else
						{
							email.text = emailCheck;
							if (!(maleButton.isOn || femaleButton.isOn))
							{
								errorMsg = "Please select the gender";
							}
						}
					}
				}
			}
		}

		// Any message is shown in an error popup and stops the save or add-user flow.
		if (errorMsg.Length > 0)
		{
			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			informationPopup.SetMessage("Error", errorMsg, "Okay");
			informationPopup.showPopup();
			return false;
		}

		return true;
	}
	/// <summary>
	/// Validating year
	/// </summary>
	private string evaluateDOB(string year)
	{
		// Rejects an empty year or any year later than the current year minus 3; with current year
		// Y, Y-2 fails and Y-3 passes. Month and day are not checked here.
		string errorMsg = "";
		if (year.Length == 0)
		{
			errorMsg = "Date of Birth cannot be left empty";
		}
		else if (int.Parse(year) > System.DateTime.Now.Year - 3)
		{
			errorMsg = "Please enter a valid Date of Birth";
		}
		return errorMsg;
	}
	#endregion
	/******************************************/
	#region Button Events

	public void ShowProfilePicUploadIfValid()
	{
		onProfileImageClicked();
	}

	/// <summary>
	/// For profile pic upload logic
	/// </summary>
	public void onProfileImageClicked()
	{
		AudioObject.Instance.PlayButtonClick();

		// A photo change is allowed once more than a week has passed since the "PhotoChangeTime"
		// entry that createNewProfile stores, or at any time for viewers whose userType is above
		// 1.
		long timeDiff = Utilities.GetTimeDifference("PhotoChangeTime");
		if (timeDiff > CommonConstants.MILLIS_IN_WEEK || PlayerInfo.Instance.userType > 1)
		{
			UploadImagePopUp uploadImagePopUp = PrefabHandler.Instance.getSingleTonPrefabs<UploadImagePopUp>(PopupLayer.Instance.Layer2);
			uploadImagePopUp.SetData(profileImageType, myOldProfile.fbID, onProfileImageUploaded, true);
			uploadImagePopUp.showPopup();
		}
		else
        {
			// Otherwise the remaining part of the week is shown, and the popup's button sends a
			// support mail about the photo change.
			string timeLeftDisplay = Utilities.GetLeftOverTimeDisplay(CommonConstants.MILLIS_IN_WEEK - timeDiff, false, false);

			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			informationPopup.SetMessage("Error", "You cannot change your photo for <0>.\nContact your Coach or write us at support@evtefen.example for more information.".Replace("<0>", timeLeftDisplay), "Support");
			informationPopup.SetCallback(()=>
			{
				Utilities.SendSupportMail("I want to change my photo");
				informationPopup.hidePopup();
			}
			);
			informationPopup.showPopup();
		}

		// The tracking event is logged whether or not the upload popup opened.
		TrackingUtility.Instance.LogEvent("ClickedPhotoChange", "EditProfileView", "", "", "0");
	}

	/// <summary>
	/// Called with the picture chosen in the upload popup.
	/// </summary>
	private void onProfileImageUploaded(int profilePicType, Texture2D uploadedImage)
	{
		profileImageType = profilePicType;
		if (profilePicType == 0)
		{
			ImageHandler.Instance.DownloadProfilePic(myOldProfile.playerId, myOldProfile.fbID, profileImageType, profileImage, true, false);
			uploadedPic = null;
			return;
		}

		uploadedPic = uploadedImage;
		if (uploadedPic == null)
		{
			profileImage.sprite = CommonSprites.Instance.SingleProfilePicBig;
			ImageHandler.Instance.DeleteImage(myOldProfile.playerId, false);
			return;
		}

		// The sprite covers the whole texture with its pivot at (0, 0).
		profileImage.sprite = Sprite.Create(uploadedPic, new Rect(0.0f, 0.0f, uploadedPic.width, uploadedPic.height), new Vector2());
	}

	public long PlayerID {
		get { return myOldProfile.playerId; }
	}
	/// <summary>
	/// 0 and "" are returned when the popup was filled without a SinglePlayerProfile.
	/// </summary>
	public int UserType
    {
		get { return singlePlayerProfile == null ? 0 : singlePlayerProfile.userType; }
	}
	public string StorePackageName
    {
		get { return singlePlayerProfile == null ? "" : singlePlayerProfile.storePackage.packageName; }
	}

	/// <summary>
	/// Used to change the selection of the Date of Birth through DatePicker.
	/// </summary>
	public void onDOBSelection()
	{
		AudioObject.Instance.PlayButtonClick();

		// A new picker instance is created each time, unlike the singleton popups used elsewhere
		// here.
		DateSelectionPanel dob = PrefabHandler.Instance.getNewPrefab<DateSelectionPanel>(PopupLayer.Instance.Layer2);

		string day = DOBday.text;
		string month = DOBmonth.text;
		string year = DOByear.text;
		// An empty year opens the picker at 2000.
		year = (year == null || year.Length <= 0) ? "2000" : year;

		dob.SetSelectionType(DateSelectionPanel.SelectionType.OnlyDate);
		// The confirm callback applies evaluateDOB to the picked year, and the picker stays open
		// with an error popup until the year passes.
		dob.SetMiscellaneousData("Select Your Date of Birth", "Get Date", () => 
		{
			string errorMsg = evaluateDOB(dob.GetYear);
			if (errorMsg.Length > 0)
			{
				InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
				informationPopup.SetMessage("Error", errorMsg, "Okay");
				informationPopup.showPopup();
			}
			else
			{
				DOByear.text = dob.GetYear;
				DOBmonth.text = dob.GetMonth;
				DOBday.text = dob.GetDay;
				dob.hidePopup();
			}
		}, "");
		dob.SetDateData(day, month, year);
		dob.showPopup();
	}

	/// <summary>
	/// For the state title selection logic.
	/// </summary>
	public void OnStateSelection()
	{
		AudioObject.Instance.PlayButtonClick();

		List<StateDetails> stateList = GlobalData.Instance.GetStateDetails(ValueConstants.COUNTRY_INDIA);

		ListSelectionPopup listSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<ListSelectionPopup>(PopupLayer.Instance.Layer2);
		// The picked item is cast back to StateDetails and assigned through SelectedState, which
		// refreshes the state labels.
		listSelectionPopup.SetData(stateList, selectedState, (selectedItem) => { SelectedState = (StateDetails)selectedItem; }, "Select Your State");
		listSelectionPopup.showPopup();
	}

	/// <summary>
	/// Setter for selectedState that also updates the state name and the label and placeholder of
	/// the state ID field.
	/// </summary>
	private StateDetails SelectedState
	{
		set
		{
			selectedState = value;

			string placeholderText = "State ID";
			// A null state leaves the state text unchanged and resets the ID label to "State ID";
			// a state with an association ID shows that ID followed by " ID".
			if (selectedState != null)
			{
				if (selectedState.stateAssociationID != null && selectedState.stateAssociationID.Length > 0)
				{
					placeholderText = selectedState.stateAssociationID + " ID";
				}
				state.text = selectedState.stateName;
			}

			// The chained assignment puts the same text on the ID header and the input's
			// placeholder, which OnStateIDBlocker later reads.
			stateIDName.text = 
				statePlayerID.placeholder.GetComponent<Text>().text = placeholderText;
		}
	}

	/// <summary>
	/// These are used to notify the user that they cant change the variable
	/// </summary>
	public void OnNameBlocker()
	{
		showToast("Name");
	}
	public void OnDOBBlocker()
	{
		showToast("Date of Birth");
	}
	public void OnGenderBlocker()
	{
		showToast("Gender");
	}
	public void OnFatherNameBlocker()
	{
		showToast("Father's Name");
	}
	public void OnMotherNameBlocker()
	{
		showToast("Mother's Name");
	}
	public void OnMobileBlocker()
	{
		showToast("Mobile Number");
	}
	public void OnEmailBlocker()
	{
		showToast("Email ID");
	}
	/// <summary>
	/// Uses the label's current text so the toast names the field as it is shown.
	/// </summary>
	public void OnCountryIDBlocker()
	{
		showToast(countryIDName.text);
	}
	public void OnFideIDBlocker()
	{
		showToast("FIDE ID");
	}
	public void OnStateBlocker()
	{
		showToast("State");
	}
	public void OnStateIDBlocker()
	{
		showToast(stateIDName.text);
	}
	public void OnCityBlocker()
	{
		showToast("City");
	}

	/// <summary>
	/// Used to tell the user to contact support to change a locked field.
	/// </summary>
	private void showToast(string fieldName)
	{
		AudioObject.Instance.PlayButtonClick();
		Toast.Instance.ShowToast("Contact support@evtefen.example\nto change " + fieldName + ".", 5, Toast.DisplayPosition.Bottom);
	}
	
	/// <summary>
	/// For Gender Selection
	/// </summary>
	public void OnMaleSelected()
	{
		// Skips calls where the toggle is off or is already the chosen one, since genderSelected
		// leaves the chosen toggle non-interactable.
		if (maleButton.isOn && maleButton.interactable)
		{
			AudioObject.Instance.PlayButtonClick();
			genderSelected(maleButton);
		}
	}
	public void OnFemalSelected()
	{
		if (femaleButton.isOn && femaleButton.interactable)
		{
			AudioObject.Instance.PlayButtonClick();
			genderSelected(femaleButton);
		}
	}
	
	/// <summary>
	/// Makes the two toggles act as a radio pair: both are cleared and made interactable, then the
	/// chosen one becomes non-interactable before it is turned on, so handlers run by that change
	/// return early through the interactable check.
	/// </summary>
	private void genderSelected(Toggle selected)
	{
		maleButton.isOn = false;
		femaleButton.isOn = false;
		maleButton.interactable = true;
		femaleButton.interactable = true;
		selected.interactable = false;
		selected.isOn = true;
	}

	#endregion
	/******************************************/

	public override void hidePopup()
	{
		// Rebuilds the date string the same way collectData does, so it can be compared with the
		// snapshot's dob.
		int month = (ValueConstants.MONTH_LIST.IndexOf(DOBmonth.text) + 1);
		string day = DOBday.text;
		string monthString = (month < 10 ? "0" : "") + month;
		string year = DOByear.text;
		string strDOB = day.Length == 0 ? "" : year + "-" + monthString + "-" + day + " 00:00:00.0";
		// Any pending picture or any field that differs from the snapshot opens a save/discard
		// prompt; the state counts as changed when it was cleared from a non-empty value or its ID
		// differs.
		if (uploadedPic != null
			|| !playerName.text.Equals(myOldProfile.name)
			|| !strDOB.Equals(myOldProfile.dob)
			|| !(maleButton.isOn ? maleText.text : (femaleButton.isOn ? femaleText.text : "")).Equals(myOldProfile.gender)
			|| !fatherName.text.Equals(myOldProfile.fatherName)
			|| !motherName.text.Equals(myOldProfile.motherName)
			|| !mobile1.text.Equals(myOldProfile.mobile1)
			|| !mobile2.text.Equals(myOldProfile.mobile2)
			|| !email.text.Equals(myOldProfile.email)
			|| !countryPlayerID.text.Equals(myOldProfile.countryID)
			|| int.Parse(fideId.text.Length > 0 ? fideId.text : "0") != myOldProfile.fideID
			|| ((selectedState == null && myOldProfile.state.Length > 0)
			|| (selectedState != null && !selectedState.stateID.Equals(myOldProfile.state)))
			|| !statePlayerID.text.Equals(myOldProfile.stateID)
			|| !language.text.Equals(myOldProfile.language)
			|| !city.text.Equals(myOldProfile.city)
			|| !description.text.Equals(myOldProfile.description)
			|| contactMeButton.isOn != myOldProfile.contactMe
			|| profileImageType != myOldProfile.profileImageType
			)
		{
			ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
			confirmationPopup.SetMessage("Unsaved Changes", "There are unsaved changes.\nDo you want to save it?");
			confirmationPopup.SetYesNoButtonText("Save", "Discard", 40);
			// Save runs OnSaveClick without closing this popup here. Discard drops the pending
			// picture and closes it.
			confirmationPopup.SetCallback(() =>
				{
					confirmationPopup.hidePopup();
					OnSaveClick();
				}
				, () =>
				{
					AudioObject.Instance.PlayButtonClick();
					confirmationPopup.hidePopup();
					uploadedPic = null;
					base.hidePopup();
				}
			);
			confirmationPopup.showPopup();

			return;
		}

		base.hidePopup();
	}

	#region Finishing the whole thing.
	public void OnSaveClick()
	{
		AudioObject.Instance.PlayButtonClick();

		// Nothing is sent when validation fails, and the error popup is already shown at that
		// point.
		if (validateInputs())
		{
			createNewProfile();
			UpdateProfile updateProfile = new UpdateProfile();
			updateProfile.profile = NewProfile;
			MessageHandler.Instance.SendMessage(updateProfile);
		}
	}

	/// <summary>
	/// Uploads any pending picture, then rebuilds the profile from the form and makes it the new
	/// snapshot, so hidePopup afterwards finds no unsaved changes.
	/// </summary>
	private void createNewProfile()
	{
		if (uploadedPic != null)
		{
			ImageHandler.Instance.UploadImage(uploadedPic, myOldProfile.playerId, false);
			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			informationPopup.SetMessage("Photo Validation", "Your photo will be validated and will be visible to all within 24hrs.", "Okay");
			informationPopup.showPopup();

			// Recording the upload time here starts the one-week wait that onProfileImageClicked
			// enforces.
			LocalStorageUtils.storeLocally("PhotoChangeTime", System.DateTime.Now.Ticks);
		}
		uploadedPic = null;

		// Switching to type 0 from another type clears ImageHandler's cache.
		if (profileImageType == 0 && myOldProfile.profileImageType != profileImageType)
		{
			ImageHandler.Instance.ClearCache();
		}

		NewProfile = collectData(myOldProfile);
		myOldProfile = NewProfile;
	}

	public void OnRemoveUserClick()
    {
		AudioObject.Instance.PlayButtonClick();
		// Placeholders <0> and <1> are replaced with the player's name and the current
		// institution's name.
		string message = "Remove '<0>' from '<1>'?";
		message = message.Replace("<0>", myOldProfile.name);
		message = message.Replace("<1>", GlobalData.Instance.CurrentInstitution.institutionName);

		ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
		confirmationPopup.SetMessage("Are you sure?", message);
		confirmationPopup.SetCallback(
			()=>
			{
				// Only the confirm button sends the delete request, built from the snapshot's
				// player ID.
				DeleteUserRequest deleteUserRequest = new DeleteUserRequest();
				deleteUserRequest.userId = myOldProfile.playerId;
				MessageHandler.Instance.SendMessage(deleteUserRequest);
				confirmationPopup.hidePopup();
			}
			, confirmationPopup.hidePopup
		);
		confirmationPopup.showPopup();
	}

	public void OnAddStudentClick()
    {
		addUser(1);
	}
	/// <summary>
	/// Keeps the wrapper's type when it is already above 1 and otherwise uses 2, e.g. 1 gives 2 and
	/// 3 stays 3. This requires the popup to have been filled through the SinglePlayerProfile
	/// overload.
	/// </summary>
	public void OnAddCoachClick()
	{
		int newUserType = singlePlayerProfile.userType;
		if (newUserType <= 1)
		{
			newUserType = 2;
		}
		addUser(newUserType);
	}
	/// <summary>
	/// Validates first; coach types (above 1) need confirmation, while students are added at once.
	/// </summary>
	private void addUser(int userType)
    {
		AudioObject.Instance.PlayButtonClick();

		if (validateInputs())
		{
			if (userType > 1)
            {
				string message = "Do you want to add '<0>' as a Coach?";
				message = message.Replace("<0>", singlePlayerProfile.profile.name);

				ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
				confirmationPopup.SetMessage("Are you sure?", message);
				confirmationPopup.SetCallback(()=>
				{
					continueUserAdd(userType);
					confirmationPopup.hidePopup();
				}
				, confirmationPopup.hidePopup);
				confirmationPopup.showPopup();
			}
            else
            {
				continueUserAdd(userType);
			}
		}
	}
	/// <summary>
	/// Writes the new type and freshly collected profile into the wrapper before sending it in a
	/// CreateUserRequest.
	/// </summary>
	private void continueUserAdd(int userType)
    {
		createNewProfile();
		singlePlayerProfile.userType = userType;
		singlePlayerProfile.profile = NewProfile;

		CreateUserRequest createUserRequest = new CreateUserRequest();
		createUserRequest.playerProfile = singlePlayerProfile;

		MessageHandler.Instance.SendMessage(createUserRequest);
	}

	#endregion
}
