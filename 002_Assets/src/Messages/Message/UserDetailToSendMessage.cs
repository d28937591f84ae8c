/*
 * Message type holding a user's name, two mobile numbers, email and an int status, built with
 * fixed base arguments ending in 1100075.
 */
using System;

namespace Messages
{
    public class UserDetailToSendMessage : BaseMessage
    {
        public String name { get; set; }
        public String mobile1 { get; set; }
        public String mobile2 { get; set; }
        public String email { get; set; }
        public int status { get; set; }

        public UserDetailToSendMessage() : base(-1, 1, "", 1100075) { }
    }
}
