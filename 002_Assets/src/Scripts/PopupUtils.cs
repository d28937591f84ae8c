/*
 * Keeps a shared list of open popups with the newest last. Adding one through SetNewPopup calls
 * OnNewPopupAdded on every listed popup, the new one included, and closing works from the end of
 * the list.
 */
using System.Collections.Generic;

class PopupUtils
{
    private PopupUtils()
    {

    }

    static readonly PopupUtils instance = new PopupUtils();
    public static PopupUtils Instance
    {
        get
        {
            return instance;
        }
    }

    List<BasePopup> openedPopups = new List<BasePopup>();
    /// <summary>
    /// Duplicates are ignored, so a popup already listed neither moves to the top nor triggers the
    /// callbacks again.
    /// </summary>
    public void SetNewPopup(BasePopup popup)
    {
        if (!openedPopups.Contains(popup))
        {
            openedPopups.Add(popup);
            NewPopupAddedCallback(popup);
        }
    }
    public void OnAppResume()
    {
        for (int i = 0; i < openedPopups.Count;i++)
        {
            openedPopups[i].OnAppResume();
        }
    }
    public void CloseAllPopups()
    {
        // The count is fixed before the loop, and each pass works on whatever popup sits at index
        // 0; the list is cleared afterwards.
        int popupCount = openedPopups.Count;
        for (int i = 0; i < popupCount;i++)
        {
            openedPopups[0].OpenClosePoint = null;
            openedPopups[0].RemoveFromOutside(true);
        }
        openedPopups.Clear();
    }
    public bool CloseTopPopup(bool fromBackButton)
    {
        if (!HasClosedAllPopups)
        {
            for (int i = openedPopups.Count - 1; i >= 0; i--)
            {
                BasePopup popup = openedPopups[i];
                // Without the back button the last popup is closed outright. With it, popups that
                // refuse back-button closing are skipped until one accepts, and false is returned
                // if none is closed.
                if (!fromBackButton)
                {
                    popup.RemoveFromOutside(false);
                    return true;
                }
                else if (popup.CloseWithBackButton)
                {
                    popup.removingFromBackKey();
                    popup.RemoveFromOutside(false);
                    return true;
                }
            }
        }
        return false;
    }
    public void RemovePopupEntry(BasePopup popup)
    {
        if (openedPopups.Contains(popup))
        {
            openedPopups.Remove(popup);
        }
    }
    public void NewPopupAddedCallback(BasePopup popup)
    {
        for (int i = 0; i < openedPopups.Count; i++)
        {
            openedPopups[i].OnNewPopupAdded(popup);
        }
    }
    public bool HasClosedAllPopups
    {
        get
        {
            return openedPopups.Count <= 0;
        }
    }
}
