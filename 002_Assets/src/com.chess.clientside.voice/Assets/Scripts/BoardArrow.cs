/*
 * Draws a board arrow as a UI object placed on its start square, stretched toward an end point and
 * rotated to face it. Setting StartSquare places and shows the arrow, so it must come before
 * EndSquare or SetEndPoint, which measure from the arrow's current position. SquareNames reads or
 * writes both squares as one four-character string.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardArrow : MonoBehaviour
{
    [SerializeField] private Image arrowLine;
    [SerializeField] private Image arrowHead;

    private Square startSquare;
    private Square endSquare;

    public Square StartSquare
    {
        get => startSquare;
        set
        {
            startSquare = value;
            transform.localPosition = value.transform.localPosition;
            gameObject.SetActive(true);
            // Until an end is set, the width is half the arrowhead's width.
            ViewUtils.SetWidth(transform, arrowHead.rectTransform.rect.width * .5f);
        }
    }

    public Square EndSquare
    {
        get => endSquare;
        set
        {
            endSquare = value;
            SetEndPoint(value.transform.localPosition);
        }
    }

    public void SetEndPoint(Vector2 endPoint)
    {
        var startPoint = transform.localPosition;
        var distance = Vector2.Distance(startPoint, endPoint);
        // For example, from (0,0) to (0,10) this gives Atan2(10, 0) = 90 degrees, pointing up.
        var angle = Mathf.Atan2(endPoint.y - startPoint.y, endPoint.x - startPoint.x) * 180 / Mathf.PI;
        ViewUtils.SetWidth(transform, distance);
        transform.localRotation = Quaternion.Euler(0, 0, angle);//angle is positive counter-clockwise
    }

    public void SetColor(Color color)
    {
        arrowHead.color = arrowLine.color = color;
    }

    public void ClearArrow()
    {
        startSquare = null;
        endSquare = null;
        gameObject.SetActive(false);
    }

    public string ClearArrow(Color color)
    {
        var path = "";
        // Only an active arrow whose head colour matches is cleared; otherwise an empty string is
        // returned.
        if (color.Equals(arrowHead.color) && gameObject.activeSelf)
        {
            path = SquareNames;
            ClearArrow();
        }
        return path;
    }

    public void RedrawArrow()
    {
        if (gameObject.activeSelf)
        {
            // Reassigning re-runs both setters, recomputing position, width and rotation from the
            // squares' current positions.
            StartSquare = StartSquare;
            EndSquare = EndSquare;
        }
    }

    public string ArrowColor
    {
        get => Utilities.GetColorName(arrowHead.color);
        set => SetColor(Utilities.GetColorFromString(value));
    }

    public string SquareNames
    {
        get => startSquare.SquareName + endSquare.SquareName;
        set
        {
            // The first two characters name the start square and the next two the end square.
            StartSquare = Board.Instance.GetSquareByName(value.Substring(0, 2));
            EndSquare = Board.Instance.GetSquareByName(value.Substring(2, 2));
        }
    }
}
