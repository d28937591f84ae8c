/*
 * Saves a picture of a report card for every non-coach member of each multi-member group in the
 * current institution into a folder the user picks. GenerateMarksCards loads the groups and resets
 * groupIndex and memberIndex. saveNextMarksCard then walks them: it fetches a member's picture and
 * requests that member's profile. OnSinglePlayerProfile fills the card and starts takeScreenShot,
 * and the capture advances memberIndex and calls saveNextMarksCard again. One member is handled at
 * a time, and the profile must arrive while groupIndex still points at that member's group,
 * because the batch text is read from it.
 */
using CommonLib;
using Messages;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MarksCardPopup : BasePopup
{
    [SerializeField] private RectTransform fullMarksCard;
    [SerializeField] private TextMeshProUGUI waterMark;
    [SerializeField] private TextMeshProUGUI playerName;
    [SerializeField] private GameObject parentNameHolder;
    [SerializeField] private TextMeshProUGUI parentNameHeader;
    [SerializeField] private TextMeshProUGUI parentName;
    [SerializeField] private TextMeshProUGUI dateOfBirth;
    [SerializeField] private TextMeshProUGUI batch;
    [SerializeField] private TextMeshProUGUI yearMonth;
    [SerializeField] private GameObject profilePicHolder;
    [SerializeField] private Image profilePic;

    private List<ChatGroup> chatGroupList;

    private int groupIndex = 0;
    private int memberIndex = 0;

    private string savePath = "";

    private void Start()
    {
        // Builds 40 rows of 15 labels; (i + j) % 2 alternates them and shifts each row by one, so
        // row 0 starts with the first label and row 1 with the second.
        waterMark.text = "";
        string[] marks = new string[2] { "Chess Era", "Demo Club" };
        for (int i = 0; i < 40; i++)
        {
            for (int j=0;j<15;j++)
            {
                waterMark.text += marks[(i + j) % 2] + "      ";
            }
            waterMark.text += "\n";
        }
    }

    public void GenerateMarksCards()
    {
        AudioObject.Instance.PlayButtonClick();

        UtilsLayer.Instance.ShowSaveFolderDialog("Select Destination", (path) =>
        {
            chatGroupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID, -1, false);

            groupIndex = 0;
            memberIndex = 0;

            savePath = $"{path}";

            saveNextMarksCard();
        });
    }

    private void saveNextMarksCard()
    {
        if (groupIndex >= chatGroupList.Count)
        {
            hidePopup();
            return;
        }

        ChatGroup group = chatGroupList[groupIndex];

        if (memberIndex < group.membersList.Count)
        {
            PlayerChat player = group.membersList[memberIndex];

            // Coaches get no card; the walk recurses straight on to the next member.
            if (player.isCoach)
            {
                memberIndex++;
                saveNextMarksCard();
                return;
            }

            // The profile is requested only once the picture is set, so the picture is already on
            // the card when the screenshot is taken.
            ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, (downloadedSprite) =>
            {
                profilePic.sprite = downloadedSprite;
                profilePicHolder.SetActive(!(downloadedSprite.Equals(CommonSprites.Instance.SingleProfilePicBig) || downloadedSprite.Equals(CommonSprites.Instance.SingleProfilePic)));
                BaseController.Instance.SendGetSinglePlayerProfile(player.playerId);
            }, true, true);
        }
        else
        {
            groupIndex++;
            memberIndex = 0;
            if (groupIndex < chatGroupList.Count)
            {
                saveNextMarksCard();
            }
            else
            {
                hidePopup();
            }
        }
    }

    public void OnSinglePlayerProfile(SinglePlayerProfile playerProfile)
    {
        string name = "";
        string[] nameSplitted = playerProfile.profile.name.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string theName in nameSplitted)
        {
            // Each word is upper-cased, with its first letter at size 40 and the rest at size 30,
            // e.g. "ab" becomes "<size=40>A</size><size=30>B</size> "; the next line drops the
            // final space.
            name += "<size=40>" + theName.Substring(0, 1).ToUpper() + "</size><size=30>" + theName.Substring(1).ToUpper() + "</size> ";
        }
        playerName.text = name.Substring(0, name.Length - 1);

        string fatherName = playerProfile.profile.fatherName;
        string motherName = playerProfile.profile.motherName;
        parentNameHolder.SetActive(true);
        // The father's name wins when both are present; the mother's is used only when the
        // father's is null or empty, and the row hides when both are.
        if (fatherName != null && fatherName.Length > 0)
        {
            parentNameHeader.text = "Father's Name";
            parentName.text = getCamelCase(fatherName);
        }
        else if (motherName != null && motherName.Length > 0)
        {
            parentNameHeader.text = "Mother's Name";
            parentName.text = getCamelCase(motherName);
        }
        else
        {
            parentNameHolder.SetActive(false);
        }

        System.DateTime dob = Utilities.ConvertJavaDateToDateTime(playerProfile.profile.dob);
        dateOfBirth.text = dob.ToString("dd MMMM, yyyy");

        batch.text = chatGroupList[groupIndex].groupName;
        yearMonth.text = System.DateTime.Now.ToString("MMMM, yyyy");

        StartCoroutine(takeScreenShot(savePath + "/" + toFileName(playerProfile.profile.name) + ".png"));
    }

    /// <summary>
    /// Replaces '/', '\' and each character the platform rejects in file names with '_', e.g. "A/B"
    /// becomes "A_B", keeping the length unchanged.
    /// </summary>
    private static string toFileName(string name)
    {
        char[] invalidChars = Path.GetInvalidFileNameChars();
        char[] chars = name.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i] == '/' || chars[i] == '\\' || System.Array.IndexOf(invalidChars, chars[i]) >= 0)
            {
                chars[i] = '_';
            }
        }
        return new string(chars);
    }

    /// <summary>
    /// Capitalises each space-separated word and lower-cases the rest, e.g. "aB cD" becomes "Ab
    /// Cd".
    /// </summary>
    private string getCamelCase(string name)
    {
        string[] nameSplitted = name.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
        name = "";
        foreach (string theName in nameSplitted)
        {
            name += theName.Substring(0, 1).ToUpper() + theName.Substring(1).ToLower() + " ";
        }
        return name.Substring(0, name.Length - 1);
    }

    

    private IEnumerator takeScreenShot(string path)
    {
        yield return new WaitForEndOfFrame();

        Vector3[] corners = new Vector3[4];
        fullMarksCard.GetWorldCorners(corners);
        
        // The corner span gives the card's pixel size, and the read assumes the card is centred on
        // screen: an 800x600 card on a 1920x1080 screen is read from (560, 240).
        Vector2 size = corners[2] - corners[0];
        Vector2 pos = new Vector2((Screen.width - size.x) / 2, (Screen.height - size.y) / 2);
        Texture2D img = new Texture2D((int)size.x, (int)size.y, TextureFormat.RGB24, false);
        img.ReadPixels(new Rect(pos.x, pos.y, size.x, size.y), 0, 0);
        img.Apply();//Apply all SetPixel

        byte[] bytes = img.EncodeToPNG();
        Destroy(img);
        File.WriteAllBytes(path, bytes);

        yield return new WaitForEndOfFrame();
        memberIndex++;
        saveNextMarksCard();
    }

}
