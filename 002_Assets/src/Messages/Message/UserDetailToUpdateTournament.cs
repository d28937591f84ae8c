/*
 * Message type carrying a user's contact, birth date, city, gender, identifier and state fields,
 * including a nested StateDetails object and a long fideId, built with fixed base arguments ending
 * in 1100078.
 */
using System;
namespace Messages {
    public class UserDetailToUpdateTournament : BaseMessage {
        public String name { get; set; }
        public String email { get; set; }
        public String mobile1 { get; set; }
        public String mobile2 { get; set; }
        public String dob { get; set; }
        public String city { get; set; }
        public long fideId { get; set; }
        public String aicfId { get; set; }
        public String stateId { get; set; }
        public StateDetails stateDetails { get; set; }
        public String gender { get; set; }

        public UserDetailToUpdateTournament() : base(-1, 1, "", 1100078) { }
    }
}
