/*
 * Shows one horizontal bar. It writes a "name : value" label into both the inside and outside
 * text, with the value as hours and minutes when isTime is set. It then sizes the bar image to
 * currentValue/maxValue of 600 units and tints it from an "r:g:b" string.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour
{
    [SerializeField]
    private Image barImage;
    [SerializeField]
    private Text barDataTextInside;
    [SerializeField]
    private Text barDataTextOutside;

    private const int BAR_MAX_WIDTH = 600;

    public void SetData(string barName, long currentValue, long maxValue, string color, bool isTextWhite, bool isTime)
    {
        gameObject.SetActive(true);
        barDataTextInside.text = barName + " : " + (isTime ? Utilities.GetTimeDisplayInHoursAndMins(currentValue) : "" + currentValue);
        barDataTextOutside.text = barDataTextInside.text;
        barDataTextInside.color = isTextWhite ? Color.white : Color.black;

        // A maxValue of zero gives an empty bar instead of dividing by zero; for example, 30 of
        // 120 gives 0.25 and a width of 150.
        float barWidthPercentage = maxValue == 0 ? 0f : currentValue * 1f / maxValue;
        ViewUtils.SetWidth(barImage.transform, barWidthPercentage * BAR_MAX_WIDTH);
        ViewUtils.SetXPos(barDataTextInside.transform, 10);
        ViewUtils.SetXPos(barDataTextOutside.transform, 10);
        // The colour parts are parsed with the invariant culture, so a dot is the decimal
        // separator whatever the device locale.
        string[] colorArr = color.Split(':');
        barImage.color = new Color(float.Parse(colorArr[0], CultureInfo.InvariantCulture), float.Parse(colorArr[1], CultureInfo.InvariantCulture), float.Parse(colorArr[2], CultureInfo.InvariantCulture));
    }
}
