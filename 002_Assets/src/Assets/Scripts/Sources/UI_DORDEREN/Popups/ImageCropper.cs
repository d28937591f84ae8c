/*
 * Lets the user either take a camera photo or pan and zoom an uploaded texture behind a fixed crop
 * holder, then passes the resulting Texture2D to a stored callback with -1 as its first argument.
 * OpenAsCameraView streams a WebCamTexture into a RawImage, while UploadImageForCrop shows the
 * texture on two Image objects that always share one size and position. Mouse drags and
 * scroll-wheel zoom go through repositionImages and resizeImage, which keep the image covering the
 * holder plus a 10-unit margin. OnCropClick converts the image's displayed size and offset into
 * pixel coordinates and cuts out a holder-sized region. Showing the popup forces multi-touch on,
 * and the hardClose overload of hidePopup restores the earlier setting.
 */
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ImageCropper : BasePopup
{
    /// <summary>
    /// Actual uploaded image
    /// </summary>
    [SerializeField]
    private RectTransform actualImageTransform;
    /// <summary>
    /// Cropped Image in image holder
    /// </summary>
    [SerializeField]
    private RectTransform croppedImageTransform;
    /// <summary>
    /// Image holder cropping
    /// </summary>
    [SerializeField]
    private RectTransform cropHolderTransform;
    /// <summary>
    /// Actual uploaded image
    /// </summary>
    [SerializeField]
    private Image actualImage;
    /// <summary>
    /// Cropped image in image holder
    /// </summary>
    [SerializeField]
    private Image croppedImage;
    /// <summary>
    /// Crop Button
    /// </summary>
    [SerializeField]
    private GameObject cropButton;
    /// <summary>
    /// Capture Button
    /// </summary>
    [SerializeField]
    private GameObject captureButton;
    /// <summary>
    /// Capture Image
    /// </summary>
    [SerializeField]
    private RawImage cameraImage;
    /// <summary>
    /// Texture2D of uploaded image
    /// </summary>
    private Texture2D actualImageTexture;

    //Mouse down variables
    private bool mouseDown = false;
    /// <summary>
    /// The press point and the image position at press time are kept, so each drag frame adds the
    /// total pointer offset to the start position instead of adding up per-frame steps.
    /// </summary>
    private Vector2 mouseDownPosition;
    private Vector2 currentImagePosition;
    //Capture Camera
    private WebCamTexture webCamTexture;
    //Image upload Callback
    ImageHandler.UploadImageCallback captureCallback;
    //Multi touch state
    private bool multiTouchEnabled;
    private bool isPinching;
    /// <summary>
    /// Distance between the first two touches, recorded by pinchStart.
    /// </summary>
    private float currentFingerDistance;
    //Input used for zoom value
    private float currentImageScaleValue;
    private Vector2 currentImageSize;

    public override void showPopup(float autoCloseInSeconds = 0f)
    {
        // The previous setting is saved before it is forced on, so hidePopup(bool) can put it
        // back.
        multiTouchEnabled = Input.multiTouchEnabled;
        Input.multiTouchEnabled = true;
        base.showPopup(autoCloseInSeconds);
    }

    public override void hidePopup(bool hardClose)
    {
        Input.multiTouchEnabled = multiTouchEnabled;
        base.hidePopup(hardClose);
    }
    /// <summary>
    /// Start camera view
    /// </summary>
    /// <param name="callback"></param>
    public void OpenAsCameraView(ImageHandler.UploadImageCallback callback)
    {
        // Both entry points store into the same field, so whichever mode was opened last receives
        // the result.
        captureCallback = callback;
        cropButton.SetActive(false);
        cameraImage.gameObject.SetActive(true);
        actualImage.gameObject.SetActive(false);
        croppedImage.gameObject.SetActive(false);

        // Uses the default camera device; hidePopup() stops and destroys this texture.
        webCamTexture = new WebCamTexture();
        cameraImage.texture = webCamTexture;
        cameraImage.material.mainTexture = webCamTexture;
        webCamTexture.Play();
    }
    /// <summary>
    /// Capture image
    /// </summary>
    public void OnCaptureClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Copies the current camera frame into a new texture sized to the camera's resolution at
        // click time, before hidePopup destroys the WebCamTexture.
        Texture2D finalTexture = new Texture2D(webCamTexture.width, webCamTexture.height);
        finalTexture.SetPixels(webCamTexture.GetPixels());
        finalTexture.Apply();
        captureCallback(-1, finalTexture);
        hidePopup();
    }
    /// <summary>
    /// Upload image for crop
    /// </summary>
    /// <param name="uploadedImage"></param>
    /// <param name="callback"></param>
    public void UploadImageForCrop(Texture2D uploadedImage, ImageHandler.UploadImageCallback callback)
    {
        captureCallback = callback;
        cropButton.SetActive(true);
        cameraImage.gameObject.SetActive(false);
        actualImage.gameObject.SetActive(true);
        croppedImage.gameObject.SetActive(true);
        // Both copies start centred before the new image is laid out.
        croppedImageTransform.localPosition = Vector3.zero;
        actualImageTransform.localPosition = Vector3.zero;

        actualImageTexture = uploadedImage;
        Sprite uploadSprite = Sprite.Create(actualImageTexture, new Rect(0, 0, actualImageTexture.width, actualImageTexture.height), new Vector2(0, 0));

        actualImage.sprite = uploadSprite;
        // SetNativeSize makes sizeDelta equal the texture's pixel size, which is the starting
        // point for the fit check below.
        actualImage.SetNativeSize();

        // Enlarges small images by the larger of the two axis ratios, keeping the aspect ratio;
        // for a 300x300 holder and a 200x400 image, widthScale is 310/200 = 1.55 and heightScale
        // is 310/400 = 0.775, so the image becomes 310x620.
        if (actualImageTransform.sizeDelta.x < cropHolderTransform.sizeDelta.x + 10 ||
            actualImageTransform.sizeDelta.y < cropHolderTransform.sizeDelta.y + 10)
        {
            float widthScale = (cropHolderTransform.sizeDelta.x + 10) / actualImageTransform.sizeDelta.x;
            float heightScale = (cropHolderTransform.sizeDelta.y + 10) / actualImageTransform.sizeDelta.y;
            float finalScale = widthScale > heightScale ? widthScale : heightScale;
            actualImageTransform.sizeDelta =
                new Vector2(
                    actualImageTransform.sizeDelta.x * finalScale,
                    actualImageTransform.sizeDelta.y * finalScale);
        }
        // The fitted size becomes the zoom base, and the scale resets to 1.
        currentImageSize = actualImageTransform.sizeDelta;

        currentImageScaleValue = 1.0f;
        croppedImage.sprite = uploadSprite;
        // The cropped image mirrors the full image's sprite and size so the two overlap exactly.
        croppedImageTransform.sizeDelta = currentImageSize;
    }

    #region Actions

    /// <summary>
    /// Mouse Down, used for dragging image around
    /// </summary>
    public void MouseDown()
    {
        mouseDown = true;
        mouseDownPosition = Input.mousePosition;

        currentImagePosition = actualImageTransform.localPosition;
    }
    /// <summary>
    /// Mouse Drag, used for dragging image around
    /// </summary>
    public void MouseDrag()
    {
        if (mouseDown)
        {
            Vector2 newPosition = Input.mousePosition;
            // The offset from the press point is added to the start position; repositionImages
            // then clamps the result.
            Vector2 offset = new Vector2(newPosition.x - mouseDownPosition.x, newPosition.y - mouseDownPosition.y);
            float newXPos = currentImagePosition.x + offset.x;
            float newYPos = currentImagePosition.y + offset.y;

            repositionImages(newXPos, newYPos);
        }
    }
    /// <summary>
    /// Mouse Up, used for dragging image around
    /// </summary>
    public void MouseUp()
    {
        mouseDown = false;
    }
    /// <summary>
    /// Crop Confirm
    /// </summary>
    public void OnCropClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Texture2D finalTexture = cropImage(actualImageTransform, actualImageTexture);
        actualImage.gameObject.SetActive(false);
        // Same callback signature and -1 argument as the camera capture path.
        captureCallback(-1, finalTexture);
        hidePopup();
    }

    #endregion
    /// <summary>
    /// Crop image
    /// </summary>
    /// <param name="imageTransform"></param>
    /// <param name="imageTexture"></param>
    /// <returns></returns>
    private Texture2D cropImage(RectTransform imageTransform, Texture2D imageTexture)
    {
        int boundriesX = (int)cropHolderTransform.sizeDelta.x;
        int boundriesY = (int)cropHolderTransform.sizeDelta.y;
        // Bottom-left corner of the crop rectangle, measured from the image's bottom-left edge,
        // assuming the image is centred at its localPosition. Example: image width 620, holder
        // width 300, localPosition.x 50 gives (620 - 300) * 0.5 - 50 = 110.
        int xPos = (int)((imageTransform.sizeDelta.x - boundriesX) * 0.5f - imageTransform.localPosition.x);
        int yPos = (int)((imageTransform.sizeDelta.y - boundriesY) * 0.5f - imageTransform.localPosition.y);



        // Blitting into a temporary ARGB32 render texture and reading it back with ReadPixels
        // gives a new Texture2D whose pixels can be scaled and sampled.
        var scaleTexture = RenderTexture.GetTemporary(imageTexture.width, imageTexture.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);

        Graphics.Blit(imageTexture, scaleTexture);

        // The active render texture is saved and restored around ReadPixels, which reads from
        // whichever render texture is active.
        var preRenderTexture = RenderTexture.active;
        RenderTexture.active = scaleTexture;

        Texture2D drawTexture = new Texture2D(imageTexture.width, imageTexture.height);
        drawTexture.ReadPixels(new Rect(0, 0, scaleTexture.width, scaleTexture.height), 0, 0);
        drawTexture.Apply();

        RenderTexture.active = preRenderTexture;

        RenderTexture.ReleaseTemporary(scaleTexture);



        // The copy is brought to the displayed sizeDelta so that xPos and yPos, measured in UI
        // units, line up with its pixels.
        TextureScale.Bilinear(drawTexture, (int)imageTransform.sizeDelta.x, (int)imageTransform.sizeDelta.y);

        // Reads a block exactly the size of the crop holder, starting at the computed corner.
        Color[] colors = drawTexture.GetPixels(xPos, yPos, boundriesX, boundriesY);

        Texture2D croppedTexture = new Texture2D((int)boundriesX, (int)boundriesY);
        croppedTexture.SetPixels(colors);
        croppedTexture.Apply();

        // The local function swaps the preview: it hides the camera and full image and shows the
        // cropped result at its native size.
        cropImage();

        return croppedTexture;

        void cropImage()
        {
            cameraImage.gameObject.SetActive(false);
            actualImage.gameObject.SetActive(false);
            croppedImage.gameObject.SetActive(true);
            croppedImage.sprite = Sprite.Create(croppedTexture, new Rect(0, 0, croppedTexture.width, croppedTexture.height), new Vector2());
            croppedImage.SetNativeSize();
        }
    }

    /// <summary>
    /// Closes image cropper
    /// </summary>
    public void OnCancelClick()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
    }
    /// <summary>
    /// Hides image cropper
    /// </summary>
    public override void hidePopup()
    {
        // The texture is null when only the upload mode was used.
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
            Destroy(webCamTexture);
        }
        base.hidePopup();
    }
    /// <summary>
    /// Update method
    /// </summary>
    private void Update()
    {
        // Each scroll step changes the zoom by 0.1, so from 1.0 one notch up requests 1.1;
        // resizeImage may reject the request.
        if (Input.mouseScrollDelta.y < 0 ||
            Input.mouseScrollDelta.y > 0)
        {
            resizeImage(currentImageScaleValue + Input.mouseScrollDelta.y / 10f);
        }
    }
    private void pinchStart()
    {
        // Needs at least two active touches; stores the base size and starting finger spread for a
        // pinch.
        currentImageSize = actualImageTransform.sizeDelta;
        // save initial finger distance
        currentFingerDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
    }
    /// <summary>
    /// Used to zoom in or scale user image
    /// </summary>
    /// <param name="imageScale"></param>
    private void resizeImage(float imageScale)
    {
        Vector2 newScale = new Vector2(currentImageSize.x * imageScale, currentImageSize.y * imageScale);
        // The whole request is rejected, with the scale unchanged, unless both axes stay more than
        // 10 units larger than the holder. With a 310x620 base and a 300-wide holder, a scale of
        // 0.9 gives a width of 279 and is ignored.
        if (newScale.x > cropHolderTransform.sizeDelta.x + 10 &&
            newScale.y > cropHolderTransform.sizeDelta.y + 10)
        {
            currentImageScaleValue = imageScale;
            actualImageTransform.sizeDelta = newScale;
            croppedImageTransform.sizeDelta = newScale;

            // Shrinking can pull an edge inside the holder, so the current position is clamped
            // again at the new size.
            repositionImages(actualImageTransform.localPosition.x, actualImageTransform.localPosition.y);
        }
    }
    /// <summary>
    /// Assures images are always in the image crop holder
    /// </summary>
    /// <param name="xPos"></param>
    /// <param name="yPos"></param>
    private void repositionImages(float xPos, float yPos)
    {
        // The image's edges are compared with the holder's edges widened by 10 units on each side,
        // and at most one snap is applied per axis. Example: a holder at 0 that is 300 wide gives
        // bounds of -160 and 160; a 400-wide image at x = 50 has its left edge at -150, which is
        // greater than -160, so x becomes -160 + 200 = 40.
        float halfWidth = actualImageTransform.sizeDelta.x * 0.5f;
        float halfHeight = actualImageTransform.sizeDelta.y * 0.5f;

        float xpLeft = xPos - halfWidth;
        float xpRight = xPos + halfWidth;
        float ypTop = yPos + halfHeight;
        float ypBot = yPos - halfHeight;

        //cropholder stuff
        const float boundriesOffset = 10f;
        float halfCropHolderWidth = cropHolderTransform.sizeDelta.x * 0.5f;
        float halfCropHolderHeight = cropHolderTransform.sizeDelta.y * 0.5f;

        float cropHolderLeft = cropHolderTransform.localPosition.x - (halfCropHolderWidth + boundriesOffset);
        float cropHolderRight = cropHolderTransform.localPosition.x + (halfCropHolderWidth + boundriesOffset);
        float cropHolderTop = cropHolderTransform.localPosition.y + (halfCropHolderHeight + boundriesOffset);
        float cropHolderBot = cropHolderTransform.localPosition.y - (halfCropHolderHeight + boundriesOffset);

        if (xpLeft > cropHolderLeft)
        {
            xPos = cropHolderLeft + halfWidth;
        }
        else if (xpRight < cropHolderRight)
        {
            xPos = cropHolderRight - halfWidth;
        }

        // Vertical counterpart: a top edge below the holder's top, or a bottom edge above its
        // bottom, snaps to that boundary.
        if (ypTop < cropHolderTop)
        {
            yPos = cropHolderTop - halfHeight;
        }
        else if (ypBot > cropHolderBot)
        {
            yPos = cropHolderBot + halfHeight;
        }

        actualImageTransform.localPosition = new Vector3(xPos, yPos);
        // The cropped image copies the clamped position so both stay aligned.
        croppedImageTransform.localPosition = actualImageTransform.localPosition;
    }
}
