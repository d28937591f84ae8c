/*
 * Lets the user draw colored arrows between board squares with the mouse, using a pool of
 * BoardArrow objects in which an inactive arrow counts as free. MouseDown starts an arrow on the
 * square under the pointer, Update stretches it while the mouse moves, and MouseUp either fixes
 * its end square or cancels it. When the local user is the controlling coach, finished and deleted
 * arrows are sent out as messages. Incoming messages are applied through OnDrawArrow, DrawArrows
 * and OnDeleteArrow. One color flag at a time is shown and sets the color of new arrows, and
 * LeftAlt shortcuts open the panel, pick a color or start deletion.
 */
using CommonLib;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArrowDrawPanel : MonoBehaviour
{
    /// <summary>
    /// The horizontal scale of this transform also stores the panel state: 1 when closed and -1
    /// when open. OnButtonClick reads it back to toggle.
    /// </summary>
    [SerializeField]
    private Transform arrowUp;
    [SerializeField]
    private Transform arrowDown;
    [SerializeField]
    private GameObject closedPanel;
    [SerializeField]
    private GameObject openedPanel;
    [SerializeField]
    private RectTransform watermark;
    [SerializeField]
    private GameObject greenSelected;
    [SerializeField]
    private GameObject blueSelected;
    [SerializeField]
    private GameObject yellowSelected;
    [SerializeField]
    private GameObject redSelected;
    [SerializeField]
    private GameObject whiteSelected;
    /// <summary>
    /// Pool of arrows, where an active GameObject means the arrow is drawn. Entry 0 is the template
    /// for cloning, so the list needs at least one element before a clone is made.
    /// </summary>
    [SerializeField]
    private List<BoardArrow> arrowList;
    /// <summary>
    /// The arrow being dragged. It is non-null from MouseDown until a MouseUp completes or cancels
    /// the drag, and Update only moves the arrow while it is set.
    /// </summary>
    private BoardArrow currentArrow;
    private Color arrowColor = Color.white;
    /// <summary>
    /// Becomes true once the dragged arrow grows wider than half the start square. Only after that
    /// does releasing over the start square delete the arrow.
    /// </summary>
    private bool draggedOutside;

    void Start()
    {
        // The panel starts closed with green selected. unselectAllArrows runs first so that
        // OnGreenClick's activeSelf guard passes even if the green flag was active in the scene.
        ShowDrawArrowPanel = false;
        unselectAllArrows();
        OnGreenClick(false);
    }

    public void AddShortcuts()
    {
        // Each shortcut opens the panel before picking a color, so the chosen flag is visible. The
        // color is picked silently because false is passed for the sound.
        List<ShortcutsLayer.ShortcutCallback> shortcutCallbacks = new List<ShortcutsLayer.ShortcutCallback>()
        {
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => {
                        ShowDrawArrowPanel = true;
                        OnGreenClick(false);
                        },
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.G },
                description = "Draw Green Arrow",
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => {
                        ShowDrawArrowPanel = true;
                        OnBlueClick(false);
                        },
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.B },
                description = "Draw Blue Arrow",
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => {
                        ShowDrawArrowPanel = true;
                        OnYellowClick(false);
                        },
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.Y },
                description = "Draw Yellow Arrow",
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => {
                        ShowDrawArrowPanel = true;
                        OnRedClick(false);
                        },
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.R },
                description = "Draw Red Arrow",
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => {
                        ShowDrawArrowPanel = true;
                        OnWhiteClick(false);
                        },
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.W },
                description = "Draw White Arrow",
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => {
                        // The delete shortcut does not open the panel. DeleteArrowsClick plays its
                        // own click and shows either a popup or a toast.
                        DeleteArrowsClick();
                        },
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.D},
                description = "Delete Arrows",
            },
        };

        ShortcutsLayer.Instance.AddShortcutCallback(shortcutCallbacks);
    }

    public void RemoveShortcuts()
    {
        // These key lists must match the combinations registered in AddShortcuts, because removal
        // goes by key combination rather than by callback.
        List<List<KeyCode>> keyCodes = new List<List<KeyCode>>() {
            new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.G },
            new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.B },
            new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.Y },
            new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.R },
            new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.W },
            new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.D }
        };
        ShortcutsLayer.Instance.RemoveShortcutCallback(keyCodes);
    }

    public void OnGreenClick(bool playSound)
    {
        // Re-selecting the color that is already active does nothing, including playing no sound.
        // The same guard appears in every color handler.
        if (!greenSelected.activeSelf)
        {
            if(playSound == true)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            unselectAllArrows();
            greenSelected.SetActive(true);
            arrowColor = ValueConstants.COLOR_GREEN;
        }
    }

    public void OnBlueClick(bool playSound)
    {
        if (!blueSelected.activeSelf)
        {
            if (playSound == true)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            unselectAllArrows();
            blueSelected.SetActive(true);
            arrowColor = ValueConstants.COLOR_BLUE;
        }
    }

    public void OnYellowClick(bool playSound)
    {
        if (!yellowSelected.activeSelf)
        {
            if (playSound == true)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            unselectAllArrows();
            yellowSelected.SetActive(true);
            arrowColor = ValueConstants.COLOR_YELLOW;
        }
    }

    public void OnRedClick(bool playSound)
    {
        if (!redSelected.activeSelf)
        {
            if (playSound == true)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            unselectAllArrows();
            redSelected.SetActive(true);
            arrowColor = ValueConstants.COLOR_RED;
        }
    }

    public void OnWhiteClick(bool playSound)
    {
        if (!whiteSelected.activeSelf)
        {
            if (playSound == true)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            unselectAllArrows();
            whiteSelected.SetActive(true);
            arrowColor = ValueConstants.COLOR_WHITE;
        }
    }

    /// <summary>
    /// Makes the pool match the given list, reusing slots in order. For example, with 5 pooled
    /// arrows and 3 incoming, slots 0 to 2 are set and slots 3 and 4 are cleared. With 2 pooled and
    /// 4 incoming, both slots are reused and 2 clones are appended.
    /// </summary>
    public void DrawArrows<T>(List<T> arrows) where T : Messages.BaseArrow
    {
        int arrowCount = arrows.Count;
        int arrowListCount = arrowList.Count;

        int count = arrowCount < arrowListCount ? arrowCount : arrowListCount;
        for (int i = 0; i < count; i++)
        {
            arrowList[i].gameObject.SetActive(true);
            arrowList[i].ArrowColor = arrows[i].arrowColor;
            arrowList[i].SquareNames = arrows[i].squareNames;
        }

        // more arrows
        for (int i = arrowListCount; i < arrowCount; i++)
        {
            // The clone gets the template's parent and keeps its local layout because false is
            // passed, so it renders alongside the existing arrows.
            BoardArrow boardArrow = UnityEngine.Object.Instantiate(arrowList[0], arrowList[0].transform.parent, false);
            boardArrow.gameObject.SetActive(true);
            boardArrow.ArrowColor = arrows[i].arrowColor;
            boardArrow.SquareNames = arrows[i].squareNames;
            arrowList.Add(boardArrow);
        }

        // delete remaining arrows
        for (int i = arrowCount; i < arrowListCount; i++)
        {
            arrowList[i].ClearArrow();
        }
    }

    public void RedrawArrows()
    {
        foreach (BoardArrow arrow in arrowList)
        {
            arrow.RedrawArrow();
        }
    }

    /// <summary>
    /// Builds message objects only from drawn (active) arrows, copying each arrow's color and
    /// square names.
    /// </summary>
    public List<T> GetAllArrows<T>() where T : Messages.BaseArrow, new()
    {
        List<T> arrows = new List<T>();
        foreach (BoardArrow boardArrow in arrowList)
        {
            if (boardArrow.gameObject.activeSelf)
            {
                arrows.Add(new T() { arrowColor = boardArrow.ArrowColor, squareNames = boardArrow.SquareNames });
            }
        }
        return arrows;
    }

    public void DeleteArrowsClick()
    {
        AudioObject.Instance.PlayButtonClick();

        List<BoardArrow> arrows = getActiveArrows();

        // The popup is shown only when something is drawn. Otherwise a 2-second toast appears in
        // the middle of the screen.
        if (arrows.Count > 0)
        {
            DeleteArrowPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<DeleteArrowPopup>(PopupLayer.Instance.Layer2);
            popup.SetData(arrows);
            popup.SlidePopup(BasePopup.SLIDE_FROM_BOTTOM);
            popup.showPopup();
        }
        else
        {
            Toast.Instance.ShowToast("There are no Arrows to Delete", 2f, Toast.DisplayPosition.Middle);
        }
    }

    private List<BoardArrow> getActiveArrows()
    {
        List<BoardArrow> arrows = new List<BoardArrow>();

        foreach (BoardArrow boardArrow in arrowList)
        {
            if (boardArrow.gameObject.activeSelf)
            {
                arrows.Add(boardArrow);
            }
        }

        return arrows;
    }

    private void unselectAllArrows()
    {
        greenSelected.SetActive(false);
        blueSelected.SetActive(false);
        yellowSelected.SetActive(false);
        redSelected.SetActive(false);
        whiteSelected.SetActive(false);
    }

    /// <summary>
    /// Places an incoming arrow into a free pool slot, or a new clone, by assigning square names
    /// and color directly. currentArrow is borrowed for this and reset to null afterwards.
    /// </summary>
    public void OnDrawArrow(Messages.BaseArrow arrow)
    {
        setArrowToDraw();
        currentArrow.SquareNames = arrow.squareNames;
        currentArrow.ArrowColor = arrow.arrowColor;
        currentArrow = null;
    }

    public void MouseDown()
    {
        AudioObject.Instance.PlayButtonClick();

        // Converts the screen-space mouse position into the parent's local space for the board
        // lookup. A null result means the press was not over a square.
        Square square = Board.Instance.GetSquareByPosition(transform.parent.InverseTransformPoint(Input.mousePosition));
        if (square != null)
        {
            // A second press while an arrow is in progress cancels it only if the press is on the
            // start square. Presses on other squares are ignored.
            if (currentArrow == null)
            {
                draggedOutside = false;
                setArrowToDraw();
                currentArrow.SetColor(arrowColor);
                currentArrow.StartSquare = square;
            }
            else
            {
                // drag cancel
                if (square.Equals(currentArrow.StartSquare))
                {
                    currentArrow.ClearArrow();
                    currentArrow = null;
                }
            }
        }
    }

    /// <summary>
    /// Takes the first inactive arrow. If every arrow is drawn, it clones entry 0 and adds the
    /// clone to the pool. The fallback depends on currentArrow being null on entry, which both
    /// callers expect.
    /// </summary>
    private void setArrowToDraw()
    {
        foreach (BoardArrow arrow in arrowList)
        {
            if (!arrow.gameObject.activeSelf)
            {
                currentArrow = arrow;
                break;
            }
        }

        // all arrow are currently drawn
        if(currentArrow == null)
        {
            currentArrow = Instantiate(arrowList[0], arrowList[0].transform.parent, false);
            arrowList.Add(currentArrow);
        }
    }

    public void MouseUp()
    {
        if (currentArrow != null)
        {
            // Releasing outside the board leaves currentArrow set, so the arrow keeps following
            // the mouse until a later press or release settles it.
            Square square = Board.Instance.GetSquareByPosition(transform.parent.InverseTransformPoint(Input.mousePosition));
            if (square != null)
            {
                // second square should be different than first square
                if (!currentArrow.StartSquare.Equals(square))
                {
                    currentArrow.EndSquare = square;
                    // Only the controlling coach broadcasts the arrow. The message carries the
                    // arrow's color, its square names and the coaching ID.
                    if (GameTableController.Instance.AmIControllingCoach)
                    {
                        Messages.DrawArrow message = new Messages.DrawArrow();
                        message.arrow = new Messages.CoachingArrow();
                        message.arrow.arrowColor = currentArrow.ArrowColor;
                        message.arrow.squareNames = currentArrow.SquareNames;
                        message.coachingID = GameTableController.Instance.CoachingID;
                        Messages.MessageHandler.Instance.SendMessage(message);
                    }
                    // Clearing the reference ends the drag, so Update stops moving this arrow and
                    // it stays drawn.
                    currentArrow = null;
                }
                else
                {
                    // Drag ended to same square
                    // delete command is executed only when the drill is dragged outside the square once
                    // Sudden deletion of drill feels weird
                    if (draggedOutside)
                    {
                        currentArrow.ClearArrow();
                        currentArrow = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// An empty or null list means "delete everything", which matches the empty list that
    /// ClearAllArrows() sends.
    /// </summary>
    public void OnDeleteArrow(Messages.DeleteArrow deleteArrow)
    {
        // empty
        if (deleteArrow.squareNameList == null || deleteArrow.squareNameList.Count == 0)
        {
            foreach (BoardArrow arrow in arrowList)
            {
                arrow.ClearArrow();
            }
        }
        else
        {
            // Each name clears at most one active arrow, compared without regard to case, because
            // of the break. Duplicate names in the list therefore remove duplicate arrows one by
            // one.
            foreach (string squareName in deleteArrow.squareNameList)
            {
                foreach (BoardArrow boardArrow in arrowList)
                {
                    if (boardArrow.gameObject.activeSelf && boardArrow.SquareNames.Equals(squareName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        boardArrow.ClearArrow();
                        break;
                    }
                }
            }
        }
    }

    public void ClearAllArrows()
    {
        foreach (BoardArrow boardArrow in arrowList)
        {
            boardArrow.ClearArrow();
        }
        // Sends an empty list, which receivers handle in OnDeleteArrow as a request to clear every
        // arrow.
        sendArrowDeleteMessage(new List<string>());
        deletePostProcess();
    }

    /// <summary>
    /// Only arrows for which ClearArrow(color) returns a non-empty square name are reported as
    /// deleted, so the message lists exactly the arrows this call removed.
    /// </summary>
    public void ClearAllArrows(Color color)
    {
        List<string> deletedSquareNameList = new List<string>();
        foreach (BoardArrow boardArrow in arrowList)
        {
            string squareName = boardArrow.ClearArrow(color);
            if(squareName!= null && squareName.Length > 0)
            {
                deletedSquareNameList.Add(squareName);
            }
        }
        sendArrowDeleteMessage(deletedSquareNameList);
        deletePostProcess();
    }

    public void ClearArrow(BoardArrow arrow)
    {
        List<string> deletedSquareNameList = new List<string>();
        // The square names are captured before ClearArrow runs, so the message carries the arrow's
        // names from before it was cleared.
        deletedSquareNameList.Add(arrow.SquareNames);
        sendArrowDeleteMessage(deletedSquareNameList);
        arrow.ClearArrow();
        deletePostProcess();
    }

    private void sendArrowDeleteMessage(List<string> arrowSquareNames)
    {
        if (GameTableController.Instance.AmIControllingCoach)
        {
            Messages.DeleteArrow deleteArrow = new Messages.DeleteArrow();
            deleteArrow.coachingID = GameTableController.Instance.CoachingID;
            deleteArrow.squareNameList = arrowSquareNames;
            Messages.MessageHandler.Instance.SendMessage(deleteArrow);
        }
    }

    /// <summary>
    /// Keeps an open delete popup in sync after any local deletion. It refreshes the popup's list,
    /// or hides the popup once no drawn arrows remain.
    /// </summary>
    private void deletePostProcess()
    {
        if (PrefabHandler.Instance.IsOpen<DeleteArrowPopup>())
        {
            List<BoardArrow> arrows = getActiveArrows();
            if (arrows.Count > 0)
            {
                PrefabHandler.Instance.getSingleTonPrefabs<DeleteArrowPopup>().SetData(arrows);
            }
            else
            {
                PrefabHandler.Instance.getSingleTonPrefabs<DeleteArrowPopup>().hidePopup();
            }
        }
    }

    private void Update()
    {
        if(currentArrow != null)
        {
            // The end point moves only on frames where the mouse moved. For example, with an
            // 80-unit-wide start square, draggedOutside turns true once the arrow is wider than 40
            // units, and it stays true for the rest of the drag.
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                currentArrow.SetEndPoint(transform.parent.InverseTransformPoint(Input.mousePosition));
                if (!draggedOutside && currentArrow.transform.GetComponent<RectTransform>().sizeDelta.x > currentArrow.StartSquare.transform.GetComponent<RectTransform>().sizeDelta.x * 0.5f)
                {
                    draggedOutside = true;
                }
            }
        }
    }

    public void OnButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // A positive scale means the panel is closed, so a click opens it, and a negative scale
        // closes it.
        ShowDrawArrowPanel = arrowUp.localScale.x > 0;
    }

    /// <summary>
    /// The property has only a setter. The open state is read from arrowUp's scale instead.
    /// </summary>
    public bool ShowDrawArrowPanel
    {
        set
        {
            float watermarkOffset = 0;

            if (value)
            {
                arrowUp.localScale = new Vector3(-1, 1, 1);
                arrowDown.localScale = new Vector3(-1, 1, 1);
                closedPanel.SetActive(false);
                openedPanel.SetActive(true);
            }
            else
            {
                arrowUp.localScale = new Vector3(1, 1, 1);
                arrowDown.localScale = new Vector3(1, 1, 1);
                closedPanel.SetActive(true);
                openedPanel.SetActive(false);
                // When the panel closes, the watermark slides left by its own width. When it
                // opens, it returns to x = 0. Both moves are tweened over 0.2 seconds.
                watermarkOffset = -watermark.sizeDelta.x;
            }

            // Tells the board whether arrow drawing is enabled, so its input mode follows the
            // panel state.
            Board.Instance.ArrowDrawToggle(value);
            watermark.DOLocalMoveX(watermarkOffset, 0.2f);
        }
    }
}
