/*
 * Keeps at most one of five menu panels open. Each toggle flips its own panel's active state and
 * deactivates the other four, so opening one panel closes whichever was open, and calling the same
 * toggle again closes it. Every panel field must be assigned, because each toggle calls SetActive
 * on all five.
 */
namespace Assets.BusinessTycoon.Scripts
{
    using UnityEngine;

    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// All five panels are written by every toggle, so adding a panel means adding a
        /// SetActive(false) for it in each existing toggle.
        /// </summary>
        public GameObject UpgradesBg;
        public GameObject UnlocksBg;
        public GameObject OptionsBg;
        public GameObject ManagersBg;
        public GameObject InvestorsBg;

        public void ToggleUpgradesBg()
        {
            UnlocksBg.SetActive(false);

            // Reads activeSelf rather than activeInHierarchy, so the flip follows the panel's own
            // flag even if a parent is inactive.
            if (UpgradesBg.activeSelf)
                UpgradesBg.SetActive(false);
            else
                UpgradesBg.SetActive(true);

            OptionsBg.SetActive(false);
            ManagersBg.SetActive(false);
            InvestorsBg.SetActive(false);
        }

        public void ToggleUnlocksBg()
        {
            UpgradesBg.SetActive(false);

            if (UnlocksBg.activeSelf)
                UnlocksBg.SetActive(false);
            else
                UnlocksBg.SetActive(true);

            OptionsBg.SetActive(false);
            ManagersBg.SetActive(false);
            InvestorsBg.SetActive(false);
        }

        public void ToggleOptionsBg()
        {
            UpgradesBg.SetActive(false);
            UnlocksBg.SetActive(false);

            if (OptionsBg.activeSelf)
                OptionsBg.SetActive(false);
            else
                OptionsBg.SetActive(true);

            ManagersBg.SetActive(false);
            InvestorsBg.SetActive(false);
        }

        public void ToggleManagersBg()
        {
            UpgradesBg.SetActive(false);
            UnlocksBg.SetActive(false);

            if (ManagersBg.activeSelf)
                ManagersBg.SetActive(false);
            else
                ManagersBg.SetActive(true);

            OptionsBg.SetActive(false);
            InvestorsBg.SetActive(false);
        }

        public void ToggleInvestorsBg()
        {
            UpgradesBg.SetActive(false);
            UnlocksBg.SetActive(false);

            if (InvestorsBg.activeSelf)
                InvestorsBg.SetActive(false);
            else
                InvestorsBg.SetActive(true);

            OptionsBg.SetActive(false);
            ManagersBg.SetActive(false);
        }
    }
}
