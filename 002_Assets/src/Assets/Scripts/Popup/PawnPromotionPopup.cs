/*
 * Chess promotion piece picker. ShowPawnPromotionPopup activates the popup with only the four
 * pieces of the mover's colour visible. Each piece button calls Selected with its standard FEN
 * letter, upper case for white and lower case for black. Selected passes that letter to the stored
 * callback and hides the popup.
 */
using UnityEngine;

public class PawnPromotionPopup : BasePopup
{
    /// <summary>
    /// Static access point set in Awake and cleared in OnDestroy, so Instance is null when no popup
    /// object exists.
    /// </summary>
    private static PawnPromotionPopup instance;

    [SerializeField] private GameObject blackQueen;
    [SerializeField] private GameObject blackRook;
    [SerializeField] private GameObject blackBishop;
    [SerializeField] private GameObject blackKnight;
    [SerializeField] private GameObject whiteQueen;
    [SerializeField] private GameObject whiteRook;
    [SerializeField] private GameObject whiteBishop;
    [SerializeField] private GameObject whiteKnight;

    private PawnPromotionDelegate pawnPromotionCallback;

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public static PawnPromotionPopup Instance
    {
        get
        {
            return instance;
        }
    }

    public void ShowPawnPromotionPopup(bool isWhiteMove, PawnPromotionDelegate pawnPromotionCallback)
    {
        gameObject.SetActive(true);
        // The callback is replaced on every show, so only the latest caller receives the choice.
        this.pawnPromotionCallback = pawnPromotionCallback;
        blackQueen.SetActive(!isWhiteMove);
        blackRook.SetActive(!isWhiteMove);
        blackBishop.SetActive(!isWhiteMove);
        blackKnight.SetActive(!isWhiteMove);
        whiteQueen.SetActive(isWhiteMove);
        whiteRook.SetActive(isWhiteMove);
        whiteBishop.SetActive(isWhiteMove);
        whiteKnight.SetActive(isWhiteMove);
    }

    public void BQSelected()
    {
        Selected("q");
    }

    public void BRSelected()
    {
        Selected("r");
    }

    public void BBSelected()
    {
        Selected("b");
    }

    public void BNSelected()
    {
        Selected("n");
    }

    public void WQSelected()
    {
        Selected("Q");
    }

    public void WRSelected()
    {
        Selected("R");
    }

    public void WBSelected()
    {
        Selected("B");
    }

    public void WNSelected()
    {
        Selected("N");
    }

    private void Selected(string pawnName)
    {
        // A missing callback is skipped, and the popup still hides.
        if (pawnPromotionCallback != null)
        {
            pawnPromotionCallback(pawnName);
        }
        gameObject.SetActive(false);
    }

    public delegate void PawnPromotionDelegate(string moveName);
};
