/*
 * Keeps a pool of ChatGroupRow objects under listHolder. Rows are hidden rather than destroyed,
 * and a new prefab is made only when no row can be reused. SetChatGroups rebuilds the list in the
 * order of the latest chats. AddNewChatGroup, SetLatestChat and DeleteGroup change single rows,
 * moving updated rows to the top, and the selection methods set which row is highlighted. Most
 * lookups match only active rows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Messages;

public class ChatGroupListWindow : MonoBehaviour 
{
    [SerializeField]
    private GameObject listHolder = null;

    /// <summary>
    /// Pool order is creation order; the order on screen comes from sibling index and can differ
    /// from it.
    /// </summary>
    private List<ChatGroupRow> chatGroupRowList = new List<ChatGroupRow>();
    /// <summary>
    /// Taken from the first group in the last non-empty SetChatGroups call, and read by
    /// SetLatestChat for game-link chats.
    /// </summary>
    private long institutionId;

    public void SetChatGroups(List<ChatGroup> chatGroups, List<SingleChat> latestChats)
    {
        // Rows that are not reused below stay hidden. With an empty chatGroups everything stays
        // hidden and institutionId keeps its old value.
        clearAllRows();
        int chatGroupIndex, groupSize = chatGroups.Count;
        if (groupSize > 0)
        {
            institutionId = chatGroups[0].institutionId;
            
            Dictionary<long, ChatGroup> chatGroupDictionary = new Dictionary<long, ChatGroup>();
            for (int i = 0; i < groupSize; i++)
            {                
                // Dictionary.Add throws if two groups share a groupId.
                chatGroupDictionary.Add(chatGroups[i].groupId, chatGroups[i]);
            }

            // Number of pooled rows that may be reused, capped at the group count. Example: 5
            // pooled rows and 3 groups reuse at most 3; 2 pooled rows and 4 groups reuse 2 and
            // create the rest.
            chatGroupIndex = chatGroupRowList.Count;
            if (chatGroupIndex > groupSize)
            {
                chatGroupIndex = groupSize;
            }

            int t = 0;
        
            int n = latestChats.Count;
            ChatGroup chatGroup;
            ChatGroupRow chatGroupRow;
            SingleChat chat;
            // Rows are filled in latestChats order. A chat whose group is not in chatGroups is
            // skipped, and a group with no chat in latestChats gets no row. t counts the rows
            // filled so far.
            for (int i = 0; i < n; i++) {
                chat = latestChats[i];
                chatGroup = chatGroupDictionary.ContainsKey(chat.groupId) ? chatGroupDictionary[chat.groupId] : null;
                if (chatGroup != null) {
                    chatGroupRow = null;
                    if (t < chatGroupIndex)
                    {
                        chatGroupRow = chatGroupRowList[t];
                    }
                    else
                    {
                        chatGroupRow = PrefabHandler.Instance.getNewPrefab<ChatGroupRow>(listHolder.transform);
                        chatGroupRowList.Add(chatGroupRow);
                    }
                    chatGroupRow.SetData(chatGroup);
                    chatGroupRow.UpdateLatestChat(chat);
                    chatGroupRow.gameObject.SetActive(true);
                    t++;
                }
            }
        }
    }

    public void AddNewChatGroup(ChatGroup chatGroup)
    {
        ChatGroupRow chatGroupRow = null;
        ChatGroupRow disabledRow = null;
        int chatGroupIndex = chatGroupRowList.Count;
        // Looks for an active row already showing this group, and remembers the first hidden row
        // seen as a fallback.
        for (int i = 0; i < chatGroupIndex; i++)
        {
            if (chatGroupRowList[i].gameObject.activeSelf)
            {
                if (chatGroupRowList[i].GroupID != chatGroup.groupId)
                {
                    continue;
                }

                chatGroupRow = chatGroupRowList[i];
                break;
            }
            if (disabledRow == null)
            {
                disabledRow = chatGroupRowList[i];          
            }
        }

        // With no existing row, the remembered hidden row is reused, or a new prefab is added to
        // the pool if none was found.
        if (chatGroupRow == null)
        {
            if (disabledRow == null)
            {
                chatGroupRow = PrefabHandler.Instance.getNewPrefab<ChatGroupRow>(listHolder.transform);
                chatGroupRowList.Add(chatGroupRow);
            }
            else
            {
                chatGroupRow = disabledRow;
            }
        }

        chatGroupRow.SetData(chatGroup);
        chatGroupRow.gameObject.SetActive(true);
        // Puts the new or updated group at the top of the list on screen.
        chatGroupRow.transform.SetAsFirstSibling();
    }

    public void DeleteGroup(ChatGroup chatGroup)
    {
        // Hides the first row with this groupId whether or not it is active. The row stays in the
        // pool for reuse.
        int chatGroupIndex = chatGroupRowList.Count;

        for (int i = 0; i < chatGroupIndex; i++)
        {
            if (chatGroupRowList[i].GroupID == chatGroup.groupId)
            {
                chatGroupRowList[i].gameObject.SetActive(false);
                break;
            }
        }
    }

    public bool SetLatestChat(SingleChat singleChat)
    {
        // Type 9 is the chat ChatGroupRow shows as a war challenge; without a game link it is
        // rejected with false.
        if (singleChat.chatType == 9 && singleChat.gameLink == null) {
            return false;
        }
        // found starts true when the chat's game link belongs to the institution of this list.
        bool found = singleChat.gameLink != null && singleChat.gameLink.institutionId == institutionId;
        // A type 9 chat with linkStatus 4 or more updates no row and returns only the institution
        // match.
        if (singleChat.chatType == 9 && singleChat.gameLink.linkStatus >= 4) {
            return found;  
        }

        int rowCount = chatGroupRowList.Count;
        ChatGroupRow chatGroupRow;
        for (int i = 0; i < rowCount; i++)
        {
            chatGroupRow = chatGroupRowList[i];
            // Only the first active row for the group is updated and moved to the top. The result
            // is true if a row was updated or the link matched the institution.
            if (chatGroupRow.gameObject.activeSelf && chatGroupRow.GroupID == singleChat.groupId)
            {
                chatGroupRow.UpdateLatestChat(singleChat);
                chatGroupRow.transform.SetAsFirstSibling();
                found = true;
                break;
            }
        }

        return found;
    }

    public void UpdateUnreadMessages(ChatGroup chatGroup)
    {
        int rowCount = chatGroupRowList.Count;
        for (int i = 0; i < rowCount; i++)
        {
        }
    }

    public void SelectFirstChatGroup()
    {
        int rowCount = chatGroupRowList.Count;
        
        for (int i = 0; i < rowCount; i++)
        {
            // Picks the first active row in pool order, which is not necessarily the top row on
            // screen. Passing false skips the click sound.
            if (chatGroupRowList[i].gameObject.activeSelf)
            {
                chatGroupRowList[i].OnChatGroupClick(false);
                break;
            }
        }
    }

    public void ClearAllSelection()
    {
        int rowCount = chatGroupRowList.Count;
        for (int i = 0; i < rowCount; i++)
        {
            // Clears the highlight on every pooled row, hidden ones included.
            chatGroupRowList[i].SelectRow = false;
        }
    }

    public void SelectChatRow(ChatGroup chatGroup)
    {
        int rowCount = chatGroupRowList.Count;
        ChatGroupRow chatGroupRow;
        for (int i = 0; i < rowCount; i++)
        {
            chatGroupRow = chatGroupRowList[i];
            // Highlights the active row of this group and refreshes its unread badge; every other
            // row is unhighlighted.
            if (chatGroupRow.gameObject.activeSelf && chatGroupRow.GroupID == chatGroup.groupId)
            {
                chatGroupRow.UpdateUnreadMessageNotif();
                chatGroupRow.SelectRow = true;
            }
            else
            {
                chatGroupRow.SelectRow = false;
            }
        }
    }

    private void clearAllRows()
    {
        int rowCount = chatGroupRowList.Count;

        for (int i = 0; i < rowCount; i++)
        {
            chatGroupRowList[i].gameObject.SetActive(false);
        }
    }
}
