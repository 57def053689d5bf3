using System.Linq;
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
            Assert.DoesNotContain("NextButton", screen);
            Assert.Contains("[Game/HUD/PrevButton]", screen);
            Assert.DoesNotContain("Burger Barn tune", screen);

            screen = game.Do("swipe left");
            Assert.Contains("RightNotice/Text: No restaurant to the right", screen);
            Assert.Equal("Pizza Palace", game.Text("HUD/RestaurantName"));

            screen = game.Do("swipe right", "wait 1");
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

            ConsumablesGM.DollarsCount = 350;
            var screen = first.Do("wait 1");
            Assert.Contains("[Game/Restaurant2/Lock/UnlockForDollars] \"300\"\n", screen);
            Assert.Contains("[Game/Restaurant2/Lock/UnlockForGems] \"10\" (disabled)", screen);
            screen = first.Do("click UnlockForDollars", "wait 1");
            Assert.DoesNotContain("Locked restaurant", screen);
            Assert.Equal(50, first.Dollars);
            Assert.Contains("(sound) Pizza Palace tune", screen);
            Assert.True(first.WaitFor(() => first.Screen.Contains("Restaurant2/Floor/Road"), 30f), "customers come");

            using var game = first.Restart();
            screen = game.Do("click NextButton", "wait 1");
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
            screen = first.Do("click ManagerRow(Clone)/UpgradeButton", "wait 0.2");
            Assert.Equal(300, first.Dollars);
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
            Assert.Equal(49, game.Dollars);
            Assert.Contains("[Game/ManagerStore/Panel/Content/ManagerRow(Clone)/UnassignButton]", screen);
            Assert.Matches("ManagerRow\\(Clone\\)/TimeLeft: 00:01:0[0-9]", screen);
            Assert.Contains("Game/HUD/ManagerIcon/Portrait <Anna>", screen);
            Assert.Contains("[Game/ManagerStore/Panel/Content/ManagerRow(Clone)#2/AssignButton] \"Assign\" (disabled)", screen);
            Assert.True(game.WaitFor(() => game.Screen.Contains("ManagerIcon/Portrait/EyesClosed"), 5f), "the portrait blinks");
            Assert.True(game.WaitFor(() => game.Dollars > 49, 60f), "the manager serves customers");

            screen = game.Do("click UnassignButton", "wait 0.2");
            Assert.DoesNotContain("ManagerIcon", screen);
            Assert.Contains("ManagerRow(Clone)/TimeLeft: 00:00:00", screen);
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
            Assert.True(game.WaitFor(() => !game.Screen.Contains("Customer"), 120f), "unserved customers leave");
        }

        [Fact]
        public void Job11_AThiefStealsUntilTappedAndGivesPartBack()
        {
            using var game = new Session();
            ConsumablesGM.DollarsCount = 2000;
            Assert.True(game.WaitFor(() => game.Tappable("Thief") != null, 120f), "a thief comes");
            var thief = game.Tappable("Thief");
            Assert.True(game.WaitFor(() => game.Text("GoldFlash") == "Thief!", 2f), "the counter flashes");
            game.Player.Wait(3f);
            Assert.Contains(Example.Player.Path(thief) + "/Dialog/Text:", game.Screen);
            int before = game.Dollars;
            Assert.True(before < 2000);
            var screen = game.Do("click " + Example.Player.Path(thief), "wait 0.1");
            Assert.True(game.Dollars > before);
            Assert.Contains("(sound) Thief caught", screen);
        }
    }
}
