/*
 * Fills a course certificate from fixed course, organiser and date values held in private
 * properties, using inherited certificate fields. SetData requests the signature and logo images,
 * which are applied in download callbacks. It then builds the signer caption and the completion
 * sentence, and passes the player name to UpdateName.
 */
using TMPro;
using UnityEngine;

public class CourseCertificateHolder : TournamentCertificateHolder
{
	private string courseName = "Basic Coaching Camp";

	public void SetData(string playerName)
	{
		ImageHandler.Instance.DownloadCoachProfile(coachID, ImageHandler.OrganiserImage.Signature, (Sprite sprite) => {
			organiserSign.sprite = sprite;
			ViewUtils.SetNativeSize(organiserSign, 200, 70);
		}, true);

		ImageHandler.Instance.DownloadCoachProfile(coachID, ImageHandler.OrganiserImage.Logo, (Sprite sprite) => {
			organiserLogo.sprite = sprite;
			// The logo object is switched on only once its sprite has been received.
			organiserLogo.gameObject.SetActive(true);
			ViewUtils.SetNativeSize(organiserLogo, 150, 140);
		}, true);

		// Rich-text tags show the signer's name bold and larger, with the designation and extra
		// info below it, smaller and in a second colour.
		organiserSignName.text = "<color=#403E3A><b><size=22>" + personName + "</size></b></color>\n<color=#661913><size=17>" + designation + "\n" + extraInfo + "</size></color>";


		System.DateTime dateFrom = Utilities.ConvertJavaDateToDateTime(fromDate);
		System.DateTime dateTo = Utilities.ConvertJavaDateToDateTime(toDate);

		certificationText.text = "has successfully completed the course <b>\"" + courseName + "\"</b>, organised by <b>" + organiserName + "</b> held ";
		// Only day and month are compared. A match appends a single "on" date; otherwise a "from
		// ... to ..." range is appended.
		if(dateFrom.Day == dateTo.Day && dateFrom.Month == dateTo.Month)
		{
			certificationText.text += "on " + dateFrom.ToString("dd MMMM, yyyy") + ".";
		}
		else
		{
			certificationText.text += "from " + dateFrom.ToString("dd MMMM, yyyy") + " to " + dateTo.ToString("dd MMMM, yyyy") + ".";
		}

		UpdateName(playerName);
	}

	public override string GetName 
	{
		get 
		{
			return nameText.text + " - " + courseName;
		}
	}

	private string coachID{ get;  set;} = "SolveniaLorderia";

	private string organiserName{ get;  set;} = "Ixritro Chess Academy";
	private string personName{ get;  set;} = "Solvenia Lorderia";
	private string designation{ get;  set;} = "Founder and Dean";
	private string extraInfo{ get;  set;} = "Ixritro Chess Academy®";
	private string fromDate{ get;  set;} = "2020-07-15 00:00:00.0";
	private string toDate{ get;  set;} = "2020-08-15 00:00:00.0";
}
