/*
 * Survives scene loads, saves the logout time through LogoutDateTime when the app loses focus or
 * quits, and forwards positive offline rewards to the popup's static OfflineReward delegate.
 */
using static Assets.Scripts.DataGM;
using UnityEngine;

namespace OfflineReward
{
    public class OfflineRewardManager : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Drops zero or negative amounts; a positive one needs a popup already subscribed to
        /// OfflineReward.
        /// </summary>
        public static void AddOfflineReward(double value)
        {
            if (value > 0)
            {
                OfflineRewardPopUp.OfflineReward(value);
            }
        }

        private void OnApplicationPause(bool pause)
        {
            
        }

        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
            { 
                LogoutDateTime.SetCurrentDateTime();
            }
        }

        private void OnApplicationQuit()
        {
            LogoutDateTime.SetCurrentDateTime();
        }
    }
}
