using System;
using System.Linq;
using System.Net;
using UniRx;
using Assets.BusinessTycoon.Scripts;
using Assets.Scripts;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One short test a job of JOBS.md, played through the example player.</summary>
    public class JobTests
    {
        [Fact]
        public void Job01_StartLoadsTheGameWithItsSavedCountersNameFpsAndMusic()
        {
            using var first = new Session();
            ConsumablesGM.DollarsCount = 42;
            ConsumablesGM.GemsCount = 7;
            ConsumablesGM.SetHappinessCount(0, 5);
            using var game = first.Restart();
            game.Player.Wait(1f);
            Assert.Equal(42, game.Dollars);
            Assert.Equal(7, game.Gems);
            Assert.Equal("5", game.Text("HappinessCounter/Count"));
            Assert.Equal("Burger Barn", game.Text("HUD/RestaurantName"));
            Assert.Equal("60", game.Text("HUD/Fps"));
            Assert.Contains("(sound) Burger Barn tune at volume 1.00", game.Screen);
        }

        [Fact]
        public void Job02_ArrowsAndSwipesMoveBetweenRestaurantsUntilTheEnds()
        {
            using var game = new Session();
            Assert.DoesNotContain("PrevButton", game.Screen);
            var screen = game.Do("click NextButton");
            Assert.Contains("Game/HUD/Splash: fading", screen);
            screen = game.Do("wait 1");
            Assert.Equal("Pizza Palace", game.Text("HUD/RestaurantName"));
            Assert.DoesNotContain("RestaurantNameBg", screen);
            Assert.Contains("Game/Restaurant2/Lock/Text: Locked restaurant", screen);
            Assert.Contains("[Game/HUD/PrevButton]", screen);
            Assert.DoesNotContain("Burger Barn tune", screen);

            screen = game.Do("swipe left", "wait 1");
            Assert.Equal("Taco Town", game.Text("HUD/RestaurantName"));
            Assert.DoesNotContain("NextButton", screen);
            screen = game.Do("swipe left");
            Assert.Contains("RightNotice/Text: No restaurant to the right", screen);
            Assert.Equal("Taco Town", game.Text("HUD/RestaurantName"));

            screen = game.Do("click PrevButton", "wait 1", "swipe right", "wait 1");
            Assert.Equal("Burger Barn", game.Text("HUD/RestaurantName"));
            Assert.Contains("Game/HUD/RestaurantNameBg <Name banner>", screen);
            Assert.Contains("(sound) Burger Barn tune at volume 1.00", screen);
            Assert.DoesNotContain("RightNotice", screen);
            Assert.Contains("LeftNotice/Text", game.Do("swipe right"));
        }

        [Fact]
        public void Job03_UnlockingARestaurantNextToAPurchasedOneLastsAfterARestart()
        {
            using var first = new Session();
            first.Do("click NextButton", "wait 1");
            Assert.Contains("[Game/Restaurant2/Lock/UnlockForDollars] \"300\" (disabled)", first.Screen);
            first.Do("click UnlockForDollars");
            Assert.Contains("Locked restaurant", first.Screen);

            ConsumablesGM.DollarsCount = 1350;
            ConsumablesGM.GemsCount = 9;
            var screen = first.Do("wait 1");
            Assert.Contains("[Game/Restaurant2/Lock/UnlockForDollars] \"300\"\n", screen);
            Assert.Contains("[Game/Restaurant2/Lock/UnlockForGems] \"10\" (disabled)", screen);
            ConsumablesGM.GemsCount = 30;
            screen = first.Do("click NextButton", "wait 1", "click UnlockForDollars", "click UnlockForGems", "wait 1");
            Assert.Contains("Game/Restaurant3/Lock/Text: Locked restaurant", screen);
            Assert.Equal(1350, first.Dollars);
            Assert.Equal(30, first.Gems);

            screen = first.Do("click PrevButton", "wait 1", "click UnlockForDollars", "wait 1");
            Assert.DoesNotContain("Locked restaurant", screen);
            Assert.Equal(1050, first.Dollars);
            Assert.Contains("(sound) Pizza Palace tune", screen);
            Assert.True(first.WaitFor(() => first.Screen.Contains("Restaurant2/Floor/Road"), 30f), "customers come");
            screen = first.Do("click NextButton", "wait 1", "click UnlockForDollars", "wait 1");
            Assert.DoesNotContain("Locked restaurant", screen);
            Assert.Equal(50, first.Dollars);

            using var game = first.Restart();
            screen = game.Do("click NextButton", "wait 1", "click NextButton", "wait 1");
            Assert.Equal("Taco Town", game.Text("HUD/RestaurantName"));
            Assert.DoesNotContain("Locked restaurant", screen);
            Assert.Equal(50, game.Dollars);
        }

        [Fact]
        public void Job04_TheUpgradeStoreShowsARowPerDishAndStaysShutOnALockedRestaurant()
        {
            using var game = new Session();
            var screen = game.Do("click UpgradesButton");
            Assert.Contains("[Game/HUD/Menu/ManagersButton] \"Managers\" (disabled)", screen);
            screen = game.Do("wait 1");
            Assert.Contains("[Game/HUD/Menu/ManagersButton] \"Managers\"\n", screen);
            Assert.Contains("UpgradeRow(Clone)/Name: Chef", screen);
            Assert.Contains("UpgradeRow(Clone)#2/Name: Burger", screen);
            Assert.Contains("UpgradeRow(Clone)#2/Cost: $ 30", screen);
            Assert.Contains("UpgradeRow(Clone)#2/Image <Burger>", screen);
            Assert.Contains("UpgradeRow(Clone)#2/Stars: 1 stars", screen);
            Assert.Contains("UpgradeRow(Clone)#2/PerSecond/Value: $ 10", screen);
            Assert.Contains("UpgradeRow(Clone)#3/Lock/ChefName: Upgrade Chef to", screen);
            Assert.Contains("UpgradeRow(Clone)#3/Lock/Stars: 2 stars", screen);

            screen = game.Do("click UpgradesCloseButton", "wait 1");
            Assert.DoesNotContain("UpgradeRow", screen);
            Assert.Contains("[Game/HUD/Menu/UpgradesButton]", screen);

            screen = game.Do("click NextButton", "wait 1", "click UpgradesButton", "wait 1");
            Assert.Contains("Game/HUD/Menu/UpgradesLocked: Locked", screen);
            Assert.DoesNotContain("UpgradeRow", screen);
        }

        [Fact]
        public void Job05_BuyingADishUpgradeSpendsDollarsAndRaisesItsLevel()
        {
            using var first = new Session();
            first.Do("click UpgradesButton", "wait 1", "click UpgradeRow(Clone)#2/UpgradeButton", "wait 0.2");
            Assert.Equal(0, first.Dollars);
            Assert.Contains("UpgradeRow(Clone)#2/Stars: 1 stars", first.Screen);

            ConsumablesGM.DollarsCount = 100;
            var screen = first.Do("wait 0.2", "click UpgradeRow(Clone)#2/UpgradeButton", "wait 0.2");
            Assert.Equal(70, first.Dollars);
            Assert.Contains("UpgradeRow(Clone)#2/Stars: 2 stars", screen);
            Assert.Contains("UpgradeRow(Clone)#2/Cost: $ 45", screen);
            Assert.Contains("UpgradeRow(Clone)#2/PerSecond/Value: $ 15", screen);
            Assert.Contains("(sound) Upgrade", screen);

            ConsumablesGM.DollarsCount = 10000;
            for (int i = 0; i < 3; i++) first.Do("wait 0.2", "click UpgradeRow(Clone)#2/UpgradeButton");
            screen = first.Do("wait 0.2");
            Assert.Contains("UpgradeRow(Clone)#2/Stars: 5 stars", screen);
            Assert.DoesNotContain("UpgradeRow(Clone)#2/Cost", screen);
            var burger = PlayerLoop.RootObjects.SelectMany(r => r.transform.GetComponentsInChildren<ItemManager>(true)).First(i => i.StringId == "burger");
            burger.gameObject.SetActive(false);
            burger.gameObject.SetActive(true);
            Assert.Equal(30f, burger.CurrentTickValue);

            using var game = first.Restart();
            Assert.Contains("UpgradeRow(Clone)#2/Stars: 5 stars", game.Do("click UpgradesButton", "wait 1"));
        }
        [Fact]
        public void Job06_ALockedDishUnlocksWhenTheChefReachesItsLevel()
        {
            using var game = new Session();
            ConsumablesGM.DollarsCount = 100;
            var screen = game.Do("click UpgradesButton", "wait 1");
            Assert.Contains("UpgradeRow(Clone)#3/Lock/FoodName: Fries", screen);
            Assert.Contains("[Game/UpgradeStore/Panel/Content/UpgradeRow(Clone)#3/UpgradeButton] \"Upgrade\" (disabled)", screen);
            screen = game.Do("click UpgradeRow(Clone)/UpgradeButton", "wait 0.5");
            Assert.Equal(25, game.Dollars);
            Assert.DoesNotContain("UpgradeRow(Clone)#3/Lock", screen);
            Assert.Contains("UpgradeRow(Clone)#3/Stars: 1 stars", screen);
            Assert.Contains("UpgradeRow(Clone)#3/PerSecond/Value: $ 15", screen);
        }

        [Fact]
        public void Job07_TheManagerStoreShowsARowPerManagerWithItsPrices()
        {
            using var game = new Session();
            var screen = game.Do("click ManagersButton", "wait 1");
            Assert.Contains("ManagerRow(Clone)/Name: Anna", screen);
            Assert.Contains("ManagerRow(Clone)/Portrait <Anna>", screen);
            Assert.Contains("ManagerRow(Clone)/Lock/UnlockPrice: 100", screen);
            Assert.Contains("ManagerRow(Clone)/UpgradeCost: $ 100", screen);
            Assert.Contains("ManagerRow(Clone)/AssignCost: $ 50", screen);
            Assert.Contains("ManagerRow(Clone)#2/Name: Boris", screen);
            Assert.DoesNotContain("ManagerRow", game.Do("click ManagersCloseButton", "wait 1"));
        }

        [Fact]
        public void Job08_UnlockingAndUpgradingAManagerIsPaidAndSaved()
        {
            using var first = new Session();
            first.Do("click ManagersButton", "wait 1", "click ManagerRow(Clone)/Lock/UnlockButton");
            Assert.Contains("ManagerRow(Clone)/Lock/UnlockPrice", first.Screen);

            ConsumablesGM.DollarsCount = 500;
            var screen = first.Do("click ManagerRow(Clone)/Lock/UnlockButton", "wait 0.2");
            Assert.Equal(400, first.Dollars);
            Assert.DoesNotContain("ManagerRow(Clone)/Lock", screen);
            Assert.Contains("ManagerRow(Clone)/Stars: 1 stars", screen);
            Assert.Contains("ManagerRow(Clone)/UpgradeCost: $ 150", screen);
            Assert.Contains("ManagerRow(Clone)/AssignCost: $ 75", screen);
            screen = first.Do("click ManagerRow(Clone)/UpgradeButton", "wait 0.2");
            Assert.Equal(250, first.Dollars);
            Assert.Contains("ManagerRow(Clone)/Stars: 2 stars", screen);
            Assert.Contains("ManagerRow(Clone)/UpgradeCost: $ 225", screen);

            using var game = first.Restart();
            screen = game.Do("click ManagersButton", "wait 1");
            Assert.Contains("ManagerRow(Clone)/Stars: 2 stars", screen);
            Assert.Contains("ManagerRow(Clone)#2/Lock/UnlockPrice", screen);
        }

        [Fact]
        public void Job09_AnAssignedManagerServesCustomersAndShowsItsPortraitUntilUnassigned()
        {
            using var game = new Session();
            ConsumablesGM.DollarsCount = 1000;
            game.Do("click ManagersButton", "wait 1", "click ManagerRow(Clone)/Lock/UnlockButton", "wait 0.2");
            ConsumablesGM.DollarsCount = 0;
            var screen = game.Do("click ManagerRow(Clone)/AssignButton");
            Assert.Contains("DollarsCounter/Count: 0 (x", game.Do("wait 0.1"));
            Assert.DoesNotContain("ManagerIcon", screen);

            ConsumablesGM.DollarsCount = 99;
            screen = game.Do("wait 0.2", "click ManagerRow(Clone)/AssignButton", "wait 2");
            Assert.Equal(24, game.Dollars);
            Assert.Contains("[Game/ManagerStore/Panel/Content/ManagerRow(Clone)/UnassignButton]", screen);
            Assert.Matches("ManagerRow\\(Clone\\)/TimeLeft: 00:01:0[0-9]", screen);
            Assert.Contains("Game/HUD/ManagerIcon/Portrait <Anna>", screen);
            Assert.Contains("[Game/ManagerStore/Panel/Content/ManagerRow(Clone)#2/AssignButton] \"Assign\" (disabled)", screen);
            Assert.True(game.WaitFor(() => game.Screen.Contains("ManagerIcon/Portrait/EyesClosed"), 5f), "the portrait blinks");
            Assert.True(game.WaitFor(() => game.Dollars > 24, 60f), "the manager serves customers");

            screen = game.Do("click UnassignButton", "wait 0.2");
            Assert.DoesNotContain("ManagerIcon", screen);
            Assert.Contains("ManagerRow(Clone)/TimeLeft: 00:00:00", screen);
            Assert.DoesNotContain("Warning:", game.Output);

            ConsumablesGM.DollarsCount = 1000;
            game.Do("wait 0.2", "click ManagerRow(Clone)/AssignButton", "wait 0.2", "click ManagersCloseButton", "wait 1", "click NextButton", "wait 1", "click UnlockForDollars", "wait 1",
                "click ManagersButton", "wait 1", "click ManagerRow(Clone)#2/Lock/UnlockButton", "wait 0.2", "click ManagerRow(Clone)#2/AssignButton", "wait 1",
                "click ManagersCloseButton", "wait 1", "click PrevButton", "wait 1", "click NextButton", "wait 1");
            Assert.Contains("Game/HUD/ManagerIcon/Portrait <Boris>", game.Screen);
            Assert.Equal(1, Session.Running("EyeAnimation"));
        }

        [Fact]
        public void Job10_ACustomerTappedWhileWaitingEatsRatesAndPays()
        {
            using var game = new Session();
            Assert.True(game.WaitFor(() => game.Tappable("Customer") != null, 30f), "a customer comes and waits");
            var customer = game.Tappable("Customer");
            string Path() => Example.Player.Path(customer);
            Assert.Matches(System.Text.RegularExpressions.Regex.Escape(Path()) + "/HappinessBar/Fill: [0-9]+% full", game.Screen);
            var screen = game.Do("click " + Path());
            Assert.Contains(Path() + "/FoodIcon <", screen);
            Assert.Contains("(sound) Served", screen);
            Assert.True(game.WaitFor(() => game.Screen.Contains(Path() + "/Stars: 1 stars"), 5f), "the customer rates");
            Assert.True(game.WaitFor(() => game.Screen.Contains("DollarFly(Clone)/Label: +$"), 5f), "dollars fly to the counter");
            Assert.True(game.WaitFor(() => game.Dollars == 10, 5f), "the dish pays");
            Assert.True(game.WaitFor(() => game.Text("HappinessCounter/Count") == "2", 5f), "happiness flies to its counter");
            Assert.True(game.WaitFor(() => customer == null, 30f), "the customer leaves");
            Assert.True(game.WaitFor(() => game.Tappable("Customer") != null, 60f), "another customer waits");
            var unserved = game.Tappable("Customer");
            int dollars = game.Dollars;
            Assert.True(game.WaitFor(() => unserved == null, 40f), "an unserved customer leaves");
            Assert.Equal(dollars, game.Dollars);
        }

        [Fact]
        public void Job11_AThiefStealsUntilTappedAndGivesPartBack()
        {
            using var game = new Session(thieves: true);
            ConsumablesGM.DollarsCount = 90;
            Assert.True(game.WaitFor(() => game.Tappable("Thief") != null, 300f), "a thief comes");
            var thief = game.Tappable("Thief");
            float depth = ((RectTransform)thief.transform).anchoredPosition.y;
            Assert.True(depth != 0f && Math.Abs(depth) < 50f, "the thief walks at a random depth on its road");
            Assert.True(game.WaitFor(() => game.Text("GoldFlash") == "Thief!", 2f), "the counter flashes");
            game.Player.Wait(3f);
            int stolen = int.Parse(game.Text(Example.Player.Path(thief) + "/Dialog/Text").Split(' ')[0]);
            int before = game.Dollars;
            Assert.Equal(90 - stolen, before);
            Assert.InRange(stolen, 1, 36);
            var screen = game.Do("click " + Example.Player.Path(thief), "wait 0.1");
            Assert.Equal(before + stolen / 2, game.Dollars);
            Assert.Contains("(sound) Thief caught", screen);
        }
        [Fact]
        public void Job12_ManagersWorkingWhileTheGameWasShutEarnAnOfflineRewardTogether()
        {
            using var first = new Session();
            ConsumablesGM.DollarsCount = 650;
            first.Do("click ManagersButton", "wait 1", "click ManagerRow(Clone)/Lock/UnlockButton", "wait 0.2", "click ManagerRow(Clone)/AssignButton", "wait 1",
                "click ManagersCloseButton", "wait 1", "click NextButton", "wait 1", "click UnlockForDollars", "wait 1",
                "click ManagersButton", "wait 1", "click ManagerRow(Clone)#2/Lock/UnlockButton", "wait 0.2", "click ManagerRow(Clone)#2/AssignButton", "wait 1");

            using var game = first.Restart(() => Session.SaveLogoutTime(System.DateTime.Now.AddSeconds(-30)));
            var screen = game.Do("wait 1");
            Assert.Contains("Game/OfflinePopup/Title: While you were away", screen);
            int reward = int.Parse(game.Text("OfflinePopup/Dollars"));
            Assert.InRange(reward, 155, 210);
            Assert.InRange(int.Parse(game.Text("HappinessCounter/Count")), 21, 28);
            screen = game.Do("click CollectButton", "wait 1");
            Assert.True(game.Dollars >= reward);
            Assert.DoesNotContain("OfflinePopup", screen);
        }

        [Fact]
        public void Job13_BoostPacksSwapGemsForDollarsAndPulseWhenGemsAreShort()
        {
            using var game = new Session();
            var screen = game.Do("click BoostsButton", "wait 1");
            Assert.Contains("Pack1/Dollars: 100", screen);
            Assert.Contains("Pack4/Gems: 50", screen);
            screen = game.Do("click Pack1", "wait 0.1");
            Assert.Contains("GemsCounter/Count: 0 (x", screen);
            Assert.Contains("[Game/BoostsStore/Panel/Pack1] \"Buy\" (x0.", screen);
            Assert.Equal(0, game.Dollars);

            ConsumablesGM.GemsCount = 12;
            screen = game.Do("wait 1", "click Pack2");
            Assert.Equal(250, game.Dollars);
            Assert.Equal(2, game.Gems);
            Assert.Contains("(sound) Upgrade", screen);
            Assert.DoesNotContain("BoostsStore", game.Do("click BoostsCloseButton", "wait 1"));
        }

        [Fact]
        public void Job14_GemPacksShowStorePricesAndAnUnpaidPurchaseAddsNoGems()
        {
            using var game = new Session();
            var screen = game.Do("click GemsButton", "wait 1");
            Assert.Contains("SmallGemPack/Gems: 50", screen);
            Assert.Contains("SmallGemPack/Price: 0.99USD", screen);
            Assert.Contains("BigGemPack/Price: 7.99USD", screen);
            game.Do("click MiddleGemPack", "wait 0.1");
            Assert.Contains("Store: purchase of gems_middle answered unpaid", game.Output);
            Assert.Equal(0, game.Gems);
            game.Do("click RestoreButton", "wait 0.1");
            Assert.Contains("Store: restore found no purchases", game.Output);
            Assert.Equal(0, game.Gems);
        }

        [Fact]
        public void Job15_ARewardedVideoMutesTheMusicFreezesTimeAndPaysGems()
        {
            using var game = new Session();
            var screen = game.Do("click GemsButton", "wait 1");
            Assert.Contains("[Game/GemStore/Panel/WatchVideoButton] \"Watch video\"\n", screen);
            Assert.Contains("WatchVideoButton/Gems: 10", screen);
            screen = game.Do("click WatchVideoButton", "wait 0.1");
            Assert.Contains("Ad: rewarded video rewarded shown", game.Output);
            Assert.DoesNotContain("(sound)", screen);
            Assert.Contains("WatchVideoButton] \"Watch video\" (disabled)", screen);
            Assert.Equal(0f, Time.timeScale);
            float frozen = Time.time;
            game.Do("wait 2.5");
            Assert.Equal(frozen, Time.time, 2);
            screen = game.Do("wait 1");
            Assert.Contains("Ad: rewarded video rewarded hidden", game.Output);
            Assert.Equal(10, game.Gems);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("(sound) Menu tune", screen);
        }

        [Fact]
        public void Job16_AnAdOfferMakesOneUpgradeFreeForAVideoUntilItIsWithdrawn()
        {
            using var game = new Session();
            game.Player.Wait(121f);
            var screen = game.Do("click UpgradesButton", "wait 1");
            var offer = System.Text.RegularExpressions.Regex.Match(screen, "(UpgradeRow\\(Clone\\)[#0-9]*)/Cost: Free");
            Assert.True(offer.Success, "one upgrade is offered for a video");
            var row = offer.Groups[1].Value;
            Assert.Matches(System.Text.RegularExpressions.Regex.Escape(row) + "/UpgradeButton\\] \"Watch Ads\" \\(x1\\.", game.Do("wait 0.1"));
            var stars = int.Parse(game.Text(row + "/Stars").Split(' ')[0]);
            screen = game.Do("click " + row + "/UpgradeButton", "click " + row + "/UpgradeButton", "wait 4");
            Assert.Contains("Ad: rewarded video rewarded shown", game.Output);
            Assert.Equal($"{stars + 1} stars", game.Text(row + "/Stars"));
            Assert.DoesNotContain("Cost: Free", screen);
            Assert.Equal(0, game.Gems);

            game.Player.Wait(121f);
            Assert.Contains("Cost: Free", game.Screen);
            game.Player.Wait(60f);
            Assert.DoesNotContain("Cost: Free", game.Screen);
        }

        [Fact]
        public void Job17_BannerAndInterstitialAdsShowAndHide()
        {
            using var game = new Session();
            game.Do("click GemsButton", "wait 1", "click ShowBannerButton", "click HideBannerButton", "click InterstitialButton", "click InterstitialButton");
            Assert.Contains("Ad: banner banner shown\nAd: banner banner hidden\nAd: interstitial interstitial shown\nAd: interstitial interstitial hidden", game.Output);
        }

        [Fact]
        public void Job18_DailyFoodieShowsStarsFromHappinessAndAPopupOnNewStars()
        {
            using var game = new Session();
            var screen = game.Do("click FoodieButton", "wait 1");
            Assert.Contains("DailyFoodie/Panel/Row0/PointsLeft: 10 points left", screen);
            Assert.Contains("DailyFoodie/Panel/Row0/Stars: 1 stars", screen);
            Assert.Contains("DailyFoodie/Panel/Row1/Lock: Locked", screen);
            Assert.DoesNotContain("FoodiePopup", screen);

            ConsumablesGM.SetHappinessCount(0, 12);
            screen = game.Do("wait 1");
            Assert.Contains("DailyFoodie/Panel/Row0/Stars: 1.5 stars", screen);
            Assert.Contains("DailyFoodie/Panel/Row0/PointsLeft: 3 points left", screen);
            Assert.Contains("Game/FoodiePopup/Name: Burger Barn", screen);
            Assert.Contains("Game/FoodiePopup/Stars: 1.5 stars", screen);
            Assert.DoesNotContain("FoodiePopup", game.Do("click HideButton", "wait 1"));
        }

        [Fact]
        public void Job19_EachRestaurantHasItsMusicAndTheStoresTheirsWithSounds()
        {
            using var game = new Session();
            var screen = game.Do("click UpgradesButton", "wait 1");
            Assert.Contains("(sound) Menu tune at volume 1.00", screen);
            Assert.DoesNotContain("Burger Barn tune", screen);
            screen = game.Do("click UpgradesCloseButton");
            Assert.Contains("(sound) Click", screen);
            screen = game.Do("wait 1");
            Assert.Contains("(sound) Burger Barn tune at volume 1.00", screen);
            Assert.DoesNotContain("Menu tune", screen);
            ConsumablesGM.DollarsCount = 300;
            screen = game.Do("click NextButton", "wait 1", "click UnlockForDollars", "wait 1");
            Assert.Contains("(sound) Pizza Palace tune at volume 1.00", screen);
            Assert.DoesNotContain("Burger Barn tune", screen);
        }

        [Fact]
        public void Job20_ResetSaveWipesTheSavesAndReloadsTheGame()
        {
            using var game = new Session();
            ConsumablesGM.DollarsCount = 300;
            game.Do("click NextButton", "wait 1", "click UnlockForDollars", "wait 1", "click PrevButton", "wait 1");
            var screen = game.Do("click ResetSaveButton", "wait 1");
            Assert.Equal(0, game.Dollars);
            Assert.Equal("Burger Barn", game.Text("HUD/RestaurantName"));
            screen = game.Do("click NextButton", "wait 1");
            Assert.Contains("Locked restaurant", screen);
            Assert.DoesNotContain("1isEnabled", System.IO.File.ReadAllText(game.Prefs));
        }

        [Fact]
        public void Job21_EachMenuToggleOpensItsBackgroundAndClosesTheOthers()
        {
            using var game = new Session();
            Assert.Contains("Toggles/UpgradesBg: Upgrades background", game.Do("click ToggleUpgrades"));
            var screen = game.Do("click ToggleManagers");
            Assert.Contains("Toggles/ManagersBg: Managers background", screen);
            Assert.DoesNotContain("UpgradesBg", screen);
            Assert.DoesNotContain("Bg:", game.Do("click ToggleManagers"));
        }
        [Fact]
        public void Job22_WebRequestHelpersDeliverTheResponseAndCancelOnDispose()
        {
            var delivered = new TestWebRequest();
            WebResponse response = null;
            bool completed = false;
            delivered.GetResponseAsObservable().Subscribe(r => response = r, () => completed = true);
            delivered.Answer();
            Assert.Same(delivered.Response, response);
            Assert.True(completed);
            Assert.False(delivered.Aborted);

            var cancelled = new TestWebRequest();
            var subscription = cancelled.GetResponseAsObservable().Subscribe(r => response = null);
            subscription.Dispose();
            Assert.True(cancelled.Aborted);
            cancelled.Answer();
            Assert.NotNull(response);
        }
    }
}
