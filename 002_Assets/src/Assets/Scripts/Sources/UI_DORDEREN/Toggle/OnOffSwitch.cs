/*
 * Shows an on/off state only through the sign of a hider object's local x position, where positive
 * means on, and reports changes through an optional callback.
 */
using UnityEngine;

public class OnOffSwitch : MonoBehaviour
{
    [SerializeField]
    private GameObject onoffhider;
    private OnOffChangeCallback changeCallback;
    

    public void OnSelectSwitch() {
        float turnValue = -1;
        Vector3 position = onoffhider.transform.localPosition;
        // Mirroring x flips the state and resets y and z to zero; an x of exactly zero stays zero
        // and is reported as off.
        position.x = position.x * turnValue;
        onoffhider.transform.localPosition = new Vector3(position.x,0,0);
        if(changeCallback != null) {
            changeCallback(position.x > 0 ? true : false);
        }
    }

    public  void SetState(bool isOn, bool callback = false) {
        float turnValue = -1;
        Vector3 position = onoffhider.transform.localPosition;
        // The hider moves only when its sign disagrees with isOn, but the callback fires whenever
        // it is requested, even if nothing moved.
        if ((position.x > 0 && !isOn) || (position.x < 0 && isOn)) {
            position.x = position.x * turnValue;
            onoffhider.transform.localPosition = new Vector3(position.x, 0, 0);
        }
        if (callback && changeCallback != null)
        {
            changeCallback(isOn);
        }
    }

    public void SetChangeCallback(OnOffChangeCallback changeCallback) {
        this.changeCallback = changeCallback;
    }

    public delegate void OnOffChangeCallback(bool isOn);
}
