/*
 * Shows or hides one disconnection overlay through static calls and tracks the connection state
 * alongside it: Show marks the connection lost and activates the overlay, and Hide marks it
 * restored and deactivates it.
 */
using UnityEngine;

public class DisconnectionView : MonoBehaviour {
	private static DisconnectionView instance;

	private bool isConnected;

	private DisconnectionView() {
	}

	private void Awake() {
		instance = this;
		// Hiding straight after registering makes the overlay start hidden, with IsConnected true.
		Hide();
	}

	private void OnDestroy() {
		instance = null;
	}

	#region Setters

	//-----------------------------------------------
	// Setters
	//-----------------------------------------------
	public static void Show() {
		instance.isConnected = false;
		instance.gameObject.SetActive(true);
	}

	public static void Hide() {
		// Hide does nothing when no instance is registered.
		if (instance != null) {
			instance.isConnected = true;
			instance.gameObject.SetActive(false);
		}
	}

	#endregion Setters

	#region Getters

	//-----------------------------------------------
	// Getters
	//-----------------------------------------------
	public static bool IsConnected {
		get { return instance.isConnected; }
	}

	#endregion Getters
}
