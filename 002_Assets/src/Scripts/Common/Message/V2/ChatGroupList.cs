/*
 * Wraps a list of ChatGroup messages under the CHATGROUPLIST id. The list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class ChatGroupList : BaseMessage
    {
        public List<ChatGroup> chatGroupList { get; set; }

        public ChatGroupList() : base(-1, 1, "", MessageIDConstants.CHATGROUPLIST)
        {
        }
    }
}
