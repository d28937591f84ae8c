/*
 * Base popup that shows a certificate with or without the player's photo and saves it as a PNG.
 * Tick marks choose the photo option and pass it to the certificate holder. Clicking the
 * certificate opens an upload popup, and its result becomes the holder's image. Subclasses must
 * set player before a certificate click and supply DownloadCertificate.
 */
using CommonLib;
using Messages;
using System.Collections;
using System.IO;
using UnityEngine;

public class BaseCertificatePopup : BasePopup
{
    [SerializeField] protected UnityEngine.UI.Image withPhotoMark;
    [SerializeField] protected UnityEngine.UI.Image withOutPhotoMark;

    [SerializeField] protected BaseCertificateHolder certificateHolder;

    /// <summary>
    /// Set by subclasses. onCertificateClick reads its picture type and id and writes the chosen
    /// type back.
    /// </summary>
    protected BasePlayer player;

    /// <summary>
    /// Defaults to the photo option and enlarges the holder to 1.3 times its size.
    /// </summary>
    private void Start()
    {
        setImageOptions(true);
        certificateHolder.transform.localRotation = Quaternion.Euler(0, 0, -90);
        certificateHolder.transform.localRotation = Quaternion.Euler(0, 0, 0);

        certificateHolder.transform.localScale = new Vector2(1.3f, 1.3f);
    }

    private void setImageOptions(bool selectedPhoto)
    {
        // The marks are toggled only when withOutPhotoMark is assigned, while the holder is always
        // updated.
        if (withOutPhotoMark != null)
        {
            withPhotoMark.gameObject.SetActive(selectedPhoto);
            withOutPhotoMark.gameObject.SetActive(!selectedPhoto);
        }

        certificateHolder.SetImageOptions(selectedPhoto);
    }

    public void ClickedOnTickMark(bool selectedPhoto)
    {
        AudioObject.Instance.PlayButtonClick();
        setImageOptions(selectedPhoto);
    }

    protected void onCertificateClick()
    {
        UploadImagePopUp tgtPopUp = PrefabHandler.Instance.getSingleTonPrefabs<UploadImagePopUp>(PopupLayer.Instance.Layer2, true);
        tgtPopUp.SetData(player.profilePicType, player.fbId, (profilePicType, uploadedImage) =>
        {
            player.profilePicType = profilePicType;
            // Type 0 downloads a fixed-size picture for the player's id through a coroutine on
            // this popup. Any other type wraps the uploaded texture in a sprite pivoted at its
            // bottom-left.
            if (profilePicType == 0)
            {
                string pictureUrl = "https://graph.facebook.com/" + player.fbId + "/picture?height=500&width=500";
                StartCoroutine(
                    ImageHandler.Instance.DownloadImage(pictureUrl, (sprite) => onProfilePhotoUpdate(sprite))
                    );
            }
            else
            {
                onProfilePhotoUpdate(Sprite.Create(uploadedImage, new Rect(0, 0, uploadedImage.width, uploadedImage.height), Vector2.zero));
            }
        }, false);

        tgtPopUp.showPopup(0f);
    }

    private void onProfilePhotoUpdate(Sprite sprite)
    {
        certificateHolder.UpdateImage(sprite);
    }

    public virtual void DownloadCertificate() { }

    protected IEnumerator takeScreenShot(string path, CommonUtils.GenericCallback completeCallback)
    {
        RectTransform certificateTransform = (RectTransform)certificateHolder.transform;
        // Waiting for the end of the frame lets rendering finish before ReadPixels copies the
        // screen.
        yield return new WaitForEndOfFrame();
        Vector3[] worldCorners = new Vector3[4];
        certificateTransform.GetWorldCorners(worldCorners);

        // The capture rectangle takes the holder's size from its world corners and centres it on
        // screen, so a 1200x800 holder on a 1920x1080 screen is read from (360, 140).
        Vector2 size = worldCorners[2] - worldCorners[0];
        Vector2 offset = new Vector2((Screen.width - size.x) / 2, (Screen.height - size.y) / 2);

        Texture2D tex = new Texture2D((int)size.x, (int)size.y, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(offset.x, offset.y, size.x, size.y), 0, 0);
        tex.Apply();

        byte[] bytes = tex.EncodeToPNG();

        // The texture is destroyed once encoded, and the file is named after the holder's GetName.
        Destroy(tex);

        File.WriteAllBytes(path + "/" + certificateHolder.GetName + ".png", bytes);


        // The callback runs one frame after the file is written.
        yield return new WaitForEndOfFrame();
        completeCallback?.Invoke();

    }

    private Texture2D rotateTexture(Texture2D originalTexture, bool clockwise)
    {
        Color32[] original = originalTexture.GetPixels32();
        Color32[] rotated = new Color32[original.Length];
        int w = originalTexture.width;
        int h = originalTexture.height;

        int iRotated, iOriginal;

        for (int j = 0; j < h; ++j)
        {
            for (int i = 0; i < w; ++i)
            {
                iRotated = (i + 1) * h - j - 1;
                iOriginal = clockwise ? original.Length - 1 - (j * w + i) : j * w + i;
                rotated[iRotated] = original[iOriginal];
            }
        }

        Texture2D rotatedTexture = new Texture2D(h, w);
        rotatedTexture.SetPixels32(rotated);
        rotatedTexture.Apply();
        return rotatedTexture;
    }
}
