/*
 * Holds one finished-wars list panel, created under warsListHolder in Awake; SetData makes that
 * panel send its request, so Awake must have run first.
 */
using Messages;
using UnityEngine;

public class MyWarsPopup : BasePopup
{
    [SerializeField] private Transform warsListHolder;
    private WarsScrollPanel completedWarsList;

    protected override void Awake()
    {
        completedWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform);
        completedWarsList.SetPanelType(MessageDataConstants.WarsListType.MyWarsHistory);
        base.Awake();
    }

    public void SetData()
    {
        completedWarsList.SendWarRequest();
    }
}
