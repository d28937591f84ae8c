using CommonLib;
using DG.Tweening;
using Messages;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View helpers used all over the scripts: setters of a RectTransform's or Graphic's values (also as extension
/// methods), the sliding of panels, the small board views and the sorting of players.
/// </summary>
public static class ViewUtils
{
    private const float SLIDE_TIME = 0.2f;

    /// <summary>
    /// Set by Scene0Controller while the application is paused.
    /// </summary>
    public static bool ApplicationInPause { get; set; }

    #region Position and size

    public static void SetXPos(this Transform transform, float xPos)
    {
        Vector3 position = transform.localPosition;
        transform.localPosition = new Vector3(xPos, position.y, position.z);
    }

    public static void SetYPos(this Transform transform, float yPos)
    {
        Vector3 position = transform.localPosition;
        transform.localPosition = new Vector3(position.x, yPos, position.z);
    }

    public static void SetPosition(this Transform transform, float xPos, float yPos = 0)
    {
        transform.localPosition = new Vector3(xPos, yPos, transform.localPosition.z);
    }

    public static void SetPosition(this Transform transform, Vector2 position)
    {
        SetPosition(transform, position.x, position.y);
    }

    public static void SetWidth(this Transform transform, float width)
    {
        RectTransform rectTransform = (RectTransform)transform;
        rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
    }

    public static void SetHeight(this Transform transform, float height)
    {
        RectTransform rectTransform = (RectTransform)transform;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }

    public static void SetSize(this Transform transform, float width, float height)
    {
        ((RectTransform)transform).sizeDelta = new Vector2(width, height);
    }

    public static void SetSize(this Transform transform, Vector2 size)
    {
        ((RectTransform)transform).sizeDelta = size;
    }

    /// <summary>
    /// The image at the native size of its sprite, shrunk (keeping its aspect) to fit in maxWidth x maxHeight.
    /// </summary>
    public static void SetNativeSize(this Image image, float maxWidth, float maxHeight)
    {
        image.SetNativeSize();
        Vector2 size = image.rectTransform.sizeDelta;
        if (size.x <= 0 || size.y <= 0)
        {
            return;
        }
        float scale = Mathf.Min(1f, Mathf.Min(maxWidth / size.x, maxHeight / size.y));
        image.rectTransform.sizeDelta = new Vector2(size.x * scale, size.y * scale);
    }

    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    #endregion

    #region Sliding panels

    /// <summary>
    /// Shows panelToShow in the middle of its parent and moves the other panels of the list out of view, those
    /// before it to the left and those after it to the right, then hides them.
    /// </summary>
    public static void SlidePanels(List<Transform> panelList, Transform panelToShow, bool animate = true)
    {
        slidePanels(panelList, panelToShow, animate, false);
    }

    /// <summary>
    /// As SlidePanels, the panels before panelToShow going up and those after it going down.
    /// </summary>
    public static void SlidePanelsVertically(List<Transform> panelList, Transform panelToShow, bool animate = true)
    {
        slidePanels(panelList, panelToShow, animate, true);
    }

    private static void slidePanels(List<Transform> panelList, Transform panelToShow, bool animate, bool vertically)
    {
        int showIndex = panelList.IndexOf(panelToShow);
        for (int i = 0, count = panelList.Count; i < count; i++)
        {
            Transform panel = panelList[i];
            float distance = getSlideDistance(panel, vertically);
            float position = i == showIndex ? 0 : (i < showIndex ? -distance : distance);
            if (vertically)
            {
                position = -position;
            }

            panel.DOKill();
            if (i == showIndex)
            {
                panel.gameObject.SetActive(true);
            }
            if (animate && panel.gameObject.activeSelf)
            {
                Tweener tween = vertically ? panel.DOLocalMoveY(position, SLIDE_TIME) : panel.DOLocalMoveX(position, SLIDE_TIME);
                if (i != showIndex)
                {
                    tween.OnComplete(() => panel.gameObject.SetActive(false));
                }
            }
            else
            {
                if (vertically)
                {
                    SetYPos(panel, position);
                }
                else
                {
                    SetXPos(panel, position);
                }
                panel.gameObject.SetActive(i == showIndex);
            }
        }
    }

    private static float getSlideDistance(Transform panel, bool vertically)
    {
        RectTransform parent = panel.parent as RectTransform;
        float distance = parent == null ? 0 : (vertically ? parent.rect.height : parent.rect.width);
        if (distance <= 0)
        {
            distance = vertically ? GameConstants.TOTAL_SCREEN_HEIGHT : GameConstants.TOTAL_SCREEN_WIDTH;
        }
        return distance;
    }

    #endregion

    #region Moves and boards

    /// <summary>
    /// Writes the moves, white's from move 1 on, in two columns ("1. e4" and "e5", one move a line).
    /// </summary>
    public static void SetWhiteAndBlackMoves(List<string> moveNotations, Text whiteMoves, Text blackMoves)
    {
        SetWhiteAndBlackMoves(moveNotations, true, 0, whiteMoves, blackMoves, false);
    }

    /// <summary>
    /// Writes the moves in two columns, one move a line, as the board does when it plays a move list: the first
    /// move is of the side to play (isWhiteMove), after startingMoveNumber full moves; black's first move has
    /// "N.   ..." on white's side. With moveSingleSide only that side moves, each of its moves a new move number.
    /// </summary>
    public static void SetWhiteAndBlackMoves(List<string> moveNotations, bool isWhiteMove, int startingMoveNumber,
        Text whiteMoves, Text blackMoves, bool moveSingleSide)
    {
        StringBuilder whiteText = new StringBuilder();
        StringBuilder blackText = new StringBuilder();
        int moveNumber = startingMoveNumber + (isWhiteMove ? 1 : 0);
        bool whiteToPlay = isWhiteMove;
        bool firstMove = true;

        foreach (string notation in moveNotations)
        {
            if (string.IsNullOrEmpty(notation))
            {
                continue;
            }
            if (moveSingleSide)
            {
                if (isWhiteMove)
                {
                    whiteText.Append(moveNumber).Append(". ").Append(notation).Append('\n');
                    blackText.Append('\n');
                }
                else
                {
                    whiteText.Append(moveNumber).Append(".   ...\n");
                    blackText.Append(notation).Append('\n');
                }
                moveNumber++;
            }
            else if (whiteToPlay)
            {
                whiteText.Append(moveNumber).Append(". ").Append(notation).Append('\n');
                whiteToPlay = false;
            }
            else
            {
                if (firstMove)
                {
                    whiteText.Append(moveNumber).Append(".   ...\n");
                }
                blackText.Append(notation).Append('\n');
                whiteToPlay = true;
                moveNumber++;
            }
            firstMove = false;
        }

        whiteMoves.text = whiteText.ToString();
        blackMoves.text = blackText.ToString();
    }

    /// <summary>
    /// Sets up a small board view from a FEN: a piece image for each piece (pawnList[0] is the template, more are
    /// made as needed, the unused ones hidden), a mark for each selected square (markSquareList[0] the template) and
    /// the file and rank letters (notationList: the 8 files, then the 8 ranks).
    /// </summary>
    public static void PrepareBoard(List<Image> pawnList, string fen, List<Image> markSquareList = null,
        BaseSelectedSquares selectedSquares = null, bool whiteAtBottom = true, List<Text> notationList = null)
    {
        int used = 0;
        if (!string.IsNullOrEmpty(fen) && pawnList.Count > 0)
        {
            float squareSize = getSquareSize(pawnList[0]);
            string[,] boardMatrix = Utilities.GetBoardMatrix(fen);
            for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
            {
                for (int column = 0; column < GameConstants.TOTAL_COLUMNS; column++)
                {
                    string piece = boardMatrix[row, column];
                    if (string.IsNullOrEmpty(piece))
                    {
                        continue;
                    }
                    Image pawn = getBoardImage(pawnList, used++);
                    pawn.sprite = PawnSprites.Instance != null ? PawnSprites.Instance.getPawnSprite(piece) : null;
                    placeOnSquare(pawn, row, column, squareSize, whiteAtBottom);
                }
            }
        }
        hideFrom(pawnList, used);

        if (markSquareList != null)
        {
            used = 0;
            if (selectedSquares != null && selectedSquares.squareNameList != null && markSquareList.Count > 0)
            {
                float squareSize = getSquareSize(markSquareList[0]);
                List<string> colorList = selectedSquares.markColorList;
                for (int i = 0, count = selectedSquares.squareNameList.Count; i < count; i++)
                {
                    string squareName = selectedSquares.squareNameList[i];
                    int column = Array.IndexOf(GameConstants.COLUMN_NAMES, squareName.Substring(0, 1));
                    int row = Array.IndexOf(GameConstants.ROW_NAMES, squareName.Substring(1));
                    if (column < 0 || row < 0)
                    {
                        continue;
                    }
                    Image mark = getBoardImage(markSquareList, used++);
                    Color color = Utilities.GetColorFromString(colorList != null && i < colorList.Count ? colorList[i] : "Green");
                    mark.color = new Color(color.r, color.g, color.b, mark.color.a);
                    placeOnSquare(mark, row, column, squareSize, whiteAtBottom);
                }
            }
            hideFrom(markSquareList, used);
        }

        if (notationList != null)
        {
            int files = GameConstants.TOTAL_COLUMNS;
            for (int i = 0, count = notationList.Count; i < count; i++)
            {
                string[] names = i < files ? GameConstants.COLUMN_NAMES : GameConstants.ROW_NAMES;
                int index = i < files ? i : i - files;
                if (index < names.Length)
                {
                    notationList[i].text = names[whiteAtBottom ? index : names.Length - 1 - index];
                }
            }
        }
    }

    /// <summary>
    /// Shows the white and the black piece of the chessmen asked about ("N": the knights).
    /// </summary>
    public static void SetIdentifyChessmenView(string chessmen, Image whitePiece, Image blackPiece)
    {
        string piece = string.IsNullOrEmpty(chessmen) ? "" : chessmen.Substring(0, 1);
        whitePiece.sprite = PawnSprites.Instance != null ? PawnSprites.Instance.getPawnSprite(piece.ToUpper()) : null;
        blackPiece.sprite = PawnSprites.Instance != null ? PawnSprites.Instance.getPawnSprite(piece.ToLower()) : null;
    }

    private static float getSquareSize(Image template)
    {
        RectTransform boardLayer = template.transform.parent as RectTransform;
        return boardLayer == null ? template.rectTransform.sizeDelta.x : boardLayer.rect.width / GameConstants.TOTAL_COLUMNS;
    }

    private static Image getBoardImage(List<Image> imageList, int index)
    {
        if (index >= imageList.Count)
        {
            Image template = imageList[0];
            Image image = UnityEngine.Object.Instantiate(template);
            image.transform.SetParent(template.transform.parent, false);
            imageList.Add(image);
        }
        Image boardImage = imageList[index];
        boardImage.gameObject.SetActive(true);
        return boardImage;
    }

    private static void placeOnSquare(Image image, int row, int column, float squareSize, bool whiteAtBottom)
    {
        float center = (GameConstants.TOTAL_COLUMNS - 1) * 0.5f;
        float x = (column - center) * squareSize;
        float y = (row - center) * squareSize;
        if (squareSize > 0)
        {
            image.rectTransform.sizeDelta = new Vector2(squareSize, squareSize);
        }
        SetPosition(image.transform, whiteAtBottom ? x : -x, whiteAtBottom ? y : -y);
    }

    private static void hideFrom(List<Image> imageList, int index)
    {
        for (int i = index, count = imageList.Count; i < count; i++)
        {
            imageList[i].gameObject.SetActive(false);
        }
    }

    #endregion

    #region Sorting

    /// <summary>
    /// Those who submitted first, then the higher score, then the faster (a time not known last).
    /// </summary>
    public static int SortSolvePlayer(BaseSolvePlayer player1, BaseSolvePlayer player2)
    {
        if (player1.status != player2.status)
        {
            return player2.status.CompareTo(player1.status);
        }
        if (player1.myScore != player2.myScore)
        {
            return player2.myScore.CompareTo(player1.myScore);
        }
        long time1 = player1.timeTaken > 0 ? player1.timeTaken : long.MaxValue;
        long time2 = player2.timeTaken > 0 ? player2.timeTaken : long.MaxValue;
        return time1.CompareTo(time2);
    }

    /// <summary>
    /// By name, not minding the case.
    /// </summary>
    public static int SortUsers(BasePlayer player1, BasePlayer player2)
    {
        return string.Compare(player1.name, player2.name, StringComparison.OrdinalIgnoreCase);
    }

    #endregion

    #region Devices

    /// <summary>
    /// Asks for the microphone (and, unless audioOnly, the camera) and calls onGranted once they are given.
    /// </summary>
    public static void CheckVideoPermissions(bool audioOnly, CommonUtils.GenericCallback onGranted)
    {
        UserAuthorization mode = audioOnly ? UserAuthorization.Microphone : UserAuthorization.WebCam | UserAuthorization.Microphone;
        if (Application.HasUserAuthorization(mode))
        {
            onGranted?.Invoke();
            return;
        }
        Application.RequestUserAuthorization(mode).completed += delegate (AsyncOperation operation)
        {
            if (Application.HasUserAuthorization(mode))
            {
                onGranted?.Invoke();
            }
            else
            {
                Debug.LogWarning("ViewUtils: no permission for the " + (audioOnly ? "microphone" : "camera and microphone"));
            }
        };
    }

    #endregion
}
