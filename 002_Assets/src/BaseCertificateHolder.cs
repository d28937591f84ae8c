/*
 * Base for certificate views, holding the serialized UI references and layout constants for
 * subclasses. These cover the title and sponsor text, player name, rank and score, trophies and
 * medals, organiser logo and signatures, and profile picture. Its helpers hide all awards, set the
 * name and profile image, toggle the picture holder, and expose the title as an overridable name.
 * OnClick plays a click sound, then forwards to onClickCallback. The constants give name and score
 * y-positions with and without a rank, and size limits for signatures and logos; this class itself
 * does not read them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using CommonLib;
using TMPro;

/// <summary>
/// Parent class for the Certificates which would hold those UI components
/// </summary>
public class BaseCertificateHolder : MonoBehaviour
{
    /// <summary>
    /// Signature and logo sprites available to subclasses for the sign and logo images.
    /// </summary>
    [SerializeField]
    protected Sprite garreviaSign, cysafenSign, chessEraLogo;
    [SerializeField]
    protected TextMeshProUGUI titleText;
    [SerializeField]
    protected TextMeshProUGUI sponsoredText;
    [SerializeField]
    protected TextMeshProUGUI nameText, certificationText, rank, score;
    [SerializeField]
    protected List<GameObject> trophies;
    [SerializeField]
    protected GameObject goldMedal, silverMedal, bronzeMedal, medalLeaves;
    [SerializeField]
    protected TextMeshProUGUI goldMedalRankText, silverMedalRankText;
    [SerializeField]
    protected Image organiserLogo;
    [SerializeField]
    protected Image organiserSign;
    [SerializeField]
    protected TextMeshProUGUI organiserSignName;
    [SerializeField]
    protected Image rightSign;
    [SerializeField]
    protected TextMeshProUGUI rightSignName;
    [SerializeField]
    protected GameObject rankHolder;
    [SerializeField]
    protected RectTransform scoreHolder;
    [SerializeField]
    protected Image profilePicHolder;
    [SerializeField]
    protected Image profilepic;

    /// <summary>
    /// Y positions for name and score, chosen by whether a rank is displayed.
    /// </summary>
    protected const int WITH_RANK_NAME_Y = 30;
    protected const int WITHOUT_RANK_NAME_Y = 20;
    protected const int WITH_RANK_SCORE_Y = -35;
    protected const int WITHOUT_RANK_SCORE_Y = -30;

    /// <summary>
    /// Maximum sizes in UI units for fitting signature, organiser logo and sponsor logo images.
    /// </summary>
    protected const int SIGN_MAX_HEIGHT = 70;
    protected const int SIGN_MAX_WIDTH = 200;
    protected const int CYSAFEN_SIGN_SIZE = 145;
    protected const int LOGO_MAX_WIDTH = 150;
    protected const int LOGO_MAX_HEIGHT = 140;
    protected const int SPONSOR_LOGO_MAX_WIDTH = 140;
    protected const int SPONSOR_LOGO_MAX_HEIGHT = 100;

    /// <summary>
    /// Left for subclasses to assign; may be null, which OnClick tolerates.
    /// </summary>
    protected CommonUtils.GenericCallback onClickCallback;

    /// <summary>
    /// Hide all goodies visibility
    /// </summary>
    protected void hideAllGoodies()
    {
        foreach (GameObject item in trophies)
        {
            item.SetActive(false);
        }
        goldMedal.SetActive(false);
        silverMedal.SetActive(false);
        bronzeMedal.SetActive(false);
        medalLeaves.SetActive(false);
        goldMedalRankText.text = "";
        silverMedalRankText.text = "";
    }

    /// <summary>
    /// Update Player Name
    /// </summary>
    /// <param name="playerName"></param>
    public void UpdateName(string playerName)
    {
        nameText.text = playerName;
    }

    public void UpdateImage(Sprite sprite)
    {
        profilepic.sprite = sprite;
    }

    /// <summary>
    /// The picture holder is visible only when a photo was chosen.
    /// </summary>
    public void SetImageOptions(bool selectedPhoto)
    {
        profilePicHolder.gameObject.SetActive(selectedPhoto);
    }

    /// <summary>
    /// Virtual so subclasses can supply another name; the base returns the title text.
    /// </summary>
    public virtual string GetName
    { get { return titleText.text; } }

    public void OnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        onClickCallback?.Invoke();
    }
}
