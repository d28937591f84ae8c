/*
 * Declares four message classes with public settable properties: two carry header and message
 * text, one carries a ping id and one carries a device id. Each parameterless constructor hands
 * BaseMessage -1, 1, an empty string and its own number from 1000001 to 1000004.
 */
using System;
using Messages;

namespace Messages
{
    public class Downtime : BaseMessage
    {
        public String header { get; set; }
        public String message { get; set; }
        public long duration { get; set; }

        public Downtime()
          : base(-1, 1, "", 1000003)
        {

        }
    }

    public class Heartbeat : BaseMessage
    {
        public int pingId { get; set; }

        public Heartbeat()
          : base(-1, 1, "", 1000001)
        {

        }
    }

    public class MultipleLogin : BaseMessage
    {
        public String header { get; set; }
        public String message { get; set; }

        public MultipleLogin()
          : base(-1, 1, "", 1000004)
        {

        }
    }

    public class ValidateSession : BaseMessage
    {
        public String deviceId { get;set; }

        public ValidateSession()
          : base(-1, 1, "", 1000002)
        {

        }
    }


}
