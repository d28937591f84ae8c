/*
 * Wraps a list of SingleChat messages under the CHATLIST id. The list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class ChatList : BaseMessage
    {
        public List<SingleChat> chatList { get; set; }

        public ChatList() : base(-1, 1, "", MessageIDConstants.CHATLIST)
        {
        }
    }
}
