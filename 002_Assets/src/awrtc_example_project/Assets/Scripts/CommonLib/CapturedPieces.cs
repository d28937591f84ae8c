/*
 * Shows one side's captured pieces as rows of small images, with an optional signed material
 * difference beside them. SetCapturedPieces splits the incoming names into pawns and other pieces.
 * It then picks a vertical row for each group and for the value label, and lays each group out
 * left to right in the fixed order P, R, N, B, Q, K. Images come from two pools that grow on
 * demand from the capturedPiece template and are hidden rather than destroyed. Awake must run
 * before any layout, because all spacing comes from the template's size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CapturedPieces : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI relativeValueText;

    [SerializeField]
    private Image capturedPiece;

    private List<Image> capturedPieceList = new List<Image>();
    private List<Image> capturedPawnsList = new List<Image>();

    private List<string> currentCapturedPieces = new List<string>();
    private List<string> currentCapturedPawns = new List<string>();

    /// <summary>
    /// Template size cached in Awake: x sets the horizontal step and y sets the row spacing.
    /// </summary>
    private Vector2 pawnSize;

    /// <summary>
    /// Layout order for the pieces. Names are upper-cased before they are compared with these, so
    /// lower- and upper-case letters fall into the same group.
    /// </summary>
    private List<string> pieceOrder = new List<string>(new string[] { "P", "R", "N", "B", "Q", "K" });
    private void Awake()
    {
        pawnSize = capturedPiece.rectTransform.sizeDelta;
    }

    public void SetCapturedPieces(List<string> pieceNameList, int relativeValue)
    {
        currentCapturedPawns.Clear();
        currentCapturedPieces.Clear();

        // Zero shows nothing. Positives get an explicit plus sign and negatives already carry
        // their minus, so 3 gives "+3" and -2 gives "-2".
        relativeValueText.text = relativeValue == 0 ? "" : (relativeValue > 0 ? "+" : "") + relativeValue;
        int count = pieceNameList.Count;
        for (int i = 0; i < count; i++)
        {
            if ("P".Equals(pieceNameList[i].ToUpper()))
            {
                currentCapturedPawns.Add(pieceNameList[i]);
            }
            else {
                currentCapturedPieces.Add(pieceNameList[i]);
            }
        }

        float pieceYPos = 0;
        float pawnYPos = 0;
        float valueYPos = 0;

        // Three rows when pawns, pieces and value are all present: pieces one template height up,
        // pawns at zero, value one height down. A single group with no value, or nothing at all,
        // leaves every position at 0.
        if (currentCapturedPawns.Count > 0 &&  currentCapturedPieces.Count > 0 && relativeValue != 0)
        {
            pieceYPos = pawnSize.y;
            pawnYPos = 0;
            valueYPos = -pawnSize.y;
        }
        else if (relativeValue != 0)
        {
            // With a value shown, the one present group sits half a height up and the value half a
            // height down. If neither group has entries, the piece row takes the upper slot.
            if (currentCapturedPawns.Count > 0)
            {
                pawnYPos = pawnSize.y * 0.5f;
            }
            else {
                pieceYPos = pawnSize.y * 0.5f;
            }

            valueYPos = -pawnSize.y * 0.5f;
        }
        else if (currentCapturedPawns.Count > 0 && currentCapturedPieces.Count > 0)
        {
            // No value shown: pawns go above and pieces below, each half a height from centre.
            pawnYPos = pawnSize.y * 0.5f;
            pieceYPos = -pawnSize.y * 0.5f;
        }

        ViewUtils.SetYPos(relativeValueText.transform, valueYPos);
        rearrangePieces(capturedPawnsList, currentCapturedPawns, pawnYPos);
        rearrangePieces(capturedPieceList, currentCapturedPieces, pieceYPos);
    }

    private void rearrangePieces(List<Image> capturedList, List<string> currentCapturedList, float yPos)
    {
        int allPieces = capturedList.Count;
        for (int i = 0; i < allPieces; i++)
        {
            // The whole pool is hidden first, so getCapturedPiece hands images back out starting
            // from the first one.
            capturedList[i].gameObject.SetActive(false);
        }

        int pieceCount = pieceOrder.Count;
        int capturedCount = currentCapturedList.Count;

        float xPos = 0;
        for (int i = 0; i < pieceCount; i++)
        {
            string currentPiece = pieceOrder[i];

            // Once anything has been placed, an 8-unit gap is added before each later kind,
            // including kinds with no entries.
            if (xPos > 0) {
                xPos += 8;
            }

            for (int j = 0; j < capturedCount; j++)
            {
                if (currentPiece.Equals(currentCapturedList[j].ToUpper()))
                {
                    Image obtainedPiece = getCapturedPiece(capturedList);
                    // The sprite is looked up with the name in its original case, not the
                    // upper-cased form used for matching.
                    obtainedPiece.sprite = PawnSprites.Instance.getCapturedPawnSprite(currentCapturedList[j]);
                    obtainedPiece.gameObject.SetActive(true);
                    ViewUtils.SetPosition(obtainedPiece.transform, xPos, yPos);

                    // Neighbouring images overlap by 8 units. With a 30-wide template, two rooks
                    // and a queen: rooks at 0 and 22, xPos 44, then +8 each for N, B and Q puts
                    // the queen at 68.
                    xPos += pawnSize.x - 8;
                }
            }
        }
    }

    public void Clear()
    {
        int pawnCount = capturedPieceList.Count;
        for (int i = 0; i < pawnCount; i++)
        {
            capturedPieceList[i].gameObject.SetActive(false);
        }

        int capturedCount = capturedPawnsList.Count;
        for (int i = 0; i < capturedCount; i++)
        {
            capturedPawnsList[i].gameObject.SetActive(false);
        }

        currentCapturedPieces.Clear();
        currentCapturedPawns.Clear();
    }

    private Image getCapturedPiece(List<Image> capturedList)
    {
        Image obtainedPiece = null;

        int capturedCount = capturedList.Count;
        for (int i = 0; i < capturedCount; i++)
        {
            // Returns the first hidden image. A new one is created only when every pooled image is
            // active.
            if (!capturedList[i].gameObject.activeSelf)
            {
                return capturedList[i];
            }
        }

        obtainedPiece = Instantiate(capturedPiece);
        // Passing false keeps the template's local layout values relative to this object instead
        // of preserving its world position.
        obtainedPiece.transform.SetParent(this.transform, false);
        capturedList.Add(obtainedPiece);

        return obtainedPiece;
    }
}
