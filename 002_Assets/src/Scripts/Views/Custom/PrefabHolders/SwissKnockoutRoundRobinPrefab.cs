/*
 * A popup whose save action only closes it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SwissKnockoutRoundRobinPrefab : BasePopup
{

	public void onClickSave()
	{
		hidePopup();
	}
}
