// Stand-in for the WebRTC Video Chat asset's example component CallApp (a video call scene's script): the project
// only names it (PrefabHandler's prefab list), so the stand-in holds no member.
using UnityEngine;

public class CallApp : MonoBehaviour
{
}
