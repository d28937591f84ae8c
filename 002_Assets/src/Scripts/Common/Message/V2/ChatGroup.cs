/*
 * Chat group message holding the group id, institution, name, a single-user flag, an image, and
 * members as PlayerChat entries. ChatGroupList carries many of these.
 */
using System.Collections.Generic;

namespace Messages
{
    public class ChatGroup : BaseMessage
    {
        public long groupId { get; set; }
        public int institutionId { get; set; }
        public string groupName { get; set; }
        public bool isSingleUser { get; set; }
        public List<PlayerChat> membersList { get; set; }
        /// <summary>
        /// Admins are held as plain ids, separate from membersList, and nothing here checks that
        /// each admin is also a member.
        /// </summary>
        public List<long> adminList { get; set; }
        public string groupImage { get; set; }

        public ChatGroup() : base(-1, 1, "", MessageIDConstants.CHATGROUP)
        {
        }
    }
}
