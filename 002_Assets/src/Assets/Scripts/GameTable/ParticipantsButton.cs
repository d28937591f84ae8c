/*
 * Places the button at the top edge when it wakes: in landscape just left of the bottom background
 * panel, otherwise against the right edge. Clicking it plays a click sound and opens the
 * participants popup through the table controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net.Sockets;

public class ParticipantsButton : MonoBehaviour {

	private Vector2 buttonSize;

	void Awake () {
		buttonSize = ((RectTransform)transform).sizeDelta;

		Vector2 pos = new Vector2 ();
		pos.y = GameConstants.TOP_END-buttonSize.y*0.5f;
		if (GlobalData.Instance.IsLandscape) {
			pos.x = GameTableController.Instance.BottomBG.localPosition.x - GameTableController.Instance.BottomBG.sizeDelta.x*0.5f - buttonSize.x*0.5f;
		} else {
			pos.x = GameConstants.RIGHT_END-buttonSize.x*0.5f;
		}

		ViewUtils.SetPosition (transform, pos);
	}

	public void SetButtonAtTopRight () {
		// Relies on the size cached in Awake. Compared with Awake's half-size offset, this moves
		// the button a further quarter of its size in from both edges.
		ViewUtils.SetPosition (transform, GameConstants.RIGHT_END-buttonSize.x*0.75f, GameConstants.TOP_END-buttonSize.y*0.75f);
	}

	public void OnClick () {
		AudioObject.Instance.PlayButtonClick ();
		GameTableController.Instance.ShowPuzzleParticipantsPopup ();
	}
}
