/*
 * Message naming one group and a list of user ids, sent under the ADDUSERTOGROUP id.
 */
using System.Collections.Generic;

namespace Messages
{
    public class AddUserToGroup : BaseMessage
    {
        public long groupId { get; set; }
        /// <summary>
        /// The constructor does not create this list, so it stays null until the sender assigns it.
        /// </summary>
        public List<long> userIdList { get; set; }

        public AddUserToGroup() : base(-1, 1, "", MessageIDConstants.ADDUSERTOGROUP)
        {

        }
    }
}
