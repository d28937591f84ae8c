/*
 * Places and fills the tournament details overlay on the game table. Awake sizes it to the table
 * background, inset by 20, in landscape or to the full screen in portrait. It then asks for the
 * tournament item and places the texts. SetYPos chooses the title and detail heights from the
 * orientation and whether the game is complete, and is public so it can be run again. SetData
 * writes the round, table and category, each value wrapped in a rich-text color tag under a label.
 */
using Messages;
using TMPro;
using UnityEngine;

public class TournamentGameInfoView : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI tournamentName, currentRound, ageCategory, tableNumber;

    [SerializeField]
    Transform moreInfo;

    private void Awake()
    {
        // Orientation dependend rect update
        if (GlobalData.Instance.IsLandscape)
        {
            RectTransform table = GameTableController.Instance.BottomBG;
            Vector2 size = new Vector2(table.sizeDelta.x - 20, table.sizeDelta.y - 20);
            // The overlay takes the table's local position, so it is centred where the table is,
            // inside the same parent space.
            Vector2 pos = (Vector2)table.localPosition;

            ViewUtils.SetSize(transform, size);
            transform.localPosition = pos;
            ViewUtils.SetHeight(tournamentName.transform, 240f);
        }
        else
        {
            ViewUtils.SetSize(transform, new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, GameConstants.TOTAL_SCREEN_HEIGHT));
            ViewUtils.SetPosition(transform, new Vector2(0, 0));
        }

        // The request is sent once per instance, from Awake.
        GameTableController.Instance.SendGetTournamentItem(GameTableController.Instance.TournamentID);
        SetYPos();
    }

    public void SetYPos()
    {
        int titlePos, otherDataPos;

        if (GlobalData.Instance.IsLandscape)
        {
            if (GameTableController.Instance.IsGameComplete)
            {
                titlePos = GameConstants.TOP_END - 60;
                otherDataPos = GameConstants.TOP_END - 150;
            }
            else
            {
                titlePos = 50;
                otherDataPos = -50;
            }
        }
        else
        {

            if (GameTableController.Instance.IsGameComplete)
            {
                titlePos = GameConstants.TOTAL_SCREEN_HEIGHT;
                RectTransform table = GameTableController.Instance.BottomBG;
                // Places the detail row 50 units below the top edge of the table background: its
                // centre plus half its height, minus 50.
                otherDataPos = (int)(table.localPosition.y + (table.sizeDelta.y * 0.5f) - 50);
            }
            else
            {
                titlePos = GameConstants.TOP_END - 60;
                otherDataPos = (GameConstants.BOTTOM_END + 150);
            }
        }

        ViewUtils.SetYPos(tournamentName.transform, titlePos);
        ViewUtils.SetYPos(currentRound.transform, otherDataPos);
        ViewUtils.SetYPos(ageCategory.transform, otherDataPos);
        ViewUtils.SetYPos(tableNumber.transform, otherDataPos);
        // All four detail elements share one height, so they stay on a single line.
        ViewUtils.SetYPos(moreInfo, otherDataPos);
    }

    public void SetData(TournamentGameInfo gameInfo)
    {
        tournamentName.text = gameInfo.name;
        currentRound.text = "Round\n<color=#F9DE77>" + gameInfo.roundNo + "</color>";
        tableNumber.text = "Table No.\n<color=#F9DE77>" + gameInfo.tableNo + "</color>";
        ageCategory.text = "Category\n<color=#F9DE77>" + gameInfo.categoryName + "</color>";
    }
}
