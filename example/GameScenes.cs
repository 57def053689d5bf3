/*
 * Builds the main menu and game scenes in code and registers each builder under its scene name.
 * The main menu only names the scene to load next; the game scene is assembled from shared
 * templates, a set of services, three restaurants, two managers, a HUD, five stores and several
 * popups. Each root is kept inactive while components are added and their fields are set by name,
 * then switched on, so the components start with their references already filled. BuildAssets must
 * run before any restaurant or store is built, because those reuse its templates.
 * GlobalGameManager is wired last, from a table of field names and the objects built earlier.
 */
using System;
using System.Collections.Generic;
using Ads;
using AdsReward;
using Assets;
using Assets.BusinessTycoon.Scripts;
using Assets.Scripts;
using Assets.Scripts.NPC;
using Assets.Scripts.NPC.NPCFabricAddon;
using Assets.Scripts.Tools;
using Audio;
using DailyFoodiy;
using DG.Tweening;
using Effects;
using IAP;
using MainMenu;
using NPC;
using OfflineReward;
using Scripts;
using Store;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Example.SceneKit;

namespace Example
{
    /// <summary>
    /// The two scenes, built in code as Unity's loader would build them: objects made inactive,
    /// their serialized fields set, then activated. Art and clips are blank placeholders; names,
    /// phrases and prices are the scene's data.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// Maps each scene name to the method that builds it; loading "MainMenu" or "Game" runs
        /// BuildMainMenu or BuildGame.
        /// </summary>
        public static void Register()
        {
            SceneManager.RegisterScene("MainMenu", BuildMainMenu);
            SceneManager.RegisterScene("Game", BuildGame);
        }

        /// <summary>
        /// The menu holds only a title and a MainMenuManager whose gameSceneName is "Game", the
        /// same name Register uses for BuildGame.
        /// </summary>
        private static void BuildMainMenu()
        {
            var root = new GameObject("MainMenu", typeof(RectTransform));
            // The root stays inactive until the field below is set, so Unity does not run the
            // manager's Awake or OnEnable before gameSceneName holds "Game".
            root.SetActive(false);
            Text("Title", root.transform, "Loading...");
            Add<MainMenuManager>(root, "gameSceneName", "Game");
            root.SetActive(true);
        }

        // Assets live outside the scenes, as a project's prefabs and asset files do.
        private static GameObject _assets;
        /// <summary>
        /// Templates built once by BuildAssets and reused by every later build of the game scene:
        /// the two NPC kinds, the music source, the two store rows and the three fly-up effects.
        /// </summary>
        private static GameObject _customer, _thief, _music, _upgradeRow, _managerRow, _happinessFly, _dollarFly, _gemFly;
        /// <summary>
        /// The three purchasable gem packs, ordered small, middle, big; IAPManager gets a copy of
        /// this array as its list.
        /// </summary>
        private static ConsumbaleIAP[] _gemPacks;
        /// <summary>
        /// The rewarded-video payout: 10 hard currency, matching the 10 that the gem store shows
        /// for its ad pack.
        /// </summary>
        private static CustomReward _videoReward;

        /// <summary>
        /// Creates the shared templates under one hidden "Assets" object. The early return means a
        /// second load of the game scene reuses the objects from the first load.
        /// </summary>
        private static void BuildAssets()
        {
            if (_assets != null) return;
            _assets = new GameObject("Assets");
            // Kept inactive so the template NPCs, rows and effects stay inactive in the hierarchy
            // and their behaviours never run as templates.
            _assets.SetActive(false);
            // Survives scene loads, so references held in the static fields stay valid after the
            // game scene is unloaded and loaded again.
            UnityEngine.Object.DontDestroyOnLoad(_assets);
            var parent = _assets.transform;

            // Customer template: wait time 12, a 10f chance of a hard-currency bonus, and a bonus
            // amount between 1 and 5. These customer-only fields are passed as name/value pairs
            // through Npc to Add.
            _customer = Npc<HumanBehaviour>("Customer", parent, 12, "_hardCurrencySprite", Sprite("gem"), "_hardCurrencyBonusChance", 10f,
                "_hardCurrencyAmountCanGive", new Vector2(1, 5));
            var customer = _customer.GetComponent<HumanBehaviour>();
            // The happiness bar, dialog window and food icon are children of the customer, so
            // every clone carries its own copies.
            var bar = Image("HappinessBar", _customer.transform, null, 0, 100);
            var dialog = Ui("Dialog", _customer.transform, 0, 150);
            var food = Image("FoodIcon", _customer.transform, null, 0, 120);
            Set(customer, "_happinessParentGameObject", bar.gameObject);
            Set(customer, "_filledHappinessImage", Image("Fill", bar.transform));
            Set(customer, "_dialogWindowGameObject", dialog);
            Set(customer, "_dialogWindowTextMeshProUgui", Text("Text", dialog.transform, ""));
            // The same Stars object goes into two fields: one takes it as a GameObject, the other
            // as the star manager component.
            var stars = Stars("Stars", _customer.transform);
            Set(customer, "_starManagerGameObject", stars.gameObject);
            Set(customer, "_starManager", stars);
            Set(customer, "foodIcon", food);
            Set(customer, "foodFieldImage", Image("Field", food.transform));

            // Thief template: wait time 8, a steal limit between 20 and 40 percent, and a 50
            // percent refund.
            _thief = Npc<ThiefBehaviour>("Thief", parent, 8, "_moneyStealPercentLimit", new Vector2(20, 40), "_refundMoneyPercent", 50);
            var thief = _thief.GetComponent<ThiefBehaviour>();
            var loot = Image("StolenBar", _thief.transform, null, 0, 100);
            var thiefDialog = Ui("Dialog", _thief.transform, 0, 150);
            Set(thief, "_stealedMoneyParentGameObject", loot.gameObject);
            Set(thief, "_stealedMoneyImage", Image("Fill", loot.transform));
            Set(thief, "_dialogWindowGameObject", thiefDialog);
            Set(thief, "_dialogWindowTextMeshProUgui", Text("Text", thiefDialog.transform, ""));

            // The music template is a bare AudioSource, which AudioPlayer receives as musicPrefab.
            _music = Ui("Sound", parent);
            _music.AddComponent<AudioSource>();

            _upgradeRow = BuildUpgradeRow(parent);
            _managerRow = BuildManagerRow(parent);
            _happinessFly = Fly("HappinessFly", parent, "+happiness");
            _dollarFly = Fly("DollarFly", parent, "+$");
            _gemFly = Fly("GemFly", parent, "+gems");

            // Each pack uses one id for both stores, and GemPack passes that id with a USD price
            // to StoreCatalog. For example, the middle pack gives 150 gems under "gems_middle" at
            // 2.99.
            _gemPacks = new[]
            {
                GemPack(IAPSize.SmallGemPack, 50, "gems_small", 0.99m),
                GemPack(IAPSize.MiddleGemPack, 150, "gems_middle", 2.99m),
                GemPack(IAPSize.BigGemPack, 500, "gems_big", 7.99m),
            };
            // A ScriptableObject made at run time, so no asset file backs this reward.
            _videoReward = ScriptableObject.CreateInstance<CustomReward>();
            _videoReward.Type = Ads.Type.HardCurrency;
            _videoReward.Amount = 10;
        }

