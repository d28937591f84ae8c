using UnityEngine;

/// <summary>
/// Thought panel of the Lobby: challenges a war.
/// </summary>
public class ThoughtPannel : MonoBehaviour
{
    public void OnThoughtPannelClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowCreateWarPopup(gameObject);
    }
}
