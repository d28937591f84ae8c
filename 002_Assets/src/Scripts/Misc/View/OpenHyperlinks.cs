using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// TextMesh Pro text whose &lt;link&gt; tags are clickable: the PGN moves of PGNHolder, the folder path of CourseListPopup.
/// </summary>
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
	public delegate void LinkClickCallback(TMP_LinkInfo linkInfo);

	[SerializeField] private TextMeshProUGUI linkText;

	private LinkClickCallback linkClickCallback;

	/// <summary>
	/// ID of the selected link (a move of the PGN).
	/// </summary>
	public string SelectedLinkID { get; set; } = "";

	/// <summary>
	/// Sets the text; the click callback stays the previous one when none is given.
	/// </summary>
	public void SetData(string text, LinkClickCallback clickCallback = null)
	{
		linkText.text = text;
		if (clickCallback != null)
		{
			linkClickCallback = clickCallback;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// the canvas is a screen space overlay: no camera
		int linkIndex = TMP_TextUtilities.FindIntersectingLink(linkText, eventData.position, null);
		if (linkIndex != -1 && linkClickCallback != null)
		{
			linkClickCallback(linkText.textInfo.linkInfo[linkIndex]);
		}
	}
}
