/*
 * Presents a menu of profile photo sources: camera, Facebook, file gallery and delete. Its height
 * is computed from the buttons actually shown. SetData must run before showPopup, because it
 * decides the Facebook button's visibility and the delete option, and it stores the callback. Each
 * choice hands its result to that callback, directly or through the image cropper, and then closes
 * the menu.
 */
using CommonLib;
using UnityEngine;

/// <summary>
/// Upload image pop up.
/// </summary>
public class UploadImagePopUp : BasePopup {
	[SerializeField]
	GameObject takePictureButton, fbPicButton, deleteButton;

    private bool showDeleteButton = true;

    const int POPUP_HEIGHT = 70;
    const int INCREMENT = 90;

    Texture2D loadedImage;

    ImageHandler.UploadImageCallback uploadCallback;
    
	public override void showPopup(float autoCloseInSeconds = 0)
	{
		// Starts at 1 for the gallery button, which is always shown. For example, with camera,
		// Facebook and delete visible the count is 4, giving a height of 70 + 4 × 90 = 430.
		int buttonCount = 1;
		if (GlobalData.Instance.HasDeviceCam) {
			takePictureButton.SetActive (true);
			buttonCount++;
		} else {
			takePictureButton.SetActive (false);
		}

		if (fbPicButton.activeSelf) {
			buttonCount++;
		}

	    if (showDeleteButton) {
	        buttonCount++;
	        deleteButton.SetActive(true);
	    } else {
	        deleteButton.SetActive(false);
	    }

	    popupSize.y = POPUP_HEIGHT + buttonCount * INCREMENT;
		updateView ();

		base.showPopup(autoCloseInSeconds);
		TrackingUtility.Instance.LogEvent("PhotoUploadMenu", "EditProfileView", "", "", "");
	}

    public void SetData(int profilePicType, long fbID, ImageHandler.UploadImageCallback callback, bool showDeleteButton = true) {
        this.showDeleteButton = showDeleteButton;
        // The Facebook option appears only when fbID exceeds 1000 and the current picture type is
        // not 0.
        fbPicButton.SetActive(fbID > 1000 && profilePicType != 0);
        this.uploadCallback = callback;
    }

	public void onCameraUploadClicked()
	{
		AudioObject.Instance.PlayButtonClick ();
	    BaseController.Instance.OpenCameraForImageCapture(uploadCallback);
		this.hidePopup ();
		TrackingUtility.Instance.LogEvent("ClickedTakePicture", "PhotoUploadView", "", "", "");
	}

    public void UseFacebookPic()
    {
        AudioObject.Instance.PlayButtonClick();
        if (uploadCallback != null)
        {
            // Type 0 with no image is passed for the Facebook choice; the delete option passes -1
            // instead.
            uploadCallback(0, null);
        }
        this.hidePopup();
        TrackingUtility.Instance.LogEvent("ClickedFacebookPhotoOption", "PhotoUploadView", "", "", "");
    }

    public void onGalleryUploadClicked()
	{
		AudioObject.Instance.PlayButtonClick ();
	    UtilsLayer.Instance.ShowLoadFileDialog("Select your photo", "Image Files", new[] {"png", "jpg", "jpeg"}, 
	            (path) => {
                    string filePath = string.Concat(path);
	                // A missing file returns silently, leaving this menu open.
	                if (!System.IO.File.Exists(filePath)) return;
                    byte[] byteArr = System.IO.File.ReadAllBytes(filePath);
                    // The 2×2 size is a placeholder; LoadImage replaces it with the decoded
                    // image's dimensions.
                    loadedImage = new Texture2D(2, 2);
                    loadedImage.LoadImage(byteArr);
                    if (loadedImage != null) {
                        var imageCropper = PrefabHandler.Instance.getSingleTonPrefabs<ImageCropper>(PopupLayer.Instance.Layer2);
                        // The cropper takes over the upload callback, so the cropped image reaches
                        // the same caller.
                        imageCropper.UploadImageForCrop(loadedImage, uploadCallback);
                        imageCropper.showPopup();

                        this.hidePopup();
                    }
	            }
	        );
	    TrackingUtility.Instance.LogEvent("ClickedUploadFromGallery", "PhotoUploadView", "", "", "");
    }

    public void onDeleteImageClicked() {
        AudioObject.Instance.PlayButtonClick();
        uploadCallback?.Invoke(-1, null);
        hidePopup();
        TrackingUtility.Instance.LogEvent("ClickedDeleteImage", "PhotoUploadView", "", "", "");
    }

    public override void hidePopup()
	{
		base.hidePopup();
		TrackingUtility.Instance.LogEvent("ClosedPhotoUploadMenu", "EditProfileView", "", "", "0");
	}
}
