/*
 * Keeps a reusable pool of CoachingItem rows for the coaching list, where a hidden row counts as
 * free. SetData rebuilds the whole pool in a coroutine, while create, update and delete responses
 * change single rows in place. New rows are cloned from the first entry, and no row is ever
 * removed, so the pool only grows.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class CoachingListPopup : BasePopup
{
	[SerializeField] private List<CoachingItem> coachingItemList;
	[SerializeField] private Image arrow;
	[SerializeField] private Text emptyMessage;
	[SerializeField] private GameObject emptyListHolder, createSessionButton;
	[SerializeField] private RectTransform listHolderTransform;

	protected override void Awake()
	{
		base.Awake();
		emptyListHolder.SetActive(false);
		if(PlayerInfo.Instance.userType == (int)MessageDataConstants.UserType.General)
		{
			createSessionButton.SetActive(false);
			// With offsetMax at zero, the list's upper-right corner sits on its anchors once the
			// create button is hidden.
			listHolderTransform.offsetMax = Vector2.zero;
		}
	}

	public void SetData(List<OnlineScheduleListItem> scheduleList)
	{
		StartCoroutine(createCoachingList(scheduleList));
	}

	public void OnCreateCoachingSessionResponse(CreateCoachingSessionResponse response)
	{
		CoachingItem viewItem = null;
		foreach (CoachingItem item in coachingItemList) 
		{
			if(!item.gameObject.activeSelf)
			{
				viewItem = item;
				break;
			}
		}
		// When no row is free, the first row is cloned under the same parent, so at least one row
		// must be assigned.
		if(viewItem == null)
		{
			viewItem = Instantiate(coachingItemList[0], coachingItemList[0].transform.parent, false);
			coachingItemList.Add(viewItem);
		}
		viewItem.SetData(response.coachingItem);
		checkEmptyMessage();
	}

	public void OnUpdateCoachingResponse(UpdateCoachingResponse response)
	{
		foreach (CoachingItem item in coachingItemList) {
			// The activeSelf test skips free rows, whose CoachingData may be null after ClearData.
			if(item.gameObject.activeSelf && item.CoachingData.coachingID == response.coachingItem.coachingID)
			{
				item.SetData(response.coachingItem);
				break;
			}
		}
	}

	public void OnDeleteCoachingResponse(DeleteCoachingResponse delete)
	{
		foreach (CoachingItem item in coachingItemList) {
			if(item.gameObject.activeSelf && item.CoachingData.coachingID == delete.coachingID)
			{
				item.ClearData();
				checkEmptyMessage();
				break;
			}
		}
	}

	private System.Collections.IEnumerator createCoachingList(List<OnlineScheduleListItem> scheduleListItems)
	{
		PopupLayer.Instance.ShowBusyCursor(1, 1001);
		// Rows are filled one per frame. The busy cursor shown with id 1001 is hidden with the
		// same id at the end.
		yield return null;
		clearAll();
		int totalData = scheduleListItems.Count;
		int totalViews = coachingItemList.Count;
		// For example, 3 sessions and 5 rows fill rows 0 to 2 and leave rows 3 and 4 hidden. 7
		// sessions fill all 5 rows and clone 2 more.
		int min = totalData < totalViews ? totalData : totalViews;
		for (int i = 0; i < min; i++) {
			yield return null;
			coachingItemList[i].SetData(scheduleListItems[i]);
		}
		for (int i = totalViews; i < totalData; i++) {
			yield return null;
			CoachingItem viewItem = Instantiate(coachingItemList[0], coachingItemList[0].transform.parent, false);
			viewItem.SetData(scheduleListItems[i]);
			coachingItemList.Add(viewItem);
		}
		checkEmptyMessage();
		PopupLayer.Instance.HideBusyCursor(1001);
	}

	private void checkEmptyMessage()
	{
		bool foundActiveSchedule = false;
		foreach (CoachingItem item in coachingItemList) {
			if(item.gameObject.activeSelf)
			{
				foundActiveSchedule = true;
				break;
			}
		}
		if(foundActiveSchedule)
		{
			emptyListHolder.SetActive(false);
		}
		else
		{
			emptyListHolder.SetActive(true);
			// User types above General get the arrow and a hint to create a session.
			if(PlayerInfo.Instance.userType > (int)MessageDataConstants.UserType.General)
			{
				arrow.gameObject.SetActive(true);
				emptyMessage.text = "You have not created any Online Coaching Session.\n\nTry creating a session.";
			}
			else
			{
				arrow.gameObject.SetActive(false);
				emptyMessage.text = "You have not been part of any Online Coaching Session.";
			}
		}
	}

	public void OnCreateCoachingClick()
	{
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.OpenCreateCoachingSessionPopup(null);
	}

	private void clearAll()
	{
		foreach (CoachingItem item in coachingItemList) 
		{
			item.gameObject.SetActive(false);            
		}
	}
}
