using UnityEngine;

public class TournamentPairingTypePopup : BasePopup
{
	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