        /// <summary>
        /// Shared NPC setup. The type-specific name/value pairs in fields go to Add&lt;T&gt; first;
        /// the common fields set after that give every NPC the same speed range 300 to 400,
        /// stopping bounds 0.3 to 0.7, one to three nearby moves, and a child Animator.
        /// </summary>
        private static GameObject Npc<T>(string name, Transform parent, int waitTime, params object[] fields) where T : Component
        {
            var go = Ui(name, parent, 0, 0, 80, 160);
            var self = go.AddComponent<Image>();
            // The NPC body image ignores raycasts, so taps pass through it to whatever handles
            // them underneath.
            self.raycastTarget = false;
            var animation = Ui("Animation", go.transform);
            animation.AddComponent<Animator>();
            var npc = Add<T>(go, fields);
            Set(npc, "Enabled", true);
            Set(npc, "NpcSpeed", new Vector2(300, 400));
            Set(npc, "NpcTransform", go.transform);
            Set(npc, "_waitTime", waitTime);
            Set(npc, "_stoppingBoundsX", new Vector2(0.3f, 0.7f));
            Set(npc, "_nearbyMovesWhileWaitingCount", new Vector2(1, 3));
            Set(npc, "_nearbyMovesDistancePercentage", new Vector2(0.05f, 0.1f));
            Set(npc, "_animation", animation);
            Set(npc, "_selfImage", self);
            return go;
        }

