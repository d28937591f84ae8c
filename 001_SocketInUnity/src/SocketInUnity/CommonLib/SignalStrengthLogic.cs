/*
 * Maps a history of ping results to a SignalStrength. getSignalStrength reads the bool array as a
 * binary number, with the last element as the lowest bit. It then uses that number as an index
 * into a fixed lookup table of 32 entries, and can log the result.
 */
using System;
using UnityEngine;

namespace CommonLib
{
    public class SignalStrengthLogic
    {
        /// <summary>
        /// The table has 32 entries, so five pings cover it exactly. Index 0 (all pings false) is
        /// DISCONNECTED and index 31 (all true) is EXCELLENT.
        /// </summary>
        private readonly static MessageUtils.SignalStrength[] STRENGTH_LOGIC = new MessageUtils.SignalStrength[]{
        MessageUtils.SignalStrength.DISCONNECTED, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.POOR,
        MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.EXCELLENT, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.POOR,
        MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.GOOD, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.MEDIUM,
        MessageUtils.SignalStrength.GOOD, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.GOOD, MessageUtils.SignalStrength.GOOD, MessageUtils.SignalStrength.EXCELLENT
        };

        private const string CLASSNAME = "SignalStrengthLogic";

        public static MessageUtils.SignalStrength getSignalStrength(bool[] pingList)
        {
            int strengthIndex = 0;
            string logStatus = "";
            // a walks from the last element to the first while b counts up, so the last ping is
            // bit 0. For example, [true,false,true] gives 1 + 4 = 5, which maps to POOR.
            for (int a = pingList.Length - 1, b = 0; a >= 0; a--, b++)
            {
                if (pingList[a])
                {
                    strengthIndex += (int)Math.Pow(2, b);
                }
                // The log lists the pings in reverse order, the same order as the bits from lowest
                // to highest.
                logStatus += " " + (pingList[a] ? 1 : 0).ToString();
            }

            // An index past the table falls back to 0 and so to DISCONNECTED. For example, six
            // pings with the first one true give at least 32. An empty array also gives 0.
            if (strengthIndex >= STRENGTH_LOGIC.Length)
            {
                strengthIndex = 0;
            }

            MessageUtils.SignalStrength state = STRENGTH_LOGIC[strengthIndex];

            // Logging happens only while CommonUtils.SHOW_SIGNAL_LOGS is true.
            if(CommonUtils.SHOW_SIGNAL_LOGS)
                Debug.Log(CLASSNAME + " : Current State = " + state.ToString() + " :" + logStatus);

            return state;
        }
    }
}
