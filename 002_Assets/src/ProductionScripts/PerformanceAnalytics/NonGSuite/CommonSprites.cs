/*
 * Shared holder for the profile placeholder sprites, the academy logo and three fonts, reached
 * through a static Instance that survives scene loads. FetchAcademyLogo replaces the inspector
 * logo with the downloaded one and sets LogoDownloaded.
 */
using UnityEngine;
using CommonLib;
public class CommonSprites : MonoBehaviour
{

    [SerializeField]
    private Sprite singleProfilePic;
    [SerializeField]
    private Sprite singleProfilePicBig;
    [SerializeField]
    private Sprite groupProfilePic;

    [SerializeField]
    private Sprite academyLogo;

    [SerializeField]
    private Font regularFont, mediumFont, boldFont;

    private static CommonSprites instance;

    private void Awake()
    {
        DontDestroyOnLoad(this);
        // The most recent Awake takes the static slot. OnDestroy clears it, so Instance can be
        // null afterwards.
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public static CommonSprites Instance { get => instance; }
    public Sprite SingleProfilePic { get => singleProfilePic; }
    public Sprite SingleProfilePicBig { get => singleProfilePicBig; }

    public Sprite GroupProfilePic { get => groupProfilePic; }

    private bool logoDownloaded;
    public void FetchAcademyLogo(CommonUtils.GenericCallbackWithData downloadCallback)
    {
        // The logo and the flag are set before the optional callback runs, so the callback can
        // already read AcademyLogo.
        ImageHandler.Instance.DownloadAcademyLogo((sprite) =>
        {
            logoDownloaded = true;
            academyLogo = sprite;

            if(downloadCallback != null)
            {
                downloadCallback(sprite);
            }
        }, true); 
    }

    public bool LogoDownloaded { get => logoDownloaded; }
    public Sprite AcademyLogo { get => academyLogo; }
    public Font RegularFont { get => regularFont; }
    public Font MediumFont { get => mediumFont; }
    public Font BoldFont { get => boldFont; }
    
}