        /// <summary>
        /// A fly-up effect template: an image and a text child, with the label text given by the
        /// caller.
        /// </summary>
        private static GameObject Fly(string name, Transform parent, string label)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            Text("Label", go.transform, label);
            return go;
        }

        /// <summary>
        /// Creates one gem pack. The chained assignment sets the iOS id to id first and then the
        /// Android id to that same value.
        /// </summary>
        private static ConsumbaleIAP GemPack(IAPSize size, double gems, string id, decimal price)
        {
            var pack = ScriptableObject.CreateInstance<ConsumbaleIAP>();
            pack.IAPSize = size;
            pack.GemCount = gems;
            pack.AndroidId = pack.IOSId = id;
            StoreCatalog.SetPrice(id, price, "USD");
            return pack;
        }

        /// <summary>
        /// Template row cloned by UpgradeStoreContentManager through its _storeItemGameObject
        /// field. Every text starts empty, so the content on each clone comes from whatever fills
        /// the row at run time.
        /// </summary>
        private static GameObject BuildUpgradeRow(Transform parent)
        {
            var row = Ui("UpgradeRow", parent, 0, 0, 900, 140);
            var item = row.AddComponent<UpgradeStoreItem>();
            var perSecond = Ui("PerSecond", row.transform);
            var upgrade = Button("UpgradeButton", row.transform, "Upgrade");
            // The upgrade button starts out non-interactable, and a WatchAds component sits on the
            // same button object.
            upgrade.interactable = false;
            // The lock overlay groups every unlock-state field (chef image, chef name, stars, food
            // name), so one object can cover all of them.
            var lockOverlay = Ui("Lock", row.transform);
            Set(item, "_itemName", Text("Name", row.transform, ""));
            Set(item, "_itemImage", Image("Image", row.transform));
            Set(item, "_itemCostText", Text("Cost", row.transform, ""));
            Set(item, "_moneyPerSecondText", Text("Value", perSecond.transform, ""));
            Set(item, "_starsManager", Stars("Stars", row.transform));
            Set(item, "_upgradePurchaseButton", upgrade);
            Set(item, "_watchAdsEffect", upgrade.gameObject.AddComponent<WatchAds>());
            Set(item, "_lockGameObject", lockOverlay);
            Set(item, "_unlockButtonGameObject", Text("Locked", lockOverlay.transform, "Locked").gameObject);
            Set(item, "_unlockChefImage", Image("ChefImage", lockOverlay.transform));
            Set(item, "_unlockChefName", Text("ChefName", lockOverlay.transform, ""));
            Set(item, "_unlockStarManager", Stars("Stars", lockOverlay.transform));
            Set(item, "_unlockFoodName", Text("FoodName", lockOverlay.transform, ""));
            return row;
        }

        /// <summary>
        /// Manager-store row template, cloned by ManagerStoreContentManager. The progress bar
        /// starts empty and the assign timer shows 00:00:00.
        /// </summary>
        private static GameObject BuildManagerRow(Transform parent)
        {
            var row = Ui("ManagerRow", parent, 0, 0, 900, 140);
            var item = row.AddComponent<ManagerStoreItem>();
            var upgrade = Button("UpgradeButton", row.transform, "Upgrade");
            upgrade.interactable = false;
            var lockOverlay = Ui("Lock", row.transform);
            var progress = Image("Progress", row.transform);
            progress.fillAmount = 0f;
            Set(item, "_progressBarImage", progress);
            Set(item, "_assignedLocationImage", Image("Location", row.transform));
            Set(item, "_starsManager", Stars("Stars", row.transform));
            Set(item, "_managerNameMeshProUgui", Text("Name", row.transform, ""));
            Set(item, "_managerUpgradeCostMeshProUgui", Text("UpgradeCost", row.transform, ""));
            Set(item, "_managerAssignCostMeshProUgui", Text("AssignCost", row.transform, ""));
            Set(item, "_assignTimeLeftMeshProUgui", Text("TimeLeft", row.transform, "00:00:00"));
            Set(item, "_unlockPriceText", Text("UnlockPrice", lockOverlay.transform, ""));
            Set(item, "_lockGameObject", lockOverlay);
            // Assign starts non-interactable like Upgrade; Unassign and Unlock are left
            // interactable.
            var assign = Button("AssignButton", row.transform, "Assign");
            assign.interactable = false;
            Set(item, "_assignButton", assign);
            Set(item, "_unassignButton", Button("UnassignButton", row.transform, "Unassign"));
            Set(item, "_upgradeButton", upgrade);
            Set(item, "_unlockButton", Button("UnlockButton", lockOverlay.transform, "Unlock"));
            Set(item, "_watchAdsEffect", upgrade.gameObject.AddComponent<WatchAds>());
            // Each row gets its own portrait through Avatar, the same builder the HUD uses for the
            // active manager's portrait.
            Set(item, "Avatar_", Avatar(row.transform));
            return row;
        }

        /// <summary>
        /// Builds a portrait image and places every facial part image as a child of it, so the
        /// parts move and hide together with the portrait.
        /// </summary>
        private static ManagerStoreItem.Avatar Avatar(Transform parent)
        {
            var main = Image("Portrait", parent);
            var t = main.transform;
            return new ManagerStoreItem.Avatar
            {
                MainImage = main, EyeOpen = Image("Eyes", t), EyeClose = Image("EyesClosed", t), MouthOpen = Image("Mouth", t),
                MouthClose = Image("MouthClosed", t), Brows = Image("Brows", t), Moustache = Image("Moustache", t), Glass = Image("Glasses", t),
            };
        }

        /// <summary>
        /// Collects what BuildRestaurant makes for one restaurant. Items holds the chef first and
        /// then one entry per dish; Foods holds one name and sprite per dish.
        /// </summary>
        private class Restaurant
        {
            public RestaurantGM Gm;
            public Canvas Canvas;
            public List<ItemManager> Items = new List<ItemManager>();
            public List<GlobalGameManager.FoodNameAndSprite> Foods = new List<GlobalGameManager.FoodNameAndSprite>();
        }

        /// <summary>
        /// The services and the scene root are both built inactive and switched on only at the end,
        /// services first. That way AudioPlayer, ads, IAP and offline reward are active before any
        /// game object starts, and every field is set before either starts.
        /// </summary>
        private static void BuildGame()
        {
            BuildAssets();

            var services = new GameObject("Services");
            services.SetActive(false);
            var audioObject = new GameObject("AudioPlayer");
            audioObject.transform.SetParent(services.transform);
            // The three restaurant tunes are listed in the same order as the restaurants array:
            // Burger Barn, Pizza Palace, Taco Town.
            var audio = Add<AudioPlayer>(audioObject, "fadeDuration", 0.5f, "minValueVolume", 0f, "maxValueVolume", 1f, "musicPrefab", _music,
                "bgSoundListForRestaurantAC", new List<AudioPlayer.SoundParameters> { Tune("Burger Barn tune"), Tune("Pizza Palace tune"), Tune("Taco Town tune") },
                "bgSoundForMenuAC", Tune("Menu tune"), "sfxSoundCurrency", Sfx("Coins"), "sfxSoundCatchThief", Sfx("Thief caught"),
                "sfxSoundTapCustomer", Sfx("Served"), "sfxSoundButtons", Sfx("Click"), "sfxSoundUpgrade", Sfx("Upgrade"));
            // One settings object serves as both the Android and the iOS settings.
            var adSettings = new AdsSettings { AppId = "app", BannerId = "banner", InterstitialId = "interstitial", RewardVideoId = "rewarded" };
            var ads = Add<AdMobManager>(services, "AndroidSettings", adSettings, "IOSSettings", adSettings, "_customReward", _videoReward, "_audioPlayer", audioObject);
            var iap = services.AddComponent<IAPManager>();
            iap.ConsumbaleIAPList = new List<ConsumbaleIAP>(_gemPacks);
            services.AddComponent<OfflineRewardManager>();

            var root = new GameObject("Game", typeof(RectTransform));
            root.SetActive(false);
            var game = root.transform;
            Add<CustomInvoke>(Ui("CustomInvoke", game));
            var manager = Ui("GameManager", game);
            var ggm = manager.AddComponent<GlobalGameManager>();
            // Looks up AudioPlayer.Instance when a button is clicked, not while the scene is
            // built, so the instance only has to exist by the time of the click.
            void Click() => AudioPlayer.Instance.PlaySFXButtons();

            // Restaurants, each with its chef, two dishes and its customers' floor; each unlocks next to a purchased one.
            var restaurants = new[]
            {
                BuildRestaurant(game, ggm, 0, "Burger Barn", true, 0, 0, new[] { ("Burger", "burger", 10f), ("Fries", "fries", 15f) }),
                BuildRestaurant(game, ggm, 1, "Pizza Palace", false, 300, 10, new[] { ("Pizza", "pizza", 20f), ("Pasta", "pasta", 30f) }),
                BuildRestaurant(game, ggm, 2, "Taco Town", false, 1000, 30, new[] { ("Taco", "taco", 30f), ("Nachos", "nachos", 45f) }),
            };
            // Flattens every restaurant's items for RewardGenerator: a chef plus two dishes for
            // each of three restaurants gives nine.
            var allItems = new List<ItemManager>();
            foreach (var r in restaurants) allItems.AddRange(r.Items);

            var managers = new[] { BuildManager(game, "Anna", restaurants), BuildManager(game, "Boris", restaurants) };

            // The HUD: counters, name, portrait, splash, arrows, notices, menu.
            var hud = Ui("HUD", game).transform;
            // Currency counters sit at x 0, 300 and -300. Only the dollar and gem counters'
            // animations are kept; the happiness counter's return value is dropped.
            var dollars = Counter(hud, "Dollars", 0, out var dollarsIcon, out var dollarsText);
            var gems = Counter(hud, "Gems", 300, out var gemsIcon, out var gemsText);
            Counter(hud, "Happiness", -300, out var happinessIcon, out var happinessText);
            var consumables = Add<ConsumablesGM>(manager, "_dollarsCountText", dollarsText, "_gemsCountText", gemsText, "_happinessCountText", happinessText);
            var goldFlash = Text("GoldFlash", hud, "Thief!", 0, 850);
            // The thief warning starts fully transparent; the gold-decrease settings set later
            // pass this text together with a red alarm color.
            goldFlash.color = new Color(1f, 1f, 1f, 0f);
            var nameBg = Image("RestaurantNameBg", hud, Sprite("Name banner"), 0, 800);
            var restaurantName = Text("RestaurantName", hud, "", 0, 800);
            var portraitBg = Ui("ManagerIcon", hud, -400, 800);
            var portrait = Avatar(portraitBg.transform);
            var splash = Image("Splash", hud);
            splash.enabled = false;
            // The splash image starts disabled and fully transparent, and SplashScreen is given a
            // duration of 1.
            splash.color = new Color(0f, 0f, 0f, 0f);
            Add<SplashScreen>(splash.gameObject, "duration", 1f);
            var leftNotice = Notice(hud, "LeftNotice", "No restaurant to the left");
            var rightNotice = Notice(hud, "RightNotice", "No restaurant to the right");
            // The arrows call MovePrevious or MoveNextSubScene on GlobalGameManager and then play
            // the click sound.
            var prev = Button("PrevButton", hud, "<", () => { ggm.MovePrevious(); Click(); }, -450, 0);
            var next = Button("NextButton", hud, ">", () => { ggm.MoveNextSubScene(); Click(); }, 450, 0);
            Add<Swipe>(Ui("SwipeArea", hud, 0, 0, 1000, 600), "swipeStep", 100f);
            Add<Fps>(manager, "_fpsMeterText", Text("Fps", hud, "", 450, 900));
            Button("ResetSaveButton", hud, "Reset save", () => ggm.ResetSave(), 450, -900);
            // These animations play on the dollar and gem counters when there is not enough of
            // that currency.
            Add<VisualEffectsManager>(manager, "_notEnoughSoftCurrency", dollars, "_notEnoughHardCurrency", gems);

            // The five stores, each a canvas with a sliding panel.
            var menu = Ui("Menu", hud, 0, -800).transform;
            // Each Store call returns a disabled canvas and hands back its sliding panel through
            // out.
            var upgradeStore = Store(game, "UpgradeStore", out var upgradePanel);
            var managerStore = Store(game, "ManagerStore", out var managerPanel);
            var boostsStore = Store(game, "BoostsStore", out var boostsPanel);
            var gemStore = Store(game, "GemStore", out var gemPanel);
            var foodieStore = Store(game, "DailyFoodie", out var foodiePanel);
            // The order Upgrades, Managers, Boosts, Gems, Daily Foodie is relied on below: indices
            // 0 to 4 of openButtons and closeButtons are matched to each store's fields in the
            // final table.
            var openButtons = new List<Button>
            {
                Button("UpgradesButton", menu, "Upgrades", () => { ggm.EnableUpgradePanel(); ggm.PlayMusicForMenu(); Click(); }),
                Button("ManagersButton", menu, "Managers", () => { ggm.EnableManagerPanel(); ggm.PlayMusicForMenu(); Click(); }),
                Button("BoostsButton", menu, "Boosts", () => { ggm.EnableStorePanel(); ggm.PlayMusicForMenu(); Click(); }),
                Button("GemsButton", menu, "Gems", () => { ggm.EnableGemPanel(); ggm.PlayMusicForMenu(); Click(); }),
                Button("FoodieButton", menu, "Daily Foodie", () => { ggm.EnableDailyFoodiePanel(); ggm.PlayMusicForMenu(); Click(); }),
            };
            // Every close button does the same thing: hide all stores, stop the menu music, play a
            // click.
            Button CloseButton(string name) => Button(name, menu, "Close", () => { ggm.DisableAllStoresAndOffMenuMusic(); Click(); });
            var closeButtons = new[] { CloseButton("UpgradesCloseButton"), CloseButton("ManagersCloseButton"), CloseButton("BoostsCloseButton"), CloseButton("GemsCloseButton"), CloseButton("FoodieCloseButton") };
            // Close buttons start hidden while the open buttons show.
            foreach (var b in closeButtons) b.gameObject.SetActive(false);
            var upgradesLocked = Text("UpgradesLocked", menu, "Locked").gameObject;
            var managersLocked = Text("ManagersLocked", menu, "Locked").gameObject;

            var upgradeContent = Ui("Content", upgradePanel.transform);
            // Upgrade rows are cloned from _upgradeRow under the content object, starting at 0
            // with -150 between rows.
            var storeContent = Add<UpgradeStoreContentManager>(upgradeContent, "_targetParenTransform", upgradeContent.transform,
                "_storeItemGameObject", _upgradeRow, "_firstItemPosition", 0f, "_verticalOffset", -150f);
            var managerContent = Ui("Content", managerPanel.transform);
            // Manager rows are also spaced -150 apart, and the content grows by 150 for each row.
            var managerContentManager = Add<ManagerStoreContentManager>(managerContent, "_contentRectTransform", managerContent.transform,
                "_targetParenTransform", managerContent.transform, "_storeItemGameObject", _managerRow, "_verticalOffset", -150f, "_expandPerItem", 150f);

            var boosts = boostsPanel.AddComponent<DefaultStore>();
            // Four boost packs trade gems for dollars: 5 for 100, 10 for 250, 25 for 700 and 50
            // for 1500. Each pack is stored in the field _pack1 to _pack4.
            for (int i = 1; i <= 4; i++)
            {
                // Copies the loop variable. A C# for loop shares one variable across all
                // iterations, so without this copy every lambda would see i after the loop ends,
                // which is 5.
                int pack = i;
                var button = Button("Pack" + i, boostsPanel.transform, "Buy", () => boosts.BuySoftCurrencyForHardCurrency(pack), 0, -150 * i);
                Set(boosts, "_pack" + i, new CurrencyText
                {
                    Button = button.gameObject, Soft = Text("Dollars", button.transform, ""), Hard = Text("Gems", button.transform, ""),
                    HardCurrencyAmount = new[] { 5, 10, 25, 50 }[i - 1], SoftCurrencyAmount = new[] { 100, 250, 700, 1500 }[i - 1],
                });
            }

            var video = Button("WatchVideoButton", gemPanel.transform, "Watch video", () => AdMobManager.Instance.ShowRewardVideo(true));
            Add<AdsChecker>(video.gameObject, "_button", video);
            // Alternating field names and values for GemStore. It starts with the 10 gem ad pack
            // and its text, and the loop below adds each paid pack's pair of texts.
            var gemTexts = new List<object> { "_adsPackGemAmount", 10f, "_adsPackGemText", Text("Gems", video.transform, "") };
            foreach (var (size, name) in new[] { (IAPSize.SmallGemPack, "Small"), (IAPSize.MiddleGemPack, "Middle"), (IAPSize.BigGemPack, "Big") })
            {
                var buy = Button(name + "GemPack", gemPanel.transform, "Buy");
                Add<IAPController>(buy.gameObject, "_button", buy, "_iapType", IAPType.Consumbale, "_iapSize", size);
                // The field name comes from the pack name in lower case: for "Small" this gives
                // _smallPackGemText and _smallPackPriceText.
                gemTexts.AddRange(new object[] { $"_{name.ToLower()}PackGemText", Text("Gems", buy.transform, ""), $"_{name.ToLower()}PackPriceText", Text("Price", buy.transform, "") });
            }
            Add<GemStore>(gemPanel, gemTexts.ToArray());
            Button("ShowBannerButton", gemPanel.transform, "Show banner", () => AdMobManager.Instance.ShowBanner());
            Button("HideBannerButton", gemPanel.transform, "Hide banner", () => AdMobManager.Instance.HideBanner());
            Button("InterstitialButton", gemPanel.transform, "Interstitial", () => AdMobManager.Instance.ShowInterstitial());
            // Test buttons that call the ad and purchase services directly through their static
            // Instance.
            Button("RestoreButton", gemPanel.transform, "Restore purchases", () => IAPManager.Instance.RestorePurchases());

            // Daily Foodie: a row per restaurant, and the popup when a restaurant gains stars.
            for (int i = 0; i < restaurants.Length; i++)
            {
                var row = Ui("Row" + i, foodiePanel.transform, 0, -150 * i);
                Add<DailyFoodieItem>(row, "_targetRestaurantGM", restaurants[i].Gm, "_maxLevel", 5f, "_happinessOnLevel", 10f, "_happinessOnLevelMultiplier", 1f,
                    "_name", Text("Name", row.transform, ""), "_happinessLeftForNextLevel", Text("PointsLeft", row.transform, ""),
                    "_starManager", Stars("Stars", row.transform), "_lockForeground", Text("Lock", row.transform, "Locked").gameObject);
            }
            // Popups start hidden and do not take clicks; the component on each popup gets its
            // CanvasGroup as _root.
            var foodiePopup = Popup(game, "FoodiePopup");
            var foodie = Add<DailyFoodiyPopUp>(foodiePopup.gameObject, "_root", foodiePopup, "_restName", Text("Name", foodiePopup.transform, ""),
                "_stars", Stars("Stars", foodiePopup.transform));
            // Captures the DailyFoodiyPopUp component built just above.
            Button("HideButton", foodiePopup.transform, "OK", () => foodie.Hide());

            var offlinePopup = Popup(game, "OfflinePopup");
            Text("Title", offlinePopup.transform, "While you were away");
            Add<OfflineRewardPopUp>(offlinePopup.gameObject, "_root", offlinePopup, "_softCurrencyText", Text("Dollars", offlinePopup.transform, ""),
                "_button", Button("CollectButton", offlinePopup.transform, "Collect"));

            // Menu toggles, each opening its own background.
            var toggles = Ui("Toggles", hud, 0, -700);
            var backgrounds = new List<GameObject>();
            // The order of these names matches the order of the tuple assignment below: Upgrades,
            // Unlocks, Options, Managers, Investors.
            foreach (var name in new[] { "Upgrades", "Unlocks", "Options", "Managers", "Investors" })
            {
                var bg = Text(name + "Bg", toggles.transform, name + " background").gameObject;
                bg.SetActive(false);
                backgrounds.Add(bg);
            }
            var menuManager = Add<MenuManager>(toggles);
            (menuManager.UpgradesBg, menuManager.UnlocksBg, menuManager.OptionsBg, menuManager.ManagersBg, menuManager.InvestorsBg) =
                (backgrounds[0], backgrounds[1], backgrounds[2], backgrounds[3], backgrounds[4]);
            Button("ToggleUpgrades", toggles.transform, "U", menuManager.ToggleUpgradesBg);
            Button("ToggleUnlocks", toggles.transform, "L", menuManager.ToggleUnlocksBg);
            Button("ToggleOptions", toggles.transform, "O", menuManager.ToggleOptionsBg);
            Button("ToggleManagers", toggles.transform, "M", menuManager.ToggleManagersBg);
            Button("ToggleInvestors", toggles.transform, "I", menuManager.ToggleInvestorsBg);

            // RewardGenerator gets every item from all restaurants and both managers.
            Add<RewardGenerator>(manager, "itemManagerList", allItems, "managerBehavioursList", new List<ManagerBehaviour>(managers));

            ggm.GoldDecreaseAnimationSettings_ = new GlobalGameManager.GoldDecreaseAnimationSettings { Duration = 0.25f, Text = goldFlash, AlarmColor = new Color(1f, 0f, 0f), Invisible = 0f };
            ggm.HappinessAnimationSettings_ = new GlobalGameManager.HappinessAnimationSettings { AnimationCurve = Ease.Linear, AnimationSpeed = 600f, DurationOfScale = 0.2f };
            // Only the HUD portrait is set on the existing ManagerAnimationSettings_; the eye,
            // mouth, brow and moustache settings are replaced with new objects.
            ggm.ManagerAnimationSettings_.Avatar_ = portrait;
            ggm.ManagerAnimationSettings_.EyeAnimationSettings_ = new GlobalGameManager.EyeAnimationSettings { MinBlinkingPeriod = 2f, MaxBlinkingPeriod = 4f, MinDurationCloseEye = 0.2f, MaxDurationCloseEye = 0.3f };
            ggm.ManagerAnimationSettings_.MouthAnimationSettings_ = new GlobalGameManager.MouthAnimationSettings { MinSilenceDuration = 1f, MaxSilenceDuration = 3f, MinTalkDuration = 1f, MaxTalkDuration = 2f, MinPeriodChangeIcon = 0.1f, MaxPeriodChangeIcon = 0.2f };
            ggm.ManagerAnimationSettings_.BrowsAnimationSettings_ = new GlobalGameManager.BrowsAnimationSettings { MinAnimationDuration = 1f, MaxAnimationDuration = 2f, Strenght = 0.5f, Vibration = 5, Randomness = 45f, Curve = Ease.Linear };
            ggm.ManagerAnimationSettings_.MoustacheAnimationSettings_ = new GlobalGameManager.MoustacheAnimationSettings { MinAnimationDuration = 1f, MaxAnimationDuration = 2f, Strenght = 0.5f, Vibration = 5, Randomness = 45f, Curve = Ease.Linear };
            // The food list joins every restaurant's dishes in restaurant order: burger, fries,
            // pizza, pasta, taco, nachos.
            foreach (var r in restaurants) ggm.FoodNameAndSpriteList.AddRange(r.Foods);
            ggm.HumanPhrases_.StartTimeDialogs.AddRange(new[] { "Hello!", "I'm hungry" });
            ggm.HumanPhrases_.MiddleTimeDialogs.AddRange(new[] { "Still waiting..." });
            ggm.HumanPhrases_.EndTimeDialogs.AddRange(new[] { "Hurry up!" });
            Set(ggm, "CountOfHumanShowDialog", 3);

            // UpgradeStore and ManagerStore are private types nested in GlobalGameManager, so they
            // are reached by reflection. The lists are built with MakeGenericType so that their
            // element type matches the private fields they are assigned to.
            var upgradeStoreType = typeof(GlobalGameManager).GetNestedType("UpgradeStore", System.Reflection.BindingFlags.NonPublic);
            var localStores = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(upgradeStoreType));
            // One store entry per restaurant, named after the RestaurantGM object (Restaurant1 to
            // Restaurant3). Each holds its own copy of that restaurant's items, chef included.
            foreach (var r in restaurants) localStores.Add(Make(upgradeStoreType, "_name", r.Gm.name, "ItemManagersList", new List<ItemManager>(r.Items)));
            var managerStoreType = typeof(GlobalGameManager).GetNestedType("ManagerStore", System.Reflection.BindingFlags.NonPublic);
            var managerStores = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(managerStoreType));
            // One entry per manager, named after the manager's GameObject; the list field is given
            // the single ManagerBehaviour m.
            foreach (var m in managers) managerStores.Add(Make(managerStoreType, "Name", m.name, "ManagerBehavioursList", m));

            var buttons = new List<Button>(openButtons);
            buttons.AddRange(closeButtons);
            // Wires GlobalGameManager in one pass, field name by field name. _subSceneBorders
            // becomes (0, 2) for three restaurants, the first and last indices the arrows can
            // reach. SoftCurrencyImage and MoneyImage both point at the dollar icon.
            foreach (var (field, value) in new (string, object)[]
            {
                ("ContentParent", hud.gameObject), ("PanelMenuButtonList", buttons), ("_restaurantNameText", restaurantName), ("_bgRestaurantName", nameBg),
                ("HappinessImage", happinessIcon.transform), ("SoftCurrencyImage", dollarsIcon.transform), ("HardCurrencyImage", gemsIcon.transform),
                ("MoneyImage", dollarsIcon.transform), ("HappinessGameObject", _happinessFly), ("SoftCurrencyGameObject", _dollarFly), ("HardCurrencyGameObject", _gemFly),
                ("HappinessScoreText", happinessText.gameObject), ("SoftCurrencyScoreText", dollarsText.gameObject), ("HardCurrencyScoreText", gemsText.gameObject),
                ("_managerIconBG", portraitBg), ("_subSceneBorders", new Tools.Vector2Int(0, restaurants.Length - 1)),
                ("_restaurantsCanvases", Array.ConvertAll(restaurants, r => r.Canvas)), ("_leftButton", prev), ("_rightButton", next),
                ("leftImage", leftNotice), ("rightImage", rightNotice), ("_storeContentManager", storeContent), ("_restaurantGM", Array.ConvertAll(restaurants, r => r.Gm)),
                ("_localStoresManagers", localStores), ("_upgradeStoreCanvas", upgradeStore), ("_localStoreEnableButton", openButtons[0]), ("_localStoreDisableButton", closeButtons[0]),
                ("_upgradeStoreDisableState", upgradesLocked), ("_managerStoreDisableState", managersLocked), ("_managerStoreContentManager", managerContentManager),
                ("_managerStore", managerStores), ("_managersCanvas", managerStore), ("_managerStoreEnableButton", openButtons[1]), ("_managerStoreDisableButton", closeButtons[1]),
                ("_boostsCanvas", boostsStore), ("_boostsStoreEnableButton", openButtons[2]), ("_boostsStoreDisableButton", closeButtons[2]),
                ("_gemsCanvas", gemStore), ("_gemsStoreEnableButton", openButtons[3]), ("_gemsStoreDisableButton", closeButtons[3]),
                ("_dailyfoodieCanvas", foodieStore), ("_dailyfoodieEnableButton", openButtons[4]), ("_dailyfoodieDisableButton", closeButtons[4]),
            })
                Set(ggm, field, value);

            // Services are switched on before the game root, so their components start first.
            services.SetActive(true);
            root.SetActive(true);
        }

        /// <summary>
        /// Background music: the clip loops at full volume, and Clip is given 60f.
        /// </summary>
        private static AudioPlayer.SoundParameters Tune(string name) =>
            new AudioPlayer.SoundParameters { Volume = 1f, Loop = true, AudioClip = new List<AudioClip> { Clip(name, 60f) } };

        /// <summary>
        /// A one-shot effect at full volume, with Loop left at its default and Clip given 1f.
        /// </summary>
        private static AudioPlayer.SoundParameters Sfx(string name) =>
            new AudioPlayer.SoundParameters { Volume = 1f, AudioClip = new List<AudioClip> { Clip(name, 1f) } };

        /// <summary>
        /// HUD counter at height 900 with an icon and a text starting at "0". Its animation scales
        /// to 1.2 and back to 1 over 0.4, blinking twice.
        /// </summary>
        private static NotEnoughCurrencyAnimation Counter(Transform hud, string name, float x, out Image icon, out TextMeshProUGUI text)
        {
            var counter = Ui(name + "Counter", hud, x, 900);
            icon = Image("Icon", counter.transform);
            text = Text("Count", counter.transform, "0");
            return Add<NotEnoughCurrencyAnimation>(counter, "_duration", 0.4f, "_targetScale", 1.2f, "_defaultScale", 1f, "_blinkAmount", 2);
        }

        /// <summary>
        /// A notice that starts invisible through CanvasGroup alpha 0 and is faded by
        /// NextScreenUnavailable over a duration of 1.
        /// </summary>
        private static NextScreenUnavailable Notice(Transform hud, string name, string text)
        {
            var notice = Ui(name, hud);
            var group = notice.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            Text("Text", notice.transform, text);
            return Add<NextScreenUnavailable>(notice, "_notice", group, "_duration", 1f);
        }

        /// <summary>
        /// The canvas starts disabled, and the panel starts at (0, -2000), the same as MovePanel's
        /// hidden position, so it is off screen until it slides to (0, 0) over 0.3.
        /// </summary>
        private static Canvas Store(Transform game, string name, out GameObject panel)
        {
            var store = Ui(name, game);
            var canvas = store.AddComponent<Canvas>();
            canvas.enabled = false;
            panel = Ui("Panel", store.transform, 0, -2000);
            Add<MovePanel>(panel, "_shownPosition", new Vector2(0, 0), "_hiddenPosition", new Vector2(0, -2000), "_duration", 0.3f);
            return canvas;
        }

        /// <summary>
        /// Alpha 0, with interaction and raycast blocking both off, so the popup is invisible and
        /// lets clicks through until something shows it.
        /// </summary>
        private static CanvasGroup Popup(Transform game, string name)
        {
            var group = Ui(name, game).AddComponent<CanvasGroup>();
            group.alpha = 0f;
            group.interactable = group.blocksRaycasts = false;
            return group;
        }

        /// <summary>
        /// Builds one restaurant. Only restaurant 0 starts with its canvas enabled, so the first
        /// one is the only one visible at start. dollars and gems are its unlock costs: 0 and 0 for
        /// the first, 300 and 10 for the second, 1000 and 30 for the third.
        /// </summary>
        private static Restaurant BuildRestaurant(Transform game, GlobalGameManager ggm, int id, string name, bool purchased, int dollars, int gems, (string name, string stringId, float tick)[] dishes)
        {
            var r = new Restaurant();
            var go = Ui("Restaurant" + (id + 1), game, 0, 0, 1000, 600);
            r.Canvas = go.AddComponent<Canvas>();
            r.Canvas.enabled = id == 0;
            var floor = Ui("Floor", go.transform, 0, 0, 1000, 600).transform;
            var roads = new[] { (RectTransform)Ui("Road0", floor, 0, -100, 1000, 100).transform, (RectTransform)Ui("Road1", floor, 0, -250, 1000, 100).transform };
            var kitchen = Ui("Kitchen", go.transform).transform;
            var lockOverlay = Ui("Lock", go.transform);
            Text("Text", lockOverlay.transform, "Locked restaurant");
            r.Gm = go.AddComponent<RestaurantGM>();
            // Renames the component's GameObject to match, so later code that reads Gm.name gets
            // "Restaurant" followed by id + 1.
            r.Gm.name = go.name;

            // The chef is item index 0 at level 1, with base cost 50, no tick value and no item
            // that unlocks it.
            var chef = Item(kitchen, r.Gm, "Chef", "chef" + id, 0, 1f, 50, 0f, 0f, null, 0f);
            r.Items.Add(chef);
            for (int i = 0; i < dishes.Length; i++)
            {
                r.Foods.Add(new GlobalGameManager.FoodNameAndSprite { Name = dishes[i].stringId, Icon = Sprite(dishes[i].name) });
                // The first dish starts at level 1 and later dishes at level 0. Base cost is 20 ×
                // (dish index + 1) × (id + 1): for Pasta in Pizza Palace, 20 × 2 × 2 = 80. Each
                // dish names the chef as its _targetItemManager with an unlock level of 2.
                r.Items.Add(Item(kitchen, r.Gm, dishes[i].name, dishes[i].stringId, i + 1, i == 0 ? 1f : 0f, 20 * (i + 1) * (id + 1), dishes[i].tick, 0.5f, chef, 2f));
            }

            var prefabs = Add<NpcPrefabManager>(go, "_customersPrefabArray", new List<NpcPrefab> { Prefab(_customer) }, "_thievesPrefabArray", new List<NpcPrefab> { Prefab(_thief) });
            // The spawner allows at most 4 NPCs, with a 0.6 customer chance plus 0.05 per chef
            // level and a 0.1 thief chance. It uses the two roads and this restaurant's chef.
            var fabric = Add<NPCFabric>(go, "_maximumBehavioursOnScene", 4, "_humanSpawnChance", 0.6f, "_humanSpawnChancePerChefLevel", 0.05f, "_thiefSpawnChance", 0.1f,
                "_updateRate", 1f, "_randomRoadsArr", roads, "_spawnTarget", floor, "_localGm", r.Gm, "_npcPrefabManager", prefabs, "_chefItemManager", chef);
            // The spawner and each item are added disabled, left to be enabled outside this
            // method.
            fabric.enabled = false;
            foreach (var (field, value) in new (string, object)[]
            {
                ("_restaurantPurchased", purchased), ("RestaurantID", id), ("_restaurantName", name), ("HeadItem", chef),
                ("_itemManagers", r.Items.GetRange(1, dishes.Length)), ("_npcFabric", fabric), ("_restaurantLockGameObject", lockOverlay),
                ("_unlockButtonSoft", Button("UnlockForDollars", lockOverlay.transform, "", () => ggm.UnlockRestaurantButton(true))),
                ("_unlockButtonHard", Button("UnlockForGems", lockOverlay.transform, "", () => ggm.UnlockRestaurantButton(false))),
                ("_chefItemManager", chef), ("RestaurantIconSprite", Sprite(name + " icon")), ("_restaurantCostSoft", dollars), ("_restaurantCostHard", gems),
            })
                Set(r.Gm, field, value);
            return r;
        }

        /// <summary>
        /// Wraps a template for NpcPrefabManager with a spawn chance of 1; each list holds a single
        /// entry.
        /// </summary>
        private static NpcPrefab Prefab(GameObject prefab)
        {
            var npc = new NpcPrefab();
            Set(npc, "CharacterGameObject", prefab);
            Set(npc, "CharacterSpawnChance", 1f);
            return npc;
        }

        /// <summary>
        /// Creates a kitchen item. Cost multiplier 1.5 and maximum level 5 apply to every item. Eat
        /// duration starts at 3 and shrinks by 0.2 per level, and each item gives 2 happiness.
        /// </summary>
        private static ItemManager Item(Transform kitchen, RestaurantGM gm, string name, string stringId, int index, float level, double baseCost, float tick,
            float tickMultiplier, ItemManager unlockedBy, float unlockLevel)
        {
            var item = Add<ItemManager>(Ui(name, kitchen), "Image", Sprite(name), "Name", name, "StringId", stringId, "Index", index,
                "_baseCost", baseCost, "_costMultiplier", 1.5f, "_tickValue", tick, "_tickMultiplierEachLevel", tickMultiplier, "_level", level,
                "_levelPurchaseCount", 1f, "_maxLevel", 5f, "_targetLevelToUnlock", unlockLevel, "_happinessAmount", 2, "_eatDuration", 3f,
                "_eatDurationDecreaseEachLevel", 0.2f, "_happinessMultiplierPerLevel", 1f, "_targetItemManager", unlockedBy, "_restaurantGM", gm);
            item.enabled = false;
            return item;
        }

        /// <summary>
        /// Each manager gets five face emotions from sprites named after it, and every restaurant's
        /// RestaurantGM as _localGm. A manager needs level 1 to be assigned, and an assignment
        /// lasts 60 seconds plus 10 per level.
        /// </summary>
        private static ManagerBehaviour BuildManager(Transform game, string name, Restaurant[] restaurants)
        {
            var go = Ui("Manager" + name, game);
            var animations = go.AddComponent<ManagerAnimations>();
            animations.EyeOpen = Emotion(name + " eyes open");
            animations.EyeClose = Emotion(name + " eyes closed");
            animations.MouthOpen = Emotion(name + " mouth open");
            animations.MouthClose = Emotion(name + " mouth closed");
            animations.Brows = Emotion(name + " brows");
            return Add<ManagerBehaviour>(go, "_managerID", name, "_managerSprite", Sprite(name), "_assignCost", 50d, "_assignCostMult", 1.5f,
                "_assignTimeoutSeconds", 60, "_assignSecondsIncreaseByLevel", 10, "_baseCost", 100f, "_unlockCost", 100d, "_upgradeCostMultiplier", 1.5f,
                "_levelUpgradeValue", 1f, "_maxLevel", 5, "_chanceToFindThief", 0.5f, "_chanceIncreaseEachLevel", 0.1f, "_requiredLevelToAssign", 1f,
                "_actionRefreshDuration", 3f, "_actionRefreshDecreaseByLevel", 0.2f, "_localGm", Array.ConvertAll(restaurants, r => r.Gm));
        }

        /// <summary>
        /// IsUse is set to true on every emotion built here.
        /// </summary>
        private static ManagerAnimations.Emotion Emotion(string sprite) => new ManagerAnimations.Emotion { IsUse = true, Sprite_ = Sprite(sprite) };
    }
}
