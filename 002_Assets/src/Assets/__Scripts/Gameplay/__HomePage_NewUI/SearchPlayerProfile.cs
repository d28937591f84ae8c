/*
 * Shows a player slot that either plays an endless "searching" animation of three scrolling
 * pictures or shows a found player's name and profile picture. Awake starts the animation through
 * ClearPlayer, ClearPlayer restarts it, and SetPlayer can stop it.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class SearchPlayerProfile : MonoBehaviour
{

	[SerializeField] Image		profilePic;
	[SerializeField] Text		playerName;
	[SerializeField] GameObject searchHolder;
	[SerializeField] Image		searchPic1, searchPic2, searchPic3;

	Sequence picScroller;

	private void Awake()
	{
		ClearPlayer();
	}

	public void ClearPlayer (bool clearName = true) {
		if (clearName) {
			this.playerName.text = "";
		}
		searchHolder.SetActive(true);
		// The pictures are stacked one picture height apart: pic2 at 0, pic1 at one height and
		// pic3 at two heights.
		float picHeight = this.searchPic1.transform.GetComponent<RectTransform>().sizeDelta.y;
		ViewUtils.SetYPos(searchPic1.transform, picHeight);
		ViewUtils.SetYPos(searchPic2.transform, 0);
		ViewUtils.SetYPos(searchPic3.transform, picHeight * 2);

		// With 0.3 seconds, the thirds come to 0.1 and 0.2 seconds and delayTime to 0.0001
		// seconds.
		float seqTime = 0.3f;
		float seqTimeBy3 = seqTime / 3;
		float seqTwoTimeBy3 = seqTimeBy3 * 2;
		float delayTime = seqTimeBy3 * 0.001f;
		// Killing the old sequence first keeps two loops from moving the same pictures.
		if (this.picScroller != null) {
			this.picScroller.Kill();
		}
		this.picScroller = DOTween.Sequence();
		this.picScroller.Append(searchPic1.transform.DOLocalMoveY(-picHeight * 2, seqTime + delayTime).SetEase(Ease.Linear));
		this.picScroller.Join(searchPic3.transform.DOLocalMoveY(-picHeight, seqTime + delayTime).SetEase(Ease.Linear));
		this.picScroller.Join(searchPic2.transform.DOLocalMoveY(-picHeight, seqTimeBy3).SetEase(Ease.Linear));
		// pic2 moves down for 0.1 seconds, jumps to the top within delayTime, then slides back to
		// 0 over 0.2 seconds, so the strip appears to wrap.
		this.picScroller.Join(searchPic2.transform.DOLocalMoveY(picHeight * 2, delayTime).SetDelay(seqTimeBy3));
		this.picScroller.Join(searchPic2.transform.DOLocalMoveY(0, seqTwoTimeBy3).SetEase(Ease.Linear).SetDelay(delayTime));
		
		// A count of -1 loops forever until the sequence is killed.
		this.picScroller.SetLoops(-1);
	}

	public void SetPlayer (BasePlayer playerData, bool killSearch = true) {
		// With killSearch false the animation keeps running behind the new name and picture.
		if (killSearch) {
			this.picScroller.Kill();
			this.picScroller = null;
			this.searchHolder.SetActive(false);
		}
		this.playerName.text = playerData.name;
        ImageHandler.Instance.DownloadProfilePic(playerData.playerId, playerData.fbId, playerData.profilePicType, profilePic, false);
	}
}
