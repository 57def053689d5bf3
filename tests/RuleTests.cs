/*
 * Tests that pin game rules, mostly by driving the running game through Session. A test usually
 * opens a Session, which resets statics and points PlayerPrefs at a fresh temporary file. Saves
 * written in its beforeStart callback are therefore in place before the game loads. The test then
 * issues player commands and asserts on the text the screen renders. Tests that need no running
 * game call PlayerLoop.Reset themselves and build components with SceneKit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.NPC.NPCFabricAddon;
using Example;
using IAP;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Prefix of the saved manager keys; the tests append "level", "time" or "Anna" to it to
        /// reach each stored value.
        /// </summary>
        private const string AnnaKey = "ManagerAnna (Assets.Scripts.ManagerBehaviour)Anna";

        [Fact]
        public void DataGMKeepsLevelsBuildingsAndManagerTimes()
        {
            using var session = new Session();
            DataGM.ItemsData.SetLevel("item", 2.5f);
            Assert.Equal(2.5f, DataGM.ItemsData.GetLevel("item"));
            // An unknown item key reads as level 0 rather than failing.
            Assert.Equal(0f, DataGM.ItemsData.GetLevel("missing"));

            // An unknown manager has no building, reported as the enum value -1.
            Assert.Equal((BuildingsEnum)(-1), DataGM.ManagerData.GetAttachedBuilding("missing"));
            DataGM.ManagerData.SetAttachedBuilding("building", BuildingsEnum.Restaurant2);
            Assert.Equal(BuildingsEnum.Restaurant2, DataGM.ManagerData.GetAttachedBuilding("building"));

            Assert.Equal(DateTime.MinValue, DataGM.ManagerData.GetDateTime("time"));
            Assert.False(DataGM.ManagerData.GetActiveState("time"));
            DataGM.ManagerData.ExpandTime("time", 60);
            // Real time passes between ExpandTime and the read, so the remaining seconds may have
            // dropped by a second or two; hence the range.
            Assert.InRange(DataGM.ManagerData.GetSecondsCount("time"), 58, 60);
            DataGM.ManagerData.ExpandTime("time", 60);
            // A second ExpandTime adds to the time still left, so 60 + 60 gives about 120.
            Assert.InRange(DataGM.ManagerData.GetSecondsCount("time"), 118, 120);
            Assert.True(DataGM.ManagerData.GetActiveState("time"));

            // Moving the end time 30 seconds into the past makes the remaining count 0, never
            // negative.
            DataGM.ManagerData.SetDateTime("time", DateTime.Now.AddSeconds(-30));
            Assert.Equal(0, DataGM.ManagerData.GetSecondsCount("time"));
            DataGM.ManagerData.ExpandTime("time", 60);
            // With the end time already past, ExpandTime counts from now and not from the old end
            // time, so the result is about 60 rather than 30.
            Assert.InRange(DataGM.ManagerData.GetSecondsCount("time"), 58, 60);
            DataGM.ManagerData.ResetTime("time");
            Assert.False(DataGM.ManagerData.GetActiveState("time"));
        }

        [Fact]
        public void CurrenciesStopAtZeroAndHappinessAddsUp()
        {
            using var session = new Session();
            // Negative assignments are clamped, so the counters on screen show 0.
            ConsumablesGM.DollarsCount = -5;
            ConsumablesGM.GemsCount = -1;
            Assert.Equal(0, session.Dollars);
            Assert.Equal(0, session.Gems);
            ConsumablesGM.SetHappinessCount(0, 3);
            // Happiness amounts add up, so 3 and then -1 leave 2, and index 1 stays untouched at
            // 0.
            ConsumablesGM.SetHappinessCount(0, -1);
            Assert.Equal(2, ConsumablesGM.GetHappinessCount(0));
            Assert.Equal(0, ConsumablesGM.GetHappinessCount(1));
        }

        [Fact]
        public void PricesGrowWithTheSavedLevels()
        {
            // The levels are written before the game starts, so the prices it computes at load
            // already use them.
            using var session = new Session(beforeStart: () =>
            {
                DataGM.ItemsData.SetLevel("Burger1level0", 3f);
                DataGM.ManagerData.SetLevel(AnnaKey + "level", 2f);
            });
            var screen = session.Do("click UpgradesButton", "wait 1");
            Assert.Contains("UpgradeRow(Clone)#2/Cost: $ 67", screen);
            Assert.Contains("UpgradeRow(Clone)#2/PerSecond/Value: $ 20", screen);
            screen = session.Do("click ManagersButton", "wait 1");
            Assert.Contains("ManagerRow(Clone)/UpgradeCost: $ 225", screen);
            Assert.Contains("ManagerRow(Clone)/AssignCost: $ 112", screen);
        }

        [Fact]
        public void AManagerWhoseTimeRanOutWhileShutEarnsForTheTimeItHadLeft()
        {
            using var first = new Session();
            ConsumablesGM.DollarsCount = 175;
            // 175 dollars is enough to unlock this manager and then assign it; the assignment time
            // is read back right after.
            first.Do("click ManagersButton", "wait 1", "click ManagerRow(Clone)/Lock/UnlockButton", "wait 0.2", "click ManagerRow(Clone)/AssignButton", "wait 1");
            var assigned = DataGM.ManagerData.GetDateTime(AnnaKey + "Anna");

            using var game = first.Restart(() =>
            {
                // The game is recorded as shut 20 seconds after the assignment, while the
                // manager's time ran out one second before the restart. The popup's 89 dollars and
                // the happiness of 35 pin how that stretch is paid, and no manager icon may
                // remain.
                Session.SaveLogoutTime(assigned.AddSeconds(20));
                DataGM.ManagerData.SetDateTime(AnnaKey + "time", DateTime.Now.AddSeconds(-1));
            });
            var screen = game.Do("wait 1");
            Assert.Contains("Game/OfflinePopup/Dollars: 89\n", screen);
            Assert.Equal("35", game.Text("HappinessCounter/Count"));
            Assert.DoesNotContain("ManagerIcon", screen);
        }

        [Fact]
        public void StarsFillByHalvesAndIgnoreNegativeValues()
        {
            PlayerLoop.Reset();
            var stars = SceneKit.Stars("Stars", null);
            // The stars value is rounded up to the next half: 2.5 stays 2.5, 0.3 becomes 0.5 and
            // 4.7 becomes 5.
            stars.ActiveStars = 2.5f;
            Assert.Equal(2.5f, stars.ActiveStars);
            stars.ActiveStars = 0.3f;
            Assert.Equal(0.5f, stars.ActiveStars);
            stars.ActiveStars = 4.7f;
            Assert.Equal(5f, stars.ActiveStars);
            // A negative value is ignored, so the earlier 5 is kept.
            stars.ActiveStars = -1f;
            Assert.Equal(5f, stars.ActiveStars);

            // With hiding turned on, one active star leaves StarHide at 1 only on the first of the
            // five stars.
            SceneKit.Set(stars, "_hideNotActiveStars", true);
            stars.ActiveStars = 1f;
            var backgrounds = stars.GetComponentsInChildren<StarController>().Select(s => s.StarHide).ToList();
            Assert.Equal(new[] { 1f, 0f, 0f, 0f, 0f }, backgrounds);
        }

        [Fact]
        public void NpcsArePickedByTheirWeightsAndNoneBeyondTheirSum()
        {
            PlayerLoop.Reset();
            // A fixed seed makes the 2000 picks repeat from run to run.
            UnityEngine.Random.InitState(3);
            GameObject a = new GameObject("a"), b = new GameObject("b");
            // The weights 0.2 and 0.5 sum to 0.7. Over 2000 picks that gives about 400 a, about
            // 1000 b, and about 600 nulls for the remaining 0.3. The thief list is empty, so
            // picking a thief yields null.
            var manager = SceneKit.Add<NpcPrefabManager>(new GameObject("npcs"), "_customersPrefabArray", new List<NpcPrefab> { Weighted(a, 0.2f), Weighted(b, 0.5f) },
                "_thievesPrefabArray", new List<NpcPrefab>());
            var picks = Enumerable.Range(0, 2000).Select(_ => manager.RandomCustomerGameObject).ToList();
            Assert.InRange(picks.Count(p => p == a), 320, 480);
            Assert.InRange(picks.Count(p => p == b), 900, 1100);
            Assert.InRange(picks.Count(p => p is null), 500, 700);
            Assert.Null(manager.RandomThiefGameObject);
        }

        private static NpcPrefab Weighted(GameObject prefab, float chance)
        {
            var npc = new NpcPrefab();
            // Both fields are set by name through SceneKit, since the test cannot assign them
            // directly.
            SceneKit.Set(npc, "CharacterGameObject", prefab);
            SceneKit.Set(npc, "CharacterSpawnChance", chance);
            return npc;
        }

        [Fact]
        public void AnAdOfferGoesToAManagerWhenNoDishCanTakeIt()
        {
            using var session = new Session(beforeStart: () =>
            {
                // All three dish keys are at level 5, so none of them can take the ad offer and it
                // falls to the manager.
                foreach (var key in new[] { "Chef0level0", "Burger1level0", "Fries2level0" }) DataGM.ItemsData.SetLevel(key, 5f);
                DataGM.ManagerData.SetLevel(AnnaKey + "level", 1f);
            });
            // 121 seconds of game time pass so that the offer has time to appear.
            session.Player.Wait(121f);
            var screen = session.Do("click UpgradesButton", "wait 1");
            Assert.DoesNotContain("Free", screen);
            screen = session.Do("click ManagersButton", "wait 1");
            Assert.Contains("ManagerRow(Clone)/UpgradeCost: Free", screen);
            Assert.Contains("[Game/ManagerStore/Panel/Content/ManagerRow(Clone)/UpgradeButton] \"Watch Ads\"", screen);
            // After both taps and four seconds, the manager has gained a star, and its next
            // upgrade costs dollars again.
            screen = session.Do("click ManagerRow(Clone)/UpgradeButton", "click ManagerRow(Clone)/UpgradeButton", "wait 4");
            Assert.Contains("ManagerRow(Clone)/Stars: 2 stars", screen);
            Assert.Contains("ManagerRow(Clone)/UpgradeCost: $ 225", screen);
        }

        [Fact]
        public void DisposablesRunTheirActionOnceAndACompletedRequestIsNotAborted()
        {
            int runs = 0;
            var once = Disposable.Create(() => runs++);
            once.Dispose();
            // The second Dispose must not run the action again.
            once.Dispose();
            Assert.Equal(1, runs);
            string state = null;
            Disposable.CreateWithState("state", s => state = s).Dispose();
            Assert.Equal("state", state);
            // Disposing Empty must simply not throw.
            Disposable.Empty.Dispose();

            var request = new TestWebRequest();
            var subscription = request.GetResponseAsObservable().Subscribe(_ => { });
            // The request is answered before the subscription is disposed, so disposing a finished
            // request must not call Abort.
            request.Answer();
            subscription.Dispose();
            Assert.False(request.Aborted);
        }

        [Fact]
        public void APaidGemPackAddsItsGemsWhenTheStoreProcessesIt()
        {
            using var session = new Session();
            IStoreController store = null;
            // The listener captures the store controller; waiting a tenth of a second lets
            // initialization reach OnInitialized.
            UnityPurchasing.Initialize(new Listener(c => store = c), ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()).AddProduct("gems_middle", ProductType.Consumable));
            session.Player.Wait(0.1f);
            // The purchase goes straight to IAPManager, which must report it complete and raise
            // the gem count to 150.
            Assert.Equal(PurchaseProcessingResult.Complete, IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(store.products.WithID("gems_middle"))));
            Assert.Equal(150, session.Gems);
        }

        /// <summary>
        /// Records only the controller; the other callbacks do nothing.
        /// </summary>
        private sealed class Listener : IStoreListener
        {
            private readonly Action<IStoreController> _initialized;
            public Listener(Action<IStoreController> initialized) => _initialized = initialized;
            public void OnInitialized(IStoreController controller, IExtensionProvider extensions) => _initialized(controller);
            public void OnInitializeFailed(InitializationFailureReason error) { }
            public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) => PurchaseProcessingResult.Complete;
            public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) { }
        }
    }
}
