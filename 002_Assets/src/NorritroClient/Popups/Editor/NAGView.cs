/*
 * Shows one annotation as a selectable row. SetData fills the row and clears its selection. A
 * click passes the view itself to the select callback, which can read Symbol and set Selected.
 */
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

/// <summary>
/// One annotation (NAG) of the AnnotationPopup: its symbol and description, "$1:!:Good Move" (NameConstants.NAG).
/// </summary>
public class NAGView : MonoBehaviour {
	[SerializeField] private Text symbolText;
	[SerializeField] private Text descriptionText;
	[SerializeField] private GameObject selectedImage;

	private string symbol = "";
	private GenericCallbackWithData selectCallback;

	public string Symbol { get { return symbol; } }

	public bool Selected {
		get { return selectedImage.activeSelf; }
		set { selectedImage.SetActive (value); }
	}

	public void SetData (string nag, GenericCallbackWithData selectCallback) {
		// Index 1 is the symbol and index 2 the description, so "$1:!:Good Move" gives "!" and
		// "Good Move"; an entry with fewer than three parts throws.
		string[] nagParts = nag.Split (':');
		symbol = nagParts[1];
		symbolText.text = symbol;
		descriptionText.text = nagParts[2];
		this.selectCallback = selectCallback;
		Selected = false;
	}

	public void OnClick () {
		AudioObject.Instance.PlayButtonClick ();
		if (selectCallback != null) {
			selectCallback (this);
		}
	}
}
