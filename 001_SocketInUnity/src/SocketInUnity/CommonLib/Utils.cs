/*
 * Wraps Unity PlayerPrefs for typed key-value storage. Each storeLocally overload has a getter
 * that reads the same stored form back, so a value must be read with the getter that matches how
 * it was stored.
 */
using UnityEngine;

namespace CommonLib
{
    public class LocalStorageUtils
    {
        public static void storeLocally(string name, string value)
        {
            PlayerPrefs.SetString(name, value);
        }
        public static void storeLocally(string name, int value)
        {
            PlayerPrefs.SetInt(name, value);
        }

        /// <summary>
        /// PlayerPrefs has no long type, so a long is stored as its decimal string and parsed back
        /// by getLongValue.
        /// </summary>
        public static void storeLocally(string name, long value)
        {
            PlayerPrefs.SetString(name, value.ToString());
        }

        public static void storeLocally(string name, float value)
        {
            PlayerPrefs.SetFloat(name, value);
        }

        /// <summary>
        /// A bool is stored as int 1 or 0, and getBooleanValue treats only 1 as true, so a missing
        /// key reads as false.
        /// </summary>
        public static void storeLocally(string name, bool value)
        {
            PlayerPrefs.SetInt(name, value == true ? 1 : 0);
        }

        public static string getStringValue(string name)
        {
            return PlayerPrefs.GetString(name);
        }

        public static int getIntValue(string name)
        {
            return PlayerPrefs.GetInt(name);
        }

        public static long getLongValue(string name)
        {
            // A missing key gives the default "0" and so 0. A key holding a non-numeric string,
            // such as one written by the string overload, makes long.Parse throw.
            return long.Parse(PlayerPrefs.GetString(name, "0"));
        }

        public static float getFloatValue(string name)
        {
            return PlayerPrefs.GetFloat(name);
        }

        public static bool getBooleanValue(string name)
        {
            return PlayerPrefs.GetInt(name) == 1 ? true : false;
        }

        public static void clearData(string name)
        {
            PlayerPrefs.DeleteKey(name);
        }

        public static bool hasEntry(string name){
			return PlayerPrefs.HasKey (name);
		}
    }
}
