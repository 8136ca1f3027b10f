/*
 * Plays whole runs of the game frame by frame and checks what the player would see and keep. Each
 * test starts a GameRun and subscribes lambdas to EventManager events to record what the run
 * emits. It injects events such as tree destruction, near misses and trap damage through GetEvent
 * and QueueEvent, and sends UI commands as text through Program.Deliver. Time advances only
 * through run.Run(frames) and run.Seconds, so every wait is a bounded loop. Persistence is checked
 * by keeping the save folder and opening another GameRun on it after the first is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RunTests
    {
        /// <summary>
        /// One frame after the command gives its handler a frame to act before the caller's next
        /// check.
        /// </summary>
        static void Deliver(GameRun run, string line)
        {
            Player.Program.Deliver(line);
            run.Run(1);
        }

        static void RunUntil(GameRun run, System.Func<bool> done, float max_seconds)
        {
            // The bound counts 60 frames per requested second, so 3f allows up to 180 frames. A
            // condition still false at the end fails the test through the final assertion.
            for (int i = 0; i < max_seconds * 60 && !done(); ++i)
            {
                run.Run(1);
            }
            Assert.True(done());
        }

        [Fact]
        public void ARunGoesFromTheLobbyStartOnAirToGameOverAndBackWithTheEarningsSaved()
        {
            // These outlive the first GameRun so the reload at the end can compare the saved
            // totals.
            string folder;
            int kept_star;
            int kept_like;

            using (GameRun run = new GameRun())
            {
                folder = run.SaveFolder;
                run.Start();

                List<string> flow = new List<string>();
                List<EvntGameInGameReadyProcess> ready = new List<EvntGameInGameReadyProcess>();
                List<EvntGameStarChat> chats = new List<EvntGameStarChat>();
                List<EvntGameObtainMoney> money = new List<EvntGameObtainMoney>();
                List<int> crime_levels = new List<int>();
                List<EvntGameUpdateViewerIncrement> increments = new List<EvntGameUpdateViewerIncrement>();
                // Listeners are added after run.Start() and before StartGame, so the recorded flow
                // begins with the start process. Each entry joins the event kind with its phase or
                // count, for example "start Done" or "game over " plus the viewer count.
                EventManager.Instance.AddListener<EvntGameStartProcess>(e => flow.Add("start " + e.Phase));
                EventManager.Instance.AddListener<EvntGameOver>(e => flow.Add("game over " + e.ViewerCount));
                EventManager.Instance.AddListener<EvntGameEndRedeemProcess>(e => flow.Add("redeemed"));
                EventManager.Instance.AddListener<EvntGameReturnToLobbyProcess>(e => flow.Add("lobby " + e.Phase));
                EventManager.Instance.AddListener<EvntGameInGameReadyProcess>(e => ready.Add(e));
                EventManager.Instance.AddListener<EvntGameStarChat>(e => chats.Add(e));
                EventManager.Instance.AddListener<EvntGameObtainMoney>(e => money.Add(e));
                List<Common.ActionFeedbackType> feedbacks = new List<Common.ActionFeedbackType>();
                EventManager.Instance.AddListener<EvntGameActionFeedback>(e => feedbacks.Add(e.Type));
                EventManager.Instance.AddListener<EvntGameCrimeLevel>(e => crime_levels.Add(e.Level));
                EventManager.Instance.AddListener<EvntGameUpdateViewerIncrement>(e => increments.Add(e));

                GameObject lobby = GameObject.Find("/Canvas/Lobby");
                // GameObject.Find skips inactive objects, and InGame is inactive in the lobby, so
                // it is reached through the active Canvas's transform.Find instead.
                Transform ingame = GameObject.Find("/Canvas").transform.Find("InGame");
                Assert.True(lobby.activeSelf);
                Assert.False(ingame.gameObject.activeSelf);

                // The platform panel's start button: fade in, the vehicle and world are set up, then the run begins.
                Deliver(run, "/UIManager: StartGame");
                RunUntil(run, () => flow.Contains("start Done"), 3f);
                // Exactly two start events, Start then Done, are expected for one press; the
                // handler test further down relies on the same count.
                Assert.Equal(new[] { "start Start", "start Done" }, flow);
                Assert.Equal(Common.GamePhaseType.InGame, CoreManager.Instance.Phase);
                // Two more frames pass before the in-game phase is read, so the change to Ready is
                // in place.
                run.Run(2);
                Assert.Equal(Common.InGamePhaseType.Ready, GameManager.Instance.Phase);
                Assert.False(lobby.activeSelf);
                Assert.True(ingame.gameObject.activeSelf);
                GameObject vehicle = GameManager.Instance.PlayerVehicle;
                Assert.NotNull(vehicle);
                Vector3 start = GameObject.Find("/BaseCamp/Start Location").transform.position;
                // The vehicle must be within 2 units of the base camp's start location.
                Assert.InRange(Vector3.Distance(start, vehicle.transform.position), 0f, 2f);

                // Ready countdown of 7 seconds, then on air.
                RunUntil(run, () => GameManager.Instance.Phase == Common.InGamePhaseType.InProgress, 8f);
                run.Run(1);
                // The ready events must open with Start and close with End, and include InProgress
                // reports both above 6 s and below 1 s, which shows the countdown ran through its
                // full length.
                Assert.Equal(EvntGameInGameReadyProcess.PhaseType.Start, ready[0].Phase);
                Assert.Contains(ready, e => e.Phase == EvntGameInGameReadyProcess.PhaseType.InProgress && e.InProgressTime > 6f);
                Assert.Contains(ready, e => e.Phase == EvntGameInGameReadyProcess.PhaseType.InProgress && e.InProgressTime < 1f);
                Assert.Equal(EvntGameInGameReadyProcess.PhaseType.End, ready[ready.Count - 1].Phase);
                // Game time restarts near zero when the run goes on air, within 0.05 s after one
                // frame.
                Assert.InRange(GameManager.Instance.GameTime, 0f, 0.05f);

                // On air: game time, the mileage the car drives, the crime score rising with time, viewers growing by the
                // platform's increment.
                run.Seconds(21f);
                Assert.InRange(GameManager.Instance.GameTime, 20.5f, 21.5f);
                float driven = Vector3.Distance(start, vehicle.transform.position);
                // Mileage is expected to be no more than the straight-line distance from the start
                // and at most 20 units below it.
                Assert.InRange(GameManager.Instance.Mileage, driven - 20f, driven);
                // After 21 s the crime level has risen twice. Two viewer-increment updates have
                // also arrived, the first by 1, leaving an increment of 2 viewers per second and a
                // count between 9 and 12.
                Assert.Equal(new[] { 1, 2 }, crime_levels);
                Assert.Equal(2, GameManager.Instance.CrimeLevel);
                Assert.Equal(2, increments.Count);
                Assert.Equal(1f, increments[0].Variation);
                Assert.Equal(2f, GameManager.Instance.ViewerIncrement);
                Assert.InRange(GameManager.Instance.CurrentViewerCount, 9, 12);

                // A star chat: once the floating chat shows it, its stars fly to the top bar and count as the viewers' income.
                GameManager.Instance.AddStaDebug();
                // The star counts as viewer income only after its particle arrives, so the test
                // waits for the Star money event with the Viewer source rather than for the chat.
                RunUntil(run, () => money.Exists(e => e.Type == Common.MoneyType.Star && e.MoneySource == Common.MoneySourceType.Viewer), 3f);
                EvntGameStarChat chat = Assert.Single(chats);
                EvntGameObtainMoney star = Assert.Single(money, e => e.Type == Common.MoneyType.Star && e.MoneySource == Common.MoneySourceType.Viewer);
                Assert.Equal(chat.Count, star.Amount);

                // Wrecking a tree is a crime and earns likes, and its action feedback earns more.
                EvntGameDestroyCityObject tree = EventManager.Instance.GetEvent<EvntGameDestroyCityObject>();
                tree.Type = Common.CityObjectType.Common_Tree;
                tree.Killer = vehicle;
                EventManager.Instance.QueueEvent(tree);
                RunUntil(run, () => feedbacks.Contains(Common.ActionFeedbackType.Destruction_Tree), 3f);
                run.Run(2);
                // Likes are summed from the Like money events so far. The game's like count can
                // trail those events, so the wait accepts any value at least that high.
                int likes = 0;
                money.FindAll(e => e.Type == Common.MoneyType.Like).ForEach(e => likes += e.Amount);
                RunUntil(run, () => GameManager.Instance.StarIncomeViewer == chat.Count && GameManager.Instance.CurrentLikeCount >= likes, 5f);
                Assert.Equal(chat.Count, GameManager.Instance.StarIncomeViewer);

                // Pause stops the clock, resume restarts it.
                Deliver(run, "/UIManager: PauseGame");
                float paused_at = GameManager.Instance.GameTime;
                // Two seconds of frames pass while paused.
                run.Seconds(2f);
                Assert.False(GameManager.Instance.IsPlaying);
                // Exact equality holds because the clock is not advanced at all while paused.
                Assert.Equal(paused_at, GameManager.Instance.GameTime);
                Assert.True(GameObject.Find("/Canvas/InGame/Pause Screen").activeSelf);
                Deliver(run, "/UIManager: ResumeGame");
                run.Seconds(1f);
                Assert.True(GameManager.Instance.IsPlaying);
                Assert.True(GameManager.Instance.GameTime > paused_at);

                // Wrecked: the vehicle's health runs out, the run ends (the map items' marks all go) and the result shows what
                // it keeps.
                GameObject result = ingame.Find("Result").gameObject;
                // A single 10,000-point hit is what ends the run here and in the tests below.
                EvntGameTrapDamage damage = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                damage.Damage = 10000;
                EventManager.Instance.QueueEvent(damage);
                RunUntil(run, () => flow.Contains("redeemed"), 5f);
                Assert.Equal(Common.InGamePhaseType.GameOver, GameManager.Instance.Phase);
                // The game-over event carries the viewer count the run ended with.
                Assert.Contains("game over " + GameManager.Instance.CurrentViewerCount, flow);
                Assert.True(result.activeSelf);
                // GetComponentsInChildren without includeInactive returns only active components,
                // so an empty result means no mark is left showing.
                Assert.Empty(InGame("Navigation").GetComponentsInChildren<InGameNavigationEntry>());

                // The platform takes its commission (Desert Local TV: 30%) from the stars (the chat's and those the car
                // picked up on its way).
                kept_star = GameManager.Instance.CurrentStarCount - Mathf.FloorToInt(GameManager.Instance.CurrentStarCount * 0.3f);
                kept_like = GameManager.Instance.CurrentLikeCount;
                Assert.True(kept_like >= likes);
                // N0 formats with group separators and no decimals, the same form the result panel
                // shows.
                Assert.Equal(kept_star.ToString("N0"), Text(result, "Panel/Star/Count"));
                Assert.Equal(kept_like.ToString("N0"), Text(result, "Panel/Like/Count"));
                Assert.Equal(kept_star, CoreManager.Instance.CurrentStar);
                Assert.Equal(kept_like, CoreManager.Instance.CurrentLike);
                Assert.False(CoreManager.Instance.IsRedeemProgress);

                // The result's button returns to the lobby.
                Deliver(run, "/UIManager: ReturnToLobby");
                // The return also runs as a process with phases, so the test waits for its Done
                // entry before checking the lobby.
                RunUntil(run, () => flow.Contains("lobby Done"), 3f);
                run.Run(2);
                Assert.Equal(Common.GamePhaseType.Lobby, CoreManager.Instance.Phase);
                Assert.Equal(Common.InGamePhaseType.None, GameManager.Instance.Phase);
                // Back in the lobby the vehicle is gone and the result panel is hidden again.
                Assert.Null(GameManager.Instance.PlayerVehicle);
                Assert.True(lobby.activeSelf);
                Assert.False(ingame.gameObject.activeSelf);
                Assert.False(result.activeSelf);
                Assert.Empty(run.Errors);
            }

            // A new GameRun on the kept folder loads the save and must show the totals the result
            // panel reported.
            using (GameRun run = new GameRun(folder))
            {
                run.Start();
                Assert.Equal(kept_star, CoreManager.Instance.CurrentStar);
                Assert.Equal(kept_like, CoreManager.Instance.CurrentLike);
            }
        }

        static GameObject InGame(string path)
        {
            // The path is found under the active Canvas through transform.Find, which also reaches
            // inactive children such as InGame in the lobby.
            return GameObject.Find("/Canvas").transform.Find("InGame/" + path).gameObject;
        }

        static string Text(GameObject root, string path)
        {
            // A wrong path or a missing TextMeshProUGUI ends in a NullReferenceException.
            return root.transform.Find(path).GetComponent<TextMeshProUGUI>().text;
        }

        [Fact]
        public void TheInRunScreensFollowTheRunAndShowWhatItsEventsCarry()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                GameObject top_bar = InGame("Top Bar");
                GameObject viewer = InGame("Top Bar/Left/Viewer Count");
                GameObject crime = InGame("Crime Meter");
                GameObject health = InGame("Health Bar");
                UnityEngine.UI.Image health_gauge = health.transform.Find("Current").GetComponent<UnityEngine.UI.Image>();
                GameObject start_message = InGame("Start Message");
                GameObject countdown = start_message.transform.Find("Countdown").gameObject;
                GameObject live = start_message.transform.Find("Live").gameObject;
                GameObject arrest = GameObject.Find("/Canvas 3D/Arrest Indicator");
                GameObject indicator = arrest.transform.Find("Indicator").gameObject;
                // StarIcons[0] is the lit sprite and [1] the unlit one; the crime meter checks
                // below compare against them by reference.
                Sprite on = crime.GetComponent<InGameCrimeMeter>().StarIcons[0];
                Sprite off = crime.GetComponent<InGameCrimeMeter>().StarIcons[1];
                // The name registered here is what the top bar's logo is expected to show once the
                // run starts.
                CoreManager.Instance.RegisterInitialUserName("Streamer", null);

                // The run starts: every screen is shown and reset.
                Deliver(run, "/UIManager: StartGame");
                // The wait is for Ready, not InProgress, so the screens are checked while the
                // countdown is still running.
                RunUntil(run, () => GameManager.Instance.Phase == Common.InGamePhaseType.Ready, 3f);
                run.Run(2);
                // Each screen must be active in the hierarchy once the run reaches Ready, and the
                // object's name labels a failing assertion.
                foreach (GameObject screen in new[] { top_bar, viewer, crime, health, start_message })
                {
                    Assert.True(screen.activeInHierarchy, screen.name);
                }
                Assert.Equal("Streamer", Text(top_bar, "Left/Logo/Name"));
                Assert.Equal("0", Text(top_bar, "Right/Like/Count"));
                Assert.Equal("+0.0/s", Text(viewer, "Increment"));
                int max_hp = GameLogicUtility.CalculateMaxHP();
                // Health starts full, shown as current / max.
                Assert.Equal(max_hp + " / " + max_hp, Text(health, "Text"));
                Assert.False(indicator.activeSelf);

                // The countdown shows the last five seconds, then the broadcast is live.
                GameObject vehicle = GameManager.Instance.PlayerVehicle;
                RunUntil(run, () => countdown.activeSelf, 8f);
                // 7 minus GameTime is the time left on the 7-second ready countdown, and it must
                // lie between 0 and 7 when the countdown appears.
                Assert.InRange(7f - GameManager.Instance.GameTime, 0f, 7f);
                Assert.False(live.activeSelf);
                // The live sign then takes the countdown's place.
                RunUntil(run, () => live.activeSelf, 9f);
                Assert.False(countdown.activeSelf);

                // Viewers, their increment, the crime level and the game time as the run goes on.
                run.Seconds(12f);
                Assert.Equal("+1.0/s", Text(viewer, "Increment"));
                Assert.Equal(GameManager.Instance.CurrentViewerCount.ToString("N0"), Text(viewer, "Count"));
                // Seven seconds later the crime level is 2, so star 2 is lit and star 3 is not.
                run.Seconds(7f);
                Assert.Equal(2, GameManager.Instance.CrimeLevel);
                Assert.Same(on, crime.transform.Find("2").GetComponent<UnityEngine.UI.Image>().sprite);
                Assert.Same(off, crime.transform.Find("3").GetComponent<UnityEngine.UI.Image>().sprite);
                // Pausing freezes GameTime, so after two frames the top bar's mm:ss text and the
                // value read next cannot fall on different seconds.
                Deliver(run, "/UIManager: PauseGame");
                run.Run(2);
                System.TimeSpan time = System.TimeSpan.FromSeconds(GameManager.Instance.GameTime);
                // For example, 65 seconds reads 01:05.
                Assert.Equal(string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds), Text(top_bar, "Game Time"));
                Deliver(run, "/UIManager: ResumeGame");

                // Likes fly from the wrecked tree to the top bar and are counted there.
                EvntGameDestroyCityObject tree = EventManager.Instance.GetEvent<EvntGameDestroyCityObject>();
                tree.Type = Common.CityObjectType.Common_Tree;
                tree.Killer = vehicle;
                EventManager.Instance.QueueEvent(tree);
                // The first wait sees the likes counted, and the second waits for the top bar's
                // text to catch up with them.
                RunUntil(run, () => GameManager.Instance.CurrentLikeCount > 0, 5f);
                RunUntil(run, () => GameManager.Instance.CurrentLikeCount.ToString("N0") == Text(top_bar, "Right/Like/Count"), 5f);

                // Damage shows on the health bar.
                EvntGameTrapDamage damage = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                damage.Damage = 20;
                EventManager.Instance.QueueEvent(damage);
                run.Run(3);
                Assert.Equal((max_hp - 20) + " / " + max_hp, Text(health, "Text"));
                // With 100 max health, for example, the bar reads 80 / 100 and fills to 0.8;
                // fillAmount is compared to three decimal places.
                Assert.Equal((max_hp - 20) / (float)max_hp, health_gauge.fillAmount, 3);

                // Stopped against a house on its line, the arrest countdown starts; with the way clear, driving away cancels it.
                GameObject house = VehicleTests.HouseAhead(vehicle.transform, 20f);
                // Two frames after the indicator appears, its counter still reads 3 or 2.
                RunUntil(run, () => indicator.activeSelf, 5f);
                run.Run(2);
                Assert.Contains(Text(arrest, "Indicator/Counter"), new[] { "3", "2" });
                // Returning the house to the pool clears the car's way, and the indicator must
                // hide within 3 s.
                ObjectPoolManager.Instance.ReturnGameObject(house);
                RunUntil(run, () => !indicator.activeSelf, 3f);
                Assert.False(indicator.activeSelf);

                // Game over hides the run's screens.
                damage = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                damage.Damage = 10000;
                EventManager.Instance.QueueEvent(damage);
                RunUntil(run, () => InGame("Result").activeSelf, 5f);
                // activeSelf is checked here, so each screen must be switched off itself, not
                // merely hidden by a parent.
                foreach (GameObject screen in new[] { top_bar, viewer, crime, health, start_message })
                {
                    Assert.False(screen.activeSelf, screen.name);
                }
                Assert.Empty(run.Errors);
            }
        }

        // A map item from the pool, placed as an item spawn spot places it.
        static FloatingItemController MapItem(string data_key, Vector3 position)
        {
            // The item data is looked up by key, and its prefab_id picks the pooled object.
            GameDataEditor.GDEMapItemData data = new GameDataEditor.GDEMapItemData(data_key);
            FloatingItemController item = ObjectPoolManager.Instance.GetGameObject(data.prefab_id).GetComponent<FloatingItemController>();
            item.transform.position = position;
            // Identifier is the value that navigation entries' TargetID and get-item events are
            // compared against.
            item.Identifier = WorldManager.Instance.IssueItemID();
            item.MapItemData = data;
            item.OnUsed(null);
            return item;
        }

        // The car drives through an item set on its line just ahead, and picks it up.
        static void DriveThrough(GameRun run, FloatingItemController item)
        {
            Transform car = GameManager.Instance.VehicleTransform;
            // The item is placed 15 units ahead on the car's forward line and one unit up, so the
            // position given to MapItem matters only until here. The 2 s wait relies on the car
            // already moving, as after StartRunDriving.
            item.transform.position = car.position + car.forward * 15f + Vector3.up;
            RunUntil(run, () => !item.gameObject.activeSelf, 2f);
            Assert.False(item.gameObject.activeSelf);
        }

        [Fact]
        public void ChatsDonationsActionFeedbackParticlesMarksAndThePhotoCameraReachTheirScreens()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                List<EvntGameStarChat> chats = new List<EvntGameStarChat>();
                List<Common.ActionCategory> absorbed = new List<Common.ActionCategory>();
                EventManager.Instance.AddListener<EvntGameStarChat>(e => chats.Add(e));
                EventManager.Instance.AddListener<EvntGameAPParticleDestory>(e => absorbed.Add(e.Category));
                List<int> set_up = new List<int>();
                bool started = false;
                // started flips to true on the start process's Done phase and then stays true
                // through |=.
                EventManager.Instance.AddListener<EvntGameStartProcess>(e => started |= e.Phase == EvntGameStartProcess.PhaseType.Done);
                List<int> got = new List<int>();
                // Only like and star items created before the start is done count as set-up items.
                // got records every pickup so that marks which left with their item can be
                // discounted.
                EventManager.Instance.AddListener<EvntGameCreatedMapItem>(e => { if (!started && (e.Type == Common.ItemType.Like || e.Type == Common.ItemType.Star)) set_up.Add(e.Identifier); });
                EventManager.Instance.AddListener<EvntGameGetMapItem>(e => got.Add(e.Identifier));
                VehicleTests.StartRunDriving(run);
                GameObject vehicle = GameManager.Instance.PlayerVehicle;
                GameObject subtitle = InGame("Subtitle");
                GameObject chat = InGame("Floating Chat");
                GameObject viewer = InGame("Top Bar/Left/Viewer Count");

                // The like and star items the world placed from the first run's set-up on (before the in-run screens showed)
                // have their marks (at most five at once); an item the car picks up takes its mark with it.
                Transform navigation = InGame("Navigation").transform;
                // At least one and at most five marks show at once.
                Assert.InRange(navigation.childCount, 1, 5);
                InGameNavigationEntry[] entries = navigation.GetComponentsInChildren<InGameNavigationEntry>();
                // The marks on set-up items must number at least the first five set-up items still
                // on the map; for example, five placed and one picked up needs four marks.
                Assert.True(entries.Count(entry => set_up.Contains(entry.TargetID)) >= set_up.Take(5).Count(id => !got.Contains(id)));
                FloatingItemController[] items = Object.FindObjectsOfType<FloatingItemController>();
                // First throws if no item on the map has a mark.
                FloatingItemController marked = items.First(item => entries.Any(entry => entry.TargetID == item.Identifier));
                DriveThrough(run, marked);
                Assert.DoesNotContain(navigation.GetComponentsInChildren<InGameNavigationEntry>(), entry => entry.TargetID == marked.Identifier);

                // On air: the subtitle runs a tip; the skill button counts the vehicle's skills and times the one it fires.
                Assert.Equal("InGame/bb_title_tip", Text(subtitle, "Title/Text"));
                Assert.Equal("Tips/tip_001", Text(subtitle, "Subtitle"));
                GameObject skill = InGame("Skill Button");
                int max_skill = GameLogicUtility.CalculateMaxSkillCount();
                Assert.Equal("X" + max_skill, Text(skill, "Count/Count"));
                // One press uses a skill. A second later the count has dropped by one and the
                // timer fill lies between 0.5 and 0.8.
                Deliver(run, "/Canvas/InGame/Skill Button: OnPointerDown");
                run.Seconds(1f);
                Assert.Equal("X" + (max_skill - 1), Text(skill, "Count/Count"));
                Assert.InRange(skill.transform.Find("Count/Timer").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.5f, 0.8f);

                // A star chat: its donation joins the subtitle's row, the floating chat shows it, then its stars fly to the top bar.
                GameManager.Instance.AddStaDebug();
                RunUntil(run, () => chat.transform.Find("Panel/Chat/Current/Star").gameObject.activeInHierarchy, 2f);
                // Single fails on zero or several chats, so exactly one star chat must have been
                // sent.
                int stars = Assert.Single(chats).Count;
                Transform donations = subtitle.transform.Find("Donation");
                // The donation adds exactly one row, reading + and the chat's star count.
                Assert.Equal(1, donations.childCount);
                Assert.Equal("+" + stars, Text(donations.GetChild(0).gameObject, "Count/Count"));
                Assert.Equal(stars.ToString(), Text(chat, "Panel/Chat/Current/Star/Count"));
                RunUntil(run, () => GameManager.Instance.StarIncomeViewer == stars, 3f);
                Assert.Equal(stars, GameManager.Instance.StarIncomeViewer);

                // A wrecked tree: its feedback floats over the car, its progress flies into the devastator gauge, the chat answers.
                EvntGameDestroyCityObject tree = EventManager.Instance.GetEvent<EvntGameDestroyCityObject>();
                tree.Type = Common.CityObjectType.Common_Tree;
                tree.Killer = vehicle;
                EventManager.Instance.QueueEvent(tree);
                // Floating feedbacks are found by type and then picked by their text, since
                // several can exist at once.
                System.Func<GameObject> tree_feedback = () => Object.FindObjectsOfType<InGameFloatingActionFeedback>()
                    .Select(f => f.gameObject).FirstOrDefault(f => Text(f, "Text") == "ActionFeedback/af_destruction_tree");
                RunUntil(run, () => tree_feedback() != null, 1f);
                GameObject feedback = tree_feedback();
                // The feedback floats in the 3D canvas with the Devastator background and not the
                // Attention one.
                Assert.Equal("Canvas 3D", feedback.transform.parent.name);
                Assert.True(feedback.transform.Find("Backgrounds/Devastator").gameObject.activeSelf);
                Assert.False(feedback.transform.Find("Backgrounds/Attention").gameObject.activeSelf);
                // The absorbed-particle event for Devastator marks the progress reaching the
                // gauge. After it the gauge fill must be above zero, and a tree chat line follows.
                RunUntil(run, () => absorbed.Contains(Common.ActionCategory.Devastator), 6f);
                Assert.True(InGame("Top Bar/Center/Action Progress/Devastator/Progress").GetComponent<UnityEngine.UI.Image>().fillAmount > 0f);
                RunUntil(run, () => Text(chat, "Panel/Chat/Current/Normal").StartsWith("InGameChat/chat_af_destruction_tree_"), 4f);

                // A viewer item picked up: its particle flies to the viewer count, which shows the viewers it brings.
                string variation = null;
                // The viewer count's Variation text is captured at the moment the +10 update
                // arrives, and the captured value is left alone for other updates.
                EventManager.Instance.AddListener<EvntGameUpdateViewer>(e => variation = e.Variation == 10 ? Text(viewer, "Variation") : variation);
                // The item is created far off the road and only then moved onto the car's line by
                // DriveThrough.
                DriveThrough(run, MapItem("mitm_Viewer_01", vehicle.transform.position + new Vector3(500f, 0f, 500f)));
                RunUntil(run, () => variation != null, 3f);
                Assert.Equal("<#01bf13>+10</color>", variation);

                // The photo camera: the screens step aside for two seconds at half speed, then come back.
                GameObject[] screens = { InGame("Top Bar"), InGame("Crime Meter"), InGame("Health Bar"), subtitle, chat };
                // The state is checked right after the command's frame and again after 2.5 s of
                // run time.
                Deliver(run, "/GameManager: PhotoCamera");
                Assert.True(CoreManager.Instance.PhotoCameraObject.activeSelf);
                Assert.Equal(0.5f, Time.timeScale);
                Assert.All(screens, screen => Assert.False(screen.activeSelf, screen.name));
                run.Seconds(2.5f);
                Assert.False(CoreManager.Instance.PhotoCameraObject.activeSelf);
                Assert.Equal(1f, Time.timeScale);
                Assert.All(screens, screen => Assert.True(screen.activeSelf, screen.name));

                // Meanwhile the viewer updates reached the hidden viewer count, and a hostile's shot the hidden health bar: Unity
                // refuses an inactive object a coroutine and logs it, as the stand-in does.
                Assert.All(run.Errors, e => Assert.Matches("^Coroutine couldn't be started because the the game object '(Viewer Count|Health Bar)'", e));
            }
        }

        [Fact]
        public void RepeatedActionsGiveOneFeedbackWithinItsCooldownAndTheirProgressLevelsUpForAStar()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                List<Common.ActionFeedbackType> feedbacks = new List<Common.ActionFeedbackType>();
                List<EvntGameObtainMoney> money = new List<EvntGameObtainMoney>();
                EventManager.Instance.AddListener<EvntGameActionFeedback>(e => feedbacks.Add(e.Type));
                EventManager.Instance.AddListener<EvntGameObtainMoney>(e => money.Add(e));
                VehicleTests.StartRunDriving(run);
                GameObject attention = InGame("Top Bar/Center/Action Progress/Attention");

                // The run's first wreck, a tree beside the car: its progress particle starts where the tree stands on screen.
                EvntGameDestroyCityObject tree = EventManager.Instance.GetEvent<EvntGameDestroyCityObject>();
                tree.Type = Common.CityObjectType.Common_Tree;
                tree.Killer = GameManager.Instance.PlayerVehicle;
                // The tree stands 8 units to the side of the car and 3 along z, and its screen
                // point is taken before the event is queued.
                tree.Position = GameManager.Instance.GetVehiclePosition() + new Vector3(8f, 0f, 3f);
                Vector2 tree_on_screen = Camera.main.WorldToScreenPoint(tree.Position);
                EventManager.Instance.QueueEvent(tree);
                run.Run(1);
                // Single demands exactly one active Devastator particle one frame after the wreck,
                // and it must start within 10 pixels of the tree's screen point.
                InGameActionProgressParticle particle = Object.FindObjectsOfType<InGameActionProgressParticle>()
                    .Single(p => p.gameObject.activeInHierarchy && p.Category == Common.ActionCategory.Devastator);
                Assert.InRange(Vector2.Distance(particle.transform.position, tree_on_screen), 0f, 10f);

                // Four near misses at once: one feedback (a repeat is dropped while it is queued or cooling down), but all
                // their progress: 4 x 3 passes level 1's 10, so the gauge reads level 2 and the level-up pays a star.
                for (int i = 0; i < 4; ++i)
                {
                    EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntVehicleNearMiss>());
                }
                // One second covers the queued near misses, their single feedback and the
                // level-up.
                run.Seconds(1f);
                Assert.Single(feedbacks, f => f == Common.ActionFeedbackType.NearMiss);
                Assert.Equal("<size=-5>Lv.</size>2", Text(attention, "Count"));
                // Single also proves the level-up paid exactly once: 1 star with the
                // ActionProgress source.
                EvntGameObtainMoney reward = Assert.Single(money, e => e.MoneySource == Common.MoneySourceType.ActionProgress);
                Assert.Equal(1, reward.Amount);
                RunUntil(run, () => GameManager.Instance.StarIncomeActionProgress == 1, 3f);

                // Once the cooldown (2 s) is over, a near miss gives its feedback again.
                run.Seconds(1.5f);
                // The first near-miss feedback came within the first second. Another 1.5 s puts
                // this one past the 2 s cooldown, and 0.5 s lets it through, so the count becomes
                // 2.
                EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntVehicleNearMiss>());
                run.Seconds(0.5f);
                Assert.Equal(2, feedbacks.Count(f => f == Common.ActionFeedbackType.NearMiss));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void AStoppedVehicleIsArrestedAndTheRunEnds()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                List<EvntGameArresting.PhaseType> arresting = new List<EvntGameArresting.PhaseType>();
                EventManager.Instance.AddListener<EvntGameArresting>(e => arresting.Add(e.Phase));
                VehicleTests.StartRunDriving(run);

                // Driven into a house, the car stops against its wall; stopped for a second: the police close in; three
                // more seconds: arrested.
                GameObject house = VehicleTests.HouseAhead(GameManager.Instance.VehicleTransform, 20f);
                // The first arresting event must arrive within 5 s of placing the house.
                RunUntil(run, () => arresting.Count > 0, 5f);
                Assert.Equal(new[] { EvntGameArresting.PhaseType.Start }, arresting);
                // The car stops short of the house, between 6.9 and 15 units away measured along
                // z.
                Assert.InRange(house.transform.position.z - GameManager.Instance.GetVehiclePosition().z, 6.9f, 15f);
                // 3.5 s covers the remaining three seconds with a margin. The phases then read
                // Start, Arrested, and the run is over.
                run.Seconds(3.5f);
                Assert.Equal(new[] { EvntGameArresting.PhaseType.Start, EvntGameArresting.PhaseType.Arrested }, arresting);
                Assert.Equal(Common.InGamePhaseType.GameOver, GameManager.Instance.Phase);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheStartAndReturnHandlersOnlyActWhereTheRunAllows()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                int starts = 0;
                int returns = 0;
                EventManager.Instance.AddListener<EvntGameStartProcess>(e => starts++);
                EventManager.Instance.AddListener<EvntGameReturnToLobbyProcess>(e => returns++);

                // Nothing to return from or pause in the lobby.
                Deliver(run, "/UIManager: ReturnToLobby");
                Deliver(run, "/UIManager: PauseGame");
                run.Run(2);
                Assert.Equal(0, returns);
                Assert.Equal(1f, Time.timeScale);

                // A second press while the run is starting, or once it is on, starts nothing more.
                CoreManager.Instance.StartGame();
                CoreManager.Instance.StartGame();
                VehicleTests.StartRunToOnAir(run);
                CoreManager.Instance.StartGame();
                run.Run(5);
                Assert.Equal(2, starts);

                // No return to the lobby before the game is over, nor in its slow motion before the result shows.
                CoreManager.Instance.ReturnToLobby();
                run.Run(5);
                EvntGameTrapDamage damage = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                damage.Damage = 10000;
                EventManager.Instance.QueueEvent(damage);
                // GameOver is true before the result shows; a return at that point is still
                // refused and the phase stays InGame.
                RunUntil(run, () => GameManager.Instance.GameOver, 2f);
                Deliver(run, "/UIManager: ReturnToLobby");
                run.Run(5);
                Assert.Equal(0, returns);
                Assert.Equal(Common.GamePhaseType.InGame, CoreManager.Instance.Phase);
                RunUntil(run, () => InGame("Result").activeSelf, 5f);
                Deliver(run, "/UIManager: ReturnToLobby");
                RunUntil(run, () => CoreManager.Instance.Phase == Common.GamePhaseType.Lobby, 3f);
                Assert.Equal(Common.GamePhaseType.Lobby, CoreManager.Instance.Phase);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheDailyMissionCountsDuringTheRunAndKeepsItsProgress()
        {
            string folder;
            using (GameRun run = new GameRun())
            {
                folder = run.SaveFolder;
                run.Start();
                CoreManager.Instance.MarkDoneUserBehaviour(Common.UserBehaviourCheckType.Tutorial_Ingame_Steering);

                // A returning user whose mission of the day is ten near misses.
                Newtonsoft.Json.Linq.JObject save = Newtonsoft.Json.Linq.JObject.Parse(PlayerPrefs.GetString("user_data"));
                save["DailyMission"] = Newtonsoft.Json.Linq.JObject.FromObject(new Common.DailyMissionInfo { Category = 42, SubCategory = 1, Level = 1, RewardType = 1 });
                PlayerPrefs.SetString("user_data", save.ToString());
                PlayerPrefs.Save();
            }

            // The second session loads the patched save, so the mission is in place before the run
            // starts.
            using (GameRun run = new GameRun(folder))
            {
                run.Start();
                GameObject mission = InGame("Daily Mission");
                UnityEngine.UI.Image gauge = mission.transform.Find("Normal/Gauge").GetComponent<UnityEngine.UI.Image>();

                List<Common.DailyMissionInfo> updates = new List<Common.DailyMissionInfo>();
                EventManager.Instance.AddListener<EvntGameDailyMissionUpdate>(e => updates.Add(e.DailyMission));
                // Updates are recorded from before the run starts, so the list shows every change
                // the run makes.
                VehicleTests.StartRunToOnAir(run);
                run.Seconds(3f);
                // After three seconds on air with no near miss, the counter reads 0/10.
                Assert.Equal("0/10", Text(mission, "Normal/Count"));

                for (int i = 0; i < 4; ++i)
                {
                    EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntVehicleNearMiss>());
                }
                run.Run(3);
                // Each near miss raises the mission by one and sends its own update, although the
                // near-miss action feedback folds repeats into one.
                Assert.Equal(new[] { 1, 2, 3, 4 }, updates.ConvertAll(e => e.CurrentCount));
                Assert.Equal("4/10", Text(mission, "Normal/Count"));
                // 4 of 10 fills the gauge to 0.4.
                Assert.Equal(0.4f, gauge.fillAmount, 3);

                // Seven more make 11 near misses, yet the count stops at the target of 10 and the
                // mission is complete.
                for (int i = 0; i < 7; ++i)
                {
                    EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntVehicleNearMiss>());
                }
                run.Run(3);
                Common.DailyMissionInfo info = CoreManager.Instance.GetDailyMissionInfo();
                Assert.Equal(10, info.CurrentCount);
                Assert.True(info.Complete);
                Assert.Equal("10/10", Text(mission, "Normal/Count"));

                // The run ends: the progress is saved with it.
                EvntGameTrapDamage damage = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                damage.Damage = 10000;
                EventManager.Instance.QueueEvent(damage);
                RunUntil(run, () => GameManager.Instance.GameOver, 5f);
                // Four more seconds after game over let the run finish ending, after which the
                // progress must be in the save.
                run.Seconds(4f);
                Assert.Empty(run.Errors);
            }

            // A third session confirms that completion and the count came back from the save.
            using (GameRun run = new GameRun(folder))
            {
                run.Start();
                Assert.True(CoreManager.Instance.GetDailyMissionInfo().Complete);
                Assert.Equal(10, CoreManager.Instance.GetDailyMissionInfo().CurrentCount);
            }
        }
    }
}
