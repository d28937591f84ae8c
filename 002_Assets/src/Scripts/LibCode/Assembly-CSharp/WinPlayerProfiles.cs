using UnityEngine;

/// <summary>
/// WinPlayerProfiles.cs
/// </summary>
public class WinPlayerProfiles : MonoBehaviour {

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
