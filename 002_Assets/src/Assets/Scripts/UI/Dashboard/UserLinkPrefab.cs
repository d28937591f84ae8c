using Messages;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One user of the UsersScrollPanel: name and login id; its click opens the user's profile.
/// </summary>
public class UserLinkPrefab : MonoBehaviour {
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text loginIdText;

	BasicPlayerProfile profile;

	public long PlayerID {
		get { return profile != null ? profile.playerId : 0; }
	}

	public string Name {
		get { return profile != null ? profile.name : ""; }
	}

	public void SetData(BasicPlayerProfile profile) {
		this.profile = profile;
		nameText.text = profile.name;
		loginIdText.text = profile.email != null && profile.email.Length > 0 ? profile.email : profile.mobile1;
	}

	public void OnClick() {
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.SendGetSinglePlayerProfile(profile.playerId);
	}
}
