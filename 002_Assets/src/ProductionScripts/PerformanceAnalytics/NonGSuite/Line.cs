/*
 * Draws one chart segment. The segment image sits at startPos and is stretched and rotated to
 * reach endPos. The dot, the graph mark and the value label (25 units higher) sit at endPos, and
 * the image and dot take one colour parsed from an "r:g:b" string.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Line : MonoBehaviour
{
    [SerializeField]
    private Image lineImage;
    [SerializeField]
    private Image lineDot;
    [SerializeField]
    private Transform graphMark;
    [SerializeField]
    private Text lineDataText;

    public void SetData(string lineName, Vector2 startPos, Vector2 endPos, string color)
    {
        gameObject.SetActive(true);
        lineDataText.text = lineName;

        ViewUtils.SetPosition(lineImage.transform, startPos);
        ViewUtils.SetPosition(lineDot.transform, endPos);
        ViewUtils.SetXPos(graphMark, endPos.x);
        ViewUtils.SetPosition(lineDataText.transform, endPos.x, endPos.y + 25);

        // For a start of (0,0) and an end of (30,40), this gives a length of 50 and an angle of
        // about 53.1 degrees. Atan2 keeps the right quadrant when the end lies left of or below
        // the start.
        float distance = Mathf.Sqrt(Mathf.Pow(endPos.x - startPos.x, 2) + Mathf.Pow(endPos.y - startPos.y, 2));
        float rotationZ = Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x) * Mathf.Rad2Deg;

        ViewUtils.SetWidth(lineImage.transform, distance);
        lineImage.transform.localRotation = Quaternion.Euler(0, 0, rotationZ);

        string[] colorArr = color.Split(':');
        Color fullColor = new Color(float.Parse(colorArr[0], CultureInfo.InvariantCulture), float.Parse(colorArr[1], CultureInfo.InvariantCulture), float.Parse(colorArr[2], CultureInfo.InvariantCulture));

        lineImage.color = fullColor;
        lineDot.color = fullColor;

    }
}
