/*
 * Holds the current player's profile as a process-wide instance that can be replaced from JSON and
 * written back with Newtonsoft.Json. FromJSON swaps the static instance, so references taken
 * earlier from Instance keep pointing at the old object. ClearData resets the fields of the
 * current object in place.
 */
using System.Collections.Generic;

namespace CommonLib
{
    public class PlayerInfo
    {
        public enum LoginType
        {
            LOGGED_OUT = 0,
            EMAIL_LOGIN = 1,
            FB_LOGIN = 2,
            GOOGLE_LOGIN = 3,
            REGISTER = 4,
        };

        public enum ProfilePicType
        {
            UPLOADED_PIC = -1,
            FB_PROFILE_PIC = 0,
        };

        public enum LoginChannel
        {
            ANDROID = 1,
            IOS = 2,
            WINDOWS = 3,
            MAC_OS = 4,
            LINUX = 5,
        };


        private static PlayerInfo instance = new PlayerInfo();
        public static PlayerInfo Instance { get { return instance; } }

        public long playerId { get; set; }
        public LoginType loginType { get; set; }
        public string email { get; set; }
        public string mobile1 { get; set; }
        public string mobile2 { get; set; }
        public string password { get; set; }
        public long dob { get; set; }
        public string name { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string gender { get; set; }
        /// <summary>
        /// Stored as an int rather than ProfilePicType; ClearData sets -1, the UPLOADED_PIC value.
        /// </summary>
        public int profileImageType { get; set; }
        public long fbID { get; set; }
        public string fbBusinessToken { get; set; }
        public int userType { get; set; }
        public int loginChannel { get; set; }
        public int packageType { get; set; }
        public List<int> myInstitutionList { get; set; } = new List<int>();

        public string mobile
        {
            get
            {
                // mobile1 wins when non-empty; otherwise mobile2 is returned as is, which may
                // itself be null or empty.
                return !string.IsNullOrEmpty(mobile1) ? mobile1 : mobile2;
            }
        }

        public bool IsFreeUser
        {
            get
            {
                // A packageType of 0 counts as free, so a player reset by ClearData is free.
                return packageType == 0;
            }
        }

        public static void FromJSON(string jsonString)
		{
			// A JSON text of "null" makes DeserializeObject return null, leaving Instance null.
			instance = Newtonsoft.Json.JsonConvert.DeserializeObject<PlayerInfo>(jsonString);
		}

		public string toJSON()
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(this);
		}

		public void ClearData()
		{
			playerId = 0;
			loginType = LoginType.LOGGED_OUT;
			email = "";
			mobile1 = "";
			mobile2 = "";
			password = "";
			dob = 0;
			name = "";
			firstName = "";
			lastName = "";
			gender = "";
			profileImageType = -1;
			fbID = 0;
			fbBusinessToken = "";
			userType = 0;
			packageType = 0;
			// The list is cleared rather than replaced, so the same list object stays attached.
			myInstitutionList.Clear();
		}
	}
}
