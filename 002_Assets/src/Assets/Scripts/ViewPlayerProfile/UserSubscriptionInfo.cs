/*
 * Shows a player's subscription tier by keeping one matching badge object active and writing the
 * package period into a text label; setData clears the badges through disableAll before switching
 * one on.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class UserSubscriptionInfo : MonoBehaviour {
	[SerializeField]
	GameObject goldSubscription, silverSubscription, bronzeSubscription, freeSubscription;

	[SerializeField]
	Text SubscriptionDuration;

	/// <summary>
	/// The period text is always updated, but badges change only when the named tier's badge is
	/// inactive; a name other than the four exact, case-sensitive strings leaves the current badge
	/// as it is.
	/// </summary>
	public void setData(MyStorePackage myStorePackage)
	{
		SubscriptionDuration.text = myStorePackage.packagePeriod;

		if (myStorePackage.packageName == "Gold") {
			if (!goldSubscription.activeSelf) {
				disableAll ();
				goldSubscription.SetActive (true);
			}
		} else if(myStorePackage.packageName == "Silver") {
			if (!silverSubscription.activeSelf) {
				disableAll ();
				silverSubscription.SetActive (true);
			}
		} else if(myStorePackage.packageName == "Bronze") {
			if (!bronzeSubscription.activeSelf) {
				disableAll ();
				bronzeSubscription.SetActive (true);
			}
		} else if (myStorePackage.packageName == "Free") {
		    if (!freeSubscription.activeSelf) {
		        disableAll ();
		        freeSubscription.SetActive(true);
		    }
		}
	}

	/// <summary>
	/// Turns off all four badges, so only one stays active afterwards.
	/// </summary>
	void disableAll()
	{
		silverSubscription.SetActive (false);
		bronzeSubscription.SetActive (false);
		freeSubscription.SetActive (false);
		goldSubscription.SetActive (false);
	}
}
