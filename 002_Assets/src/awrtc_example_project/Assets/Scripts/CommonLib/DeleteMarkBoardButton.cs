/*
 * One entry in the marked-square deletion list. It shows a square name and a mark colour converted
 * from a string by Utilities.GetColorFromString.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteMarkBoardButton : MonoBehaviour
{
    [SerializeField]
    private Text squareNameText;

    [SerializeField]
    private Image markColor;

    public void SetData(string squareName, string markColor)
    {
        gameObject.SetActive(true);
        squareNameText.text = squareName;
        this.markColor.color = Utilities.GetColorFromString(markColor);
    }

    public void OnClick()
    {
        AudioObject.Instance.PlayButtonClick();
    }
}
