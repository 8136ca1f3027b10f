/*
 * Tests of the lobby screens. Each test drives the single GameRun field, finds UI under /Canvas
 * with Scene, reads it through Active and Text, and triggers handlers through OnPointerClick,
 * SendMessage or Program.Deliver. After each trigger the test steps frames and checks
 * CoreManager's state. To show that purchases, names and mission changes survive a restart, two
 * tests dispose the run partway through and open a new GameRun on the same SaveFolder. Stars are
 * only gained by marking the next store purchase as paid with PayNextPurchaseForTest. Dispose
 * clears GAME_SERVER_URL so that the server set by one test does not leak into the next.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lobby's vehicles, profile, daily missions, shop, dialogues, tutorials and intro, on the screens the scene holds.
    /// </summary>
    public class LobbyTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets a fresh
        /// GameRun.
        /// </summary>
        private readonly GameRun _run = new GameRun();

        public void Dispose()
        {
            _run.Dispose();
            // Only the profile test sets the server URL, and clearing it here keeps later tests
            // off that server.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        }

        [Fact]
        public void TheGarageListsABrandsVehiclesAndBuysOneWithStars()
        {
            _run.Start();
            Transform garage = Scene("Lobby/Garage");
            Transform info = Scene("Lobby/Vehicle Information");
            _run.Seconds(2f);

            // The starting vehicle's brand: the owned one is selected, the others are locked.
            List<VehicleSelectionEntry> entries = new List<VehicleSelectionEntry>(garage.GetComponentsInChildren<VehicleSelectionEntry>());
            // The starting vehicle's brand lists exactly these five vehicles, in this order.
            Assert.Equal(new[] { "vhc_SmallDevil_01", "vhc_Ace_01", "vhc_Forward_01", "vhc_Tracer_01", "vhc_Shuriken_01" },
                entries.ConvertAll(e => e.VehicleDataKey));
            Assert.True(Active(entries[0], "Owned Back") && !Active(entries[0], "Lock") && Active(entries[0], "Selected"));
            Assert.True(Active(entries[1], "Lock") && !Active(entries[1], "Owned Back") && !Active(entries[1], "New Icon"));
            Assert.Equal("- Small Devil -", Text(info, "Name Panel/Name"));
            Button ready = garage.GetComponentInChildren<Button>();
            Assert.True(ready.interactable);

            // A locked vehicle shows its information but does not become current, and the game can't be readied.
            entries[3].OnPointerClick(null);
            _run.Run(5);
            Assert.Equal("- Tracer -", Text(info, "Name Panel/Name"));
            Assert.Equal("EPIC", Text(info, "Name Panel/Rarity"));
            Assert.Equal("Vehicle Skill Regeneration +5", Text(info, "Panel/Ability/Ability 1"));
            Assert.False(ready.interactable);
            Assert.Equal("vhc_SmallDevil_01", CoreManager.Instance.CurrentVehicleData.Key);

            // Without stars nothing is bought.
            entries[1].OnPointerClick(null);
            _run.Run(5);
            UIManager.Instance.BuyVehicleByStar();
            Assert.False(CoreManager.Instance.IsOwnedVehicle("vhc_Ace_01"));

            // With stars (a paid purchase) the Ace is bought: stars taken, owned, brand new, current.
            Store.AppStore.PayNextPurchaseForTest("star_300");
            IAPManager.Instance.Purchase("star_300");
            UIManager.Instance.BuyVehicleByStar();
            _run.Run(5);
            // Buying the Ace leaves 330 - 300 = 30 stars, so its price is 300.
            Assert.Equal(330 - 300, CoreManager.Instance.CurrentStar);
            Assert.True(Active(entries[1], "Owned Back") && !Active(entries[1], "Lock") && Active(entries[1], "New Icon"));
            Assert.Equal("vhc_Ace_01", CoreManager.Instance.CurrentVehicleData.Key);
            Assert.True(ready.interactable);

            // Selecting it again marks it touched.
            entries[0].OnPointerClick(null);
            _run.Run(5);
            entries[1].OnPointerClick(null);
            _run.Run(5);
            Assert.False(CoreManager.Instance.IsBrandNewVehicle("vhc_Ace_01"));
            Assert.Empty(_run.Errors);

            string folder = _run.SaveFolder;
            _run.Dispose();
            // A new run on the same save folder must load the owned Ace, the current vehicle and
            // the 30 stars.
            using (GameRun again = new GameRun(folder))
            {
                again.Start();
                Assert.True(CoreManager.Instance.IsOwnedVehicle("vhc_Ace_01"));
                Assert.Equal("vhc_Ace_01", CoreManager.Instance.CurrentVehicleData.Key);
                Assert.Equal(30, CoreManager.Instance.CurrentStar);
                Assert.Empty(again.Errors);
            }
        }

        [Fact]
        public void TheProfileRegistersANameAndDailyMissionsPayTheirRewardOnce()
        {
            using (GameServer server = new GameServer(GameServer.FreePort()))
            {
                // The URL is set before Start, so the run talks to this local server.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
                _run.Start();
                Transform userName = Scene("Lobby/User Name");
                Transform status = Scene("Lobby/User Status");
                Transform mission = Scene("Lobby/Viewer Mission");
                Transform money = Scene("Lobby/Money Panel");
                _run.Seconds(1f);

                // A new user is asked for a name; an empty one is refused.
                Assert.True(userName.FindChild("Panel").gameObject.activeSelf);
                // No name has been entered yet, so registering is refused and the behaviour stays
                // undone.
                userName.SendMessage("RegisterUserID");
                Assert.False(CoreManager.Instance.IsDoneUserBehaviour(Common.UserBehaviourCheckType.RegisterUserName));

                userName.SendMessage("OnValueChanged", "Streamer");
                userName.SendMessage("RegisterUserID");
                // Registration waits on a reply from the server rather than on frames. Each frame
                // therefore also sleeps 5 ms, for up to 600 frames, which gives about three
                // seconds of real time.
                for (int i = 0; i < 600 && !CoreManager.Instance.RegisteredUserName; ++i)
                {
                    Thread.Sleep(5);
                    _run.Run(1);
                }
                _run.Run(2);
                Assert.Equal("Streamer", CoreManager.Instance.UserName);
                Assert.True(CoreManager.Instance.RegisteredUserName);
                Assert.False(userName.FindChild("Panel").gameObject.activeSelf);
                _run.Seconds(2f);
                Assert.True(Scene("Tutorial/Lobby Ready").gameObject.activeSelf);

                // The status shows the current vehicle's numbers.
                status.SendMessage("ShowPanel");
                // The count shows the vehicle's value followed by a coloured bonus, which is +0
                // here.
                Assert.Equal("80 <#06A805FF>(+0)</color>", Text(status, "Panel/Status/Vehicle/HP Max/Count"));
                Assert.Equal("5 <#06A805FF>(+0)</color>", Text(status, "Panel/Status/Vehicle/Skill Max/Count"));

                // The daily mission shows its progress; it can't be changed before three tries, and pays once.
                mission.SendMessage("ShowPanel");
                Common.DailyMissionInfo info = CoreManager.Instance.GetDailyMissionInfo();
                GameDataEditor.GDEDailyMissionData data = CoreManager.Instance.GetDailyMissionData(info.Category, info.SubCategory);
                // The title shows the mission key's progress text with the count against
                // lv1_count, starting at 0.
                Assert.Equal("DailyMission/" + data.Key + "_progress (0/" + data.lv1_count + ")", Text(mission, "Panel/Body/Progress/Title"));
                Assert.False(mission.FindChild("Panel/Body/Progress/Reward Button").GetComponent<Button>().interactable);
                Assert.True(Ads.BannerAd.Visible);

                // With fewer than three tries, cancelling keeps the same mission category.
                mission.SendMessage("OnClickCancelButton");
                Assert.Equal(info.Category, CoreManager.Instance.GetDailyMissionInfo().Category);

                // Adding exactly lv1_count completes the level, which enables the reward button.
                CoreManager.Instance.AddDailyMissionCount(data.lv1_count);
                mission.SendMessage("ShowPanel");
                Assert.Equal("DailyMission/" + data.Key + "_progress (" + data.lv1_count + "/" + data.lv1_count + ")", Text(mission, "Panel/Body/Progress/Title"));
                Assert.True(mission.FindChild("Panel/Body/Progress/Reward Button").GetComponent<Button>().interactable);

                int star = CoreManager.Instance.CurrentStar;
                int like = CoreManager.Instance.CurrentLike;
                mission.SendMessage("OnClickRewardButton");
                // The second click must pay nothing. RewardType 1 pays stars and any other type
                // pays likes, each added once.
                mission.SendMessage("OnClickRewardButton");
                if (info.RewardType == 1)
                {
                    Assert.Equal(star + data.lv1_star_reward, CoreManager.Instance.CurrentStar);
                }
                else
                {
                    Assert.Equal(like + data.lv1_like_reward, CoreManager.Instance.CurrentLike);
                }
                Assert.False(CoreManager.Instance.GetDailyMissionInfo().Complete);
                Assert.Equal(5.0, Achievements.AchievementService.GetProgress("ach_dm_success_20"));

                _run.Seconds(3f);
                Assert.True(mission.FindChild("Panel/Body/Close Button").GetComponent<Button>().interactable);
                Assert.False(Active(mission, "Panel/Body/Change Mark/Mission Clear"));
                // The money panel shows both totals formatted with N0, which uses thousands
                // separators.
                Assert.Equal(CoreManager.Instance.CurrentStar.ToString("N0"), Text(money, "Star/Count"));
                Assert.Equal(CoreManager.Instance.CurrentLike.ToString("N0"), Text(money, "Like/Count"));
                Assert.Empty(_run.Errors);

                // A user who has tried the mission three times may change it.
                Common.DailyMissionInfo current = CoreManager.Instance.GetDailyMissionInfo();
                JObject save = JObject.Parse(PlayerPrefs.GetString("user_data"));
                // The try count is written straight into the saved JSON, and Save flushes it so
                // that the next run reads 3.
                save["DailyMissionTryCount"] = 3;
                PlayerPrefs.SetString("user_data", save.ToString());
                PlayerPrefs.Save();

                string folder = _run.SaveFolder;
                _run.Dispose();
                using (GameRun again = new GameRun(folder))
                {
                    again.Start();
                    Transform againName = Scene("Lobby/User Name");
                    Transform againMission = Scene("Lobby/Viewer Mission");
                    // A registered user is not asked for a name again.
                    Assert.False(againName.FindChild("Panel").gameObject.activeSelf);
                    Assert.Equal("Streamer", CoreManager.Instance.UserName);

                    againMission.SendMessage("ShowPanel");
                    Assert.True(againMission.FindChild("Panel/Body/Progress/Cancel Button").gameObject.activeSelf);
                    againMission.SendMessage("OnClickCancelButton");
                    Common.DailyMissionInfo changed = CoreManager.Instance.GetDailyMissionInfo();
                    // At three tries the cancel button appears and changes the mission: the
                    // category or the subcategory differs, and the try count resets to 0.
                    Assert.False(changed.Category == current.Category && changed.SubCategory == current.SubCategory);
                    Assert.Equal(0, CoreManager.Instance.DailyMissionTryCount);
                    Assert.Empty(again.Errors);
                }
            }
        }

        [Fact]
        public void TheShopShowsTheStoresPricesAndAnUnpaidPurchaseBuysNothing()
        {
            _run.Start();
            Transform shop = Scene("Lobby/Shop");
            _run.Seconds(1f);

            UIManager.Instance.ShowShopPanel();
            ShopSelectionEntry[] entries = shop.FindChild("Panel/Pages/1").GetComponentsInChildren<ShopSelectionEntry>();
            // The first shop page holds six entries.
            Assert.Equal(6, entries.Length);
            ShopSelectionEntry star300 = Array.Find(entries, e => e.IAPData.id == "star_300");
            Assert.Equal("$2.99", Text(star300.transform, "Price/Count"));
            Assert.Equal("10%", Text(star300.transform, "Bonus/Count"));
            Assert.True(Active(star300, "Title/Star Banner") && !Active(star300, "Title/Like Banner") && Active(star300, "No Ads"));

            // This purchase is unpaid, so the click leaves stars at 0 and ads on.
            star300.OnPointerClick(null);
            _run.Run(2);
            Assert.Equal(0, CoreManager.Instance.CurrentStar);
            Assert.False(CoreManager.Instance.NoAds);

            // Once the purchase is paid, the same click gives 330 stars and turns off ads.
            Store.AppStore.PayNextPurchaseForTest("star_300");
            star300.OnPointerClick(null);
            _run.Run(2);
            Assert.Equal(330, CoreManager.Instance.CurrentStar);
            Assert.True(CoreManager.Instance.NoAds);

            // Once paid, the lobby shows no banner ads.
            Scene("Lobby/Viewer Mission").SendMessage("ShowPanel");
            Assert.False(Ads.BannerAd.Visible);
            Assert.Empty(_run.Errors);
        }

        [Fact]
        public void DialoguesRunTheirActions()
        {
            _run.Start();
            Transform shop = Scene("Lobby/Shop");
            Transform modal = Scene("Modal Panel");
            _run.Seconds(1f);

            // Not enough stars: yes opens the shop.
            EvntLobbySelectVehicle select = EventManager.Instance.GetEvent<EvntLobbySelectVehicle>();
            select.VehicleData = new GameDataEditor.GDEVehicleData("vhc_Ace_01");
            EventManager.Instance.QueueEvent(select);
            _run.Run(2);
            // With 0 stars the purchase opens a yes/no dialogue instead of buying.
            UIManager.Instance.BuyVehicleByStar();
            Assert.Equal("Lobby/modal_not_enough_star", Text(modal, "Dialogue/Question"));
            Assert.True(Active(modal, "Dialogue/YesNo Panel") && !Active(modal, "Dialogue/OK Panel"));
            // Answering YES opens the shop and closes both the dialogue and its background.
            Player.Program.Deliver("/Canvas/Modal Panel/Dialogue/YesNo Panel/YES: OnPointerClick");
            Assert.True(shop.FindChild("Panel").gameObject.activeSelf);
            Assert.False(Active(modal, "Dialogue") || Active(modal, "Background"));

            // OK dialogues queue up and run their actions one after the other.
            List<string> done = new List<string>();
            // The second dialogue waits behind the first. Each OK runs the shown dialogue's action
            // before the next one appears.
            UIManager.Instance.ShowModalPanel("first", () => done.Add("first"));
            UIManager.Instance.ShowModalPanel("second", () => done.Add("second"));
            Button ok = modal.FindChild("Dialogue/OK Panel/OK").GetComponent<Button>();
            ok.onClick.Invoke();
            Assert.Equal("second", Text(modal, "Dialogue/Question"));
            ok.onClick.Invoke();
            Assert.Equal(new[] { "first", "second" }, done);
            Assert.False(Active(modal, "Dialogue"));
            Assert.Empty(_run.Errors);
        }

        [Fact]
        public void ANewUserSeesTheIntroAndTheFirstRunsTutorials()
        {
            // The scene is built without Start, so the run begins as a new user at the intro.
            Player.GameScene.Build();
            Transform intro = Scene("Intro");
            Transform tutorial = Scene("Tutorial");

            // The intro holds the lobby back and pages through its scenes with the next button.
            _run.Seconds(1.5f);
            Assert.True(Active(intro, "Scenes/1") && Active(intro, "Button"));
            // While the intro is showing, the phase has not reached the lobby.
            Assert.NotEqual(Common.GamePhaseType.Lobby, CoreManager.Instance.Phase);
            Player.Program.Deliver("/Canvas/Intro: OnClickNext");
            _run.Seconds(1.5f);
            Assert.True(Active(intro, "Scenes/2") && !Active(intro, "Scenes/1"));
            _run.PassIntro();
            Assert.False(intro.gameObject.activeSelf);

            // The first run: the steering tutorial shows without pausing and ends on its own.
            Player.Program.Deliver("UIManager: StartGame");
            Until(() => Active(tutorial, "Ingame Steering"));
            Assert.Equal(1f, Time.timeScale);
            Until(() => CoreManager.Instance.IsDoneUserBehaviour(Common.UserBehaviourCheckType.Tutorial_Ingame_Steering));
            Assert.False(Active(tutorial, "Ingame Steering") || Active(tutorial, "Background"));

            // The skill tutorial pauses the run until each of its sequences is tapped, then the in-run screens' one follows.
            Until(() => Active(tutorial, "Ingame Skill/Sequences/1"));
            // The skill tutorial pauses time at 0 until both of its sequences are tapped, and then
            // time returns to 1.
            Assert.Equal(0f, Time.timeScale);
            Player.Program.Deliver("/Canvas/Tutorial: ProceedCurrentTutorial");
            _run.Run(2);
            Assert.True(Active(tutorial, "Ingame Skill/Sequences/2") && !Active(tutorial, "Ingame Skill/Sequences/1"));
            Player.Program.Deliver("/Canvas/Tutorial: ProceedCurrentTutorial");
            _run.Run(2);
            Assert.True(CoreManager.Instance.IsDoneUserBehaviour(Common.UserBehaviourCheckType.Tutorial_Ingame_Skill));
            Assert.Equal(1f, Time.timeScale);
            // The in-run screens' tutorial has three sequences, and each one pauses time until it
            // is tapped.
            for (int sequence = 1; sequence <= 3; ++sequence)
            {
                Until(() => Active(tutorial, "Ingame UI/Sequences/" + sequence));
                Assert.Equal(0f, Time.timeScale);
                Player.Program.Deliver("/Canvas/Tutorial: ProceedCurrentTutorial");
            }
            _run.Run(2);
            Assert.True(CoreManager.Instance.IsDoneUserBehaviour(Common.UserBehaviourCheckType.Tutorial_Ingame_UI));
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(_run.Errors);
        }

        private void Until(Func<bool> done)
        {
            // Up to 20 * 60 = 1200 frames, about twenty seconds, are stepped before the assert
            // fails.
            for (int i = 0; i < 20 * 60 && !done(); ++i)
            {
                _run.Run(1);
            }
            Assert.True(done());
        }

        // ---- the screens the scene holds ----

        private static Transform Scene(string path)
        {
            // FindChild returns null for a missing path, and callers then fail when they use the
            // result.
            return GameObject.Find("/Canvas").transform.FindChild(path);
        }

        private static bool Active(Component root, string path)
        {
            Transform t = root.transform.FindChild(path);
            // A missing child counts as inactive. Only the child's own active flag is checked, not
            // whether its parents are active.
            return t != null && t.gameObject.activeSelf;
        }

        private static string Text(Transform root, string path)
        {
            // A missing path or a missing TextMeshProUGUI component throws, which fails the test.
            return root.FindChild(path).GetComponent<TextMeshProUGUI>().text;
        }
    }
}
