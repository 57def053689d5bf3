/*
 * Persists game state in PlayerPrefs by converting each value to its BitConverter bytes and
 * storing them as a Base64 string, so every type goes through PlayerPrefs.SetString. The private
 * typed getters return the type's default when the key is absent. The nested static classes wrap
 * them for items, managers, restaurants, currency and logout time. Manager timers and the logout
 * stamp store DateTime values as the long from ToBinary. The bytes follow the platform's byte
 * order, so stored strings are not portable between platforms of different endianness.
 */
using DailyFoodiy;
using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class DataGM : MonoBehaviour
    {
        private static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        #region BASIC_data_manager
        private static void SetBool(string key, bool value)
        {
            byte[] byteArray = BitConverter.GetBytes(value);
            PlayerPrefs.SetString(key, Convert.ToBase64String(byteArray));
        }

        private static bool GetBool(string key)
        {
            // A missing key yields false, while a stored string that is not valid Base64 makes
            // Convert.FromBase64String throw a FormatException.
            if (!HasKey(key)) return false;
            byte[] byteArray = Convert.FromBase64String(PlayerPrefs.GetString(key));
            return BitConverter.ToBoolean(byteArray, 0);
        }

        private static void SetInt(string key, int value)
        {
            byte[] byteArray = BitConverter.GetBytes(value);
            PlayerPrefs.SetString(key, Convert.ToBase64String(byteArray));
        }

        private static int GetInt(string key)
        {
            if (!HasKey(key)) return 0;
            byte[] byteArray = Convert.FromBase64String(PlayerPrefs.GetString(key));
            return BitConverter.ToInt32(byteArray, 0);
        }

        private static void SetFloat(string key, float value)
        {
            byte[] byteArray = BitConverter.GetBytes(value);
            PlayerPrefs.SetString(key, Convert.ToBase64String(byteArray));
        }

        private static float GetFloat(string key)
        {
            if (!HasKey(key)) return 0f;
            byte[] byteArray = Convert.FromBase64String(PlayerPrefs.GetString(key));
            return BitConverter.ToSingle(byteArray, 0);
        }

        private static void SetDouble(string key, double value)
        {
            byte[] byteArray = BitConverter.GetBytes(value);
            PlayerPrefs.SetString(key, Convert.ToBase64String(byteArray));
        }

        private static double GetDouble(string key)
        {
            if (!HasKey(key)) return 0d;
            byte[] byteArray = Convert.FromBase64String(PlayerPrefs.GetString(key));
            return BitConverter.ToDouble(byteArray, 0);
        }

        private static void SetLong(string key, long value)
        {
            byte[] byteArray = BitConverter.GetBytes(value);
            PlayerPrefs.SetString(key, Convert.ToBase64String(byteArray));
        }

        private static long GetLong(string key)
        {
            if (!HasKey(key)) return 0L;
            byte[] byteArray = Convert.FromBase64String(PlayerPrefs.GetString(key));
            return BitConverter.ToInt64(byteArray, 0);
        }




        #endregion BASIC_data_manager

        #region ItemsGM_DataManager
        /// <summary>
        /// Item levels are stored as floats under keys chosen by the caller, and a level never
        /// saved reads as 0.
        /// </summary>
        internal static class ItemsData
        {
            internal static void SetLevel(string key, float value)
            {
                DataGM.SetFloat(key, value);
            }
            internal static float GetLevel(string key)
            {
                return DataGM.GetFloat(key);
            }
        }
        #endregion ItemsGM_DataManager

        #region ManagerItemsGM_DataManager
        internal static class ManagerData
        {
            internal static void SetLevel(string key, float value)
            {
                DataGM.SetFloat(key, value);
            }
            internal static float GetLevel(string key)
            {
                return DataGM.GetFloat(key);
            }

            internal static void SetAttachedBuilding(string key, BuildingsEnum value)
            {
                DataGM.SetInt(key, (int)value);
            }
            internal static BuildingsEnum GetAttachedBuilding(string key)
            {
                // -1 marks a building that was never attached; GetInt's own default of 0 could not
                // be told apart from a stored 0.
                BuildingsEnum result = (BuildingsEnum)(-1);
                if (PlayerPrefs.HasKey(key))
                {
                    result = (BuildingsEnum)DataGM.GetInt(key);
                }
                return result;
            }

            /// <summary>
            /// An absent key reads as DateTime.MinValue, which GetSecondsCount treats as already
            /// expired.
            /// </summary>
            internal static DateTime GetDateTime(string key)
            {
                var value = DateTime.MinValue;
                if (PlayerPrefs.HasKey(key))
                {
                    value = DateTime.FromBinary(DataGM.GetLong(key));
                }
                return value;
            }
            public static void SetDateTime(string key, DateTime value)
            {
                DataGM.SetLong(key, value.ToBinary());
            }

            /// <summary>
            /// Extends a timer from whichever is later, the stored end or now. With 30 s still
            /// left, adding 60 puts the end 90 s from now; with the end in the past or never
            /// stored, it becomes now plus 60. An end less than a second in the past is kept,
            /// because the difference truncates to 0.
            /// </summary>
            internal static void ExpandTime(string key, int secondsCount)
            {
                var result = GetDateTime(key);
                if ((int)(result - DateTime.Now).TotalSeconds < 0)
                {
                    result = DateTime.Now;
                }
                var newDateTime = result.AddSeconds(secondsCount);
                SetDateTime(key, newDateTime);
            }

            /// <summary>
            /// MinValue makes the timer read as expired, with 0 seconds left.
            /// </summary>
            internal static void ResetTime(string key)
            {
                SetDateTime(key, DateTime.MinValue);
            }

            /// <summary>
            /// Gives the seconds left until the stored end, truncated toward zero and clamped at 0,
            /// so 0.9 s left reads as 0 and GetActiveState reports the timer inactive.
            /// </summary>
            internal static int GetSecondsCount(string key)
            {
                var result = (int)(GetDateTime(key) - DateTime.Now).TotalSeconds;
                if (result < 0)
                {
                    result = 0;
                }
                return result;
            }

            internal static bool GetActiveState(string key)
            {
                return GetSecondsCount(key) > 0;
            }
        }
        #endregion ManagerItemsGM_DataManager

        #region RestaurantGM_DataManager
        internal static class RestaurantData
        {
            internal static void SetEnabled(string key, bool value)
            {
                DataGM.SetBool(key, value);
            }
            internal static bool GetEnabled(string key)
            {
                return DataGM.GetBool(key);
            }
        }
        #endregion RestaurantGM_DataManager

        #region CurrencyGM_DataManager
        internal static class CurrencyData
        {
            internal static void SetValue(string key, int value)
            {
                DataGM.SetInt(key, value);
            }
            internal static int GetValue(string key)
            {
                return DataGM.GetInt(key);
            }
        }
        #endregion CurrencyGM_DataManager

        #region LogoutGM_DataManager
        /// <summary>
        /// The last logout moment is kept under one fixed key, written in local time from
        /// DateTime.Now.
        /// </summary>
        internal static class LogoutDateTime
        {
            private static string dateTimeOfflineStaticKey = "LogoutDateTime";

            internal static DateTime GetDateTime()
            {
                var value = DateTime.MinValue;
                if (PlayerPrefs.HasKey(dateTimeOfflineStaticKey))
                {
                    value = DateTime.FromBinary(DataGM.GetLong(dateTimeOfflineStaticKey));
                }
                return value;
            }

            /// <summary>
            /// Returns logout time minus target in seconds, clamped to at most 0: a target 300 s
            /// after the logout gives -300, and a target before the logout gives 0. With no stored
            /// logout, the difference starts from DateTime.MinValue and is a very large negative
            /// number.
            /// </summary>
            internal static double GetSecondsDifference(DateTime target)
            {
                double result = (DataGM.LogoutDateTime.GetDateTime() - target).TotalSeconds;
                if (result > 0)
                {
                    result = 0;
                }
                return result;
            }

            internal static void SetCurrentDateTime()
            {
                DataGM.SetLong(dateTimeOfflineStaticKey, DateTime.Now.ToBinary());
            }
        }

        
        #endregion LogoutGM_DataManager
    }
}
