/*
 * Saves one certificate image per non-coach member of the given chat groups into a folder the user
 * picks. SetData builds the player list and shows the first name. DownloadCertificate asks for the
 * folder and starts a chain in which each step shows a player's name and picture, takes a
 * screenshot, and then moves on to the next index. The popup hides after the last player.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class CourseCertificatePopup : TournamentCertificatePopup {
	private List<BasePlayer> playerList = new List<BasePlayer>();
	public void SetData(List<long> groupIDList)
	{
		playerList.Clear();

		foreach (long groupID in groupIDList) {
			ChatGroup group = SQLConnection.Instance.GetChatGroup(groupID);
			if(group != null)
			{
				foreach (BasePlayer member in group.membersList) {
					if(!member.isCoach)
					{
						playerList.Add(member);
					}
				}
			}
		}
		((CourseCertificateHolder)certificateHolder).SetData(playerList.Count > 0 ? playerList[0].name : "");
	}

	public override void DownloadCertificate()
	{
		AudioObject.Instance.PlayButtonClick();
		UtilsLayer.Instance.ShowSaveFolderDialog("Select Destination", delegate(object path){
			saveNextCertificate(0, "" + path);
		});
	}

	private void saveNextCertificate(int index, string path)
	{
		if(index < playerList.Count)
		{
			player = playerList[index];
			// Shared by the picture callback and the delayed fallback so that only one of them
			// takes the screenshot and moves on.
			bool advanced = false;
			((CourseCertificateHolder)certificateHolder).UpdateName(player.name);
			ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, (Sprite sprite) =>
			{
				if(advanced) return;
				certificateHolder.UpdateImage(sprite);
				// A default picture does not trigger the screenshot, which leaves time for the
				// real picture or the fallback.
				if(sprite == CommonSprites.Instance.SingleProfilePicBig) return;
				advanced = true;
				StartCoroutine(takeScreenShot(path, () => {
					saveNextCertificate(index + 1, path);
				}));
			}, true, true);
			// If no real picture arrives before this delay, the certificate is saved with whatever
			// image is currently shown.
			Scene0Controller.Instance.CallAfterDelay(1, () => {
				if(!advanced)
				{
					advanced = true;
					StartCoroutine(takeScreenShot(path, () => {
						saveNextCertificate(index + 1, path);
					}));
				}
			});
		}
		else
		{
			hidePopup();
		}
	}
}
