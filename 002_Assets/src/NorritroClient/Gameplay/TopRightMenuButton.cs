using UnityEngine;

/// <summary>
/// Menu button at the top right of the game table: its click goes to the game mode (GameTableController.OnTopRightMenuClick).
/// </summary>
public class TopRightMenuButton : MonoBehaviour {

	void Awake () {
		Vector2 buttonSize = ((RectTransform)transform).sizeDelta;
		ViewUtils.SetPosition (transform, GameConstants.RIGHT_END-buttonSize.x*0.75f, GameConstants.TOP_END-buttonSize.y*0.75f);
	}

	public void OnClick () {
		AudioObject.Instance.PlayButtonClick ();
		GameTableController.Instance.OnTopRightMenuClick ();
	}
}
