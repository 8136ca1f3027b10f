/*
 * Drives the lobby's platform panel and selection window end to end against a local ranking
 * server. Each test starts a GameServer, writes a saved user with chosen platform records into
 * PlayerPrefs, and then starts a GameRun so the game loads that save. Commands go in as text
 * through Program.Deliver or by invoking UI components directly, and frames advance through
 * run.Run. Results are read back from the scene by transform path and from CoreManager. Other
 * players' scores reach the ranking as HTTP posts to the same server, and a second GameRun on the
 * same save folder checks what persisted.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Player;

namespace Tests
{
    /// <summary>
    /// Scene paths are resolved under a root transform, so the text and activity helpers at the
    /// bottom take paths relative to the panel, window or region passed in.
    /// </summary>
    public class PlatformTests
    {
        /// <summary>
        /// kWindow nests a second object of the same name inside the panel, so
        /// GameObject.Find(kWindow) reaches the selection window rather than the panel itself.
        /// </summary>
        private const string kPanel = "/Canvas/Lobby/Platform Selection";
        private const string kWindow = kPanel + "/Platform Selection";

        [Fact]
        public void ThePlatformPanelShowsTheCurrentPlatformsRecordsRewardsAndRanking()
        {
            using (GameServer server = StartServer())
            using (GameRun run = new GameRun())
            {
                // The save holds 3,200 total viewers with the first three rewards taken, so the
                // loop below expects check marks on slots 1 to 3 only, with slot 6 (Oasis Live)
                // still unchecked.
                Common.PlatformInfo desert = new Common.PlatformInfo(true);
                desert.TotalViewer = 3200;
                desert.ViewerRecord = 900;
                desert.AchieveReward1 = true;
                desert.AchieveReward2 = true;
                desert.AchieveReward3 = true;
                SaveUser("me", "plf_desert_local_tv", Platforms("plf_desert_local_tv", desert));
                run.Start();

                Program.Deliver("UIManager: ShowPlatformPanel");
                Transform panel = GameObject.Find(kPanel).transform;
                // The ranking loads from the server over several frames. With no scores posted
                // yet, the test expects the empty-ranking notice and no slot for the player.
                RunUntil(run, () => !Active(panel, "Panel/Ranking/Loading"));
                Assert.True(Active(panel, "Panel/Ranking/No Ranking Data"));
                Assert.False(Active(panel, "Panel/Ranking/My Slot"));

                // The viewer record (900) and the running total (3,200) are shown in separate
                // places, and the total is formatted with a thousands separator.
                Assert.Equal("Lobby/plf_record_viewer: <sprite=12> 900", Text(panel, "Panel/My Record/Viewer"));
                Assert.Equal("Lobby/plf_info_max_viewer: 1,000", Text(panel, "Panel/Basic Information/Max Viewer"));
                Assert.Equal("Common/commission: 30%", Text(panel, "Panel/Basic Information/Commission"));
                Assert.Equal("3,200", Text(panel, "Panel/Progress Rewards/Progress/Slider/Count"));
                for (int i = 1; i <= 6; i++)
                {
                    Assert.Equal(i <= 3, Active(panel, "Panel/Progress Rewards/Slot " + i + "/Body/Check"));
                }
                Assert.Equal("Oasis Live", Text(panel, "Panel/Progress Rewards/Slot 6/Body/Name"));
                Assert.True(Active(panel, "Panel/Progress Rewards/Slot 6/Body/Platform Mark"));
                // No Good mark on Attention means the desert platform gives that category no
                // bonus; compare Zoofreeca TV's Devastator mark in the next test.
                Assert.False(Active(panel, "Panel/Action Feedback/Attention/Condition/Good/1"));

                // These five scores on the desert leaderboard put the player third: a 5000, b
                // 3000, me 900, c 500, d 100.
                Report(server, "a", 5000);
                Report(server, "b", 3000);
                Report(server, "me", 900);
                Report(server, "c", 500);
                Report(server, "d", 100);
                // ShowPanel is sent to the panel itself so it reloads the ranking now that the
                // leaderboard has entries.
                Program.Deliver(kPanel + ": ShowPanel");
                RunUntil(run, () => !Active(panel, "Panel/Ranking/Loading"));

                Assert.False(Active(panel, "Panel/Ranking/No Ranking Data"));
                Assert.Equal(new[] { "#3", "me", "<sprite=12> 900" }, Slot(panel, "My Slot"));
                // The expected layout shows the leader in the top slot and the player's own row,
                // then the entries at ranks 4, 2 and 1 in slots 1 to 3. No fourth slot is shown,
                // so d at rank 5 never appears.
                Assert.Equal(new[] { "#1", "a", "<sprite=12> 5,000" }, Slot(panel, "Top Slot"));
                Assert.Equal(new[] { "#4", "c", "<sprite=12> 500" }, Slot(panel, "Slot 1"));
                Assert.Equal(new[] { "#2", "b", "<sprite=12> 3,000" }, Slot(panel, "Slot 2"));
                Assert.Equal(new[] { "#1", "a", "<sprite=12> 5,000" }, Slot(panel, "Slot 3"));
                Assert.False(Active(panel, "Panel/Ranking/Slot 4"));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ChoosingAPlatformMakesItCurrentAndARegionUnlocksWhenItsConditionsAreMet()
        {
            string folder;
            using (GameServer server = StartServer())
            using (GameRun run = new GameRun())
            {
                // The save folder outlives this GameRun so the reload at the end can open the same
                // save.
                folder = run.SaveFolder;
                // Region sf asks for 50,000 viewers and 30,000 likes in the desert and 100 stars on Zoofreeca TV.
                Common.PlatformInfo local = new Common.PlatformInfo(true);
                local.TotalViewer = 50000;
                local.TotalLikeCount = 30000;
                Common.PlatformInfo zoo = new Common.PlatformInfo(true);
                zoo.TotalStarCount = 100;
                // Both platforms' records meet the sf region's thresholds exactly. The sf progress
                // is therefore expected to read complete with its activation button enabled, while
                // arcade's button stays disabled.
                SaveUser("me", "plf_desert_local_tv", Platforms("plf_desert_local_tv", local, "plf_zoofreeca_tv", zoo));
                run.Start();

                Program.Deliver("UIManager: ShowPlatformPanel");
                Program.Deliver(kPanel + ": ShowPlatformSelectionWindow");
                run.Run(10);

                Transform window = GameObject.Find(kWindow).transform;
                Transform desert = window.Find("Selection/Contents/Region_Desert_01");
                Transform sf = window.Find("Selection/Contents/Region_SF_01");
                Transform arcade = window.Find("Selection/Contents/Region_Arcade_01");
                // Only the current platform, desert local TV, is open and carries the active sign.
                // Oasis Live is locked, and sf's buildings stay hidden until that region is
                // unlocked.
                Assert.False(Active(desert, "Buildings/plf_desert_local_tv/Lock"));
                Assert.True(Active(desert, "Buildings/plf_oasis_live/Lock"));
                Assert.True(Active(desert, "Buildings/plf_desert_local_tv/Active Sign"));
                Assert.False(Active(sf, "Buildings"));
                Assert.Equal("Common/complete", Text(sf, "Progress Panel/Progress 2/Count"));
                Assert.True(sf.Find("Progress Panel/Activation Button").GetComponent<Button>().interactable);
                Assert.False(arcade.Find("Progress Panel/Activation Button").GetComponent<Button>().interactable);
                Assert.Equal("Desert Local TV", Text(window, "Selection/Platform Info Panel/Name"));
                Assert.Equal("Common/selected", Text(window, "Selection/Platform Info Panel/Button/Text"));

                // A locked platform can be looked at but not chosen.
                desert.Find("Buildings/plf_oasis_live").GetComponent<PlatformBuilding>().OnPointerClick(null);
                // OnPointerClick is called with null event data. The info panel switches to the
                // locked platform and its button reads no_select, and the ActivateCurrentPlatform
                // that follows leaves the current key unchanged.
                run.Run(2);
                Assert.Equal("Common/no_select", Text(window, "Selection/Platform Info Panel/Button/Text"));
                Program.Deliver(kWindow + ": ActivateCurrentPlatform");
                run.Run(2);
                Assert.Equal("plf_desert_local_tv", CoreManager.Instance.CurrentPlatformKey);

                // This time the click goes through Program.Deliver by full scene path. Zoofreeca
                // TV is in the save, so it can be made current.
                Program.Deliver(kWindow + "/Selection/Contents/Region_Desert_01/Buildings/plf_zoofreeca_tv: OnPointerClick");
                run.Run(2);
                Assert.Equal("Zoofreeca TV", Text(window, "Selection/Platform Info Panel/Name"));
                Program.Deliver(kWindow + ": ActivateCurrentPlatform");
                run.Run(2);
                Assert.Equal("plf_zoofreeca_tv", CoreManager.Instance.CurrentPlatformKey);
                Transform panel = GameObject.Find(kPanel).transform;
                // The max viewer figure follows the newly current platform: 6,000 here, against
                // desert's 1,000 in the first test.
                Assert.Equal("Lobby/plf_info_max_viewer: 6,000", Text(panel, "Panel/Basic Information/Max Viewer"));
                // Zoofreeca TV favours the devastator by one step, and no other category.
                Assert.True(Active(panel, "Panel/Action Feedback/Devastator/Condition/Good/1"));
                Assert.False(Active(panel, "Panel/Action Feedback/Devastator/Condition/Good/2"));
                Assert.False(Active(panel, "Panel/Action Feedback/Attention/Condition/Good/1"));

                // Arcade's conditions are not met: asking for it changes nothing.
                arcade.Find("Progress Panel/Activation Button").GetComponent<Button>().onClick.Invoke();
                run.Run(2);
                Common.RegionInfo arcadeInfo;
                CoreManager.Instance.GetRegionInfo("rgn_arcade_01", out arcadeInfo);
                Assert.False(arcadeInfo.Unlocked);

                // Star and like totals are read before unlocking sf so that the region's rewards
                // can be checked as a difference: +100 stars and +10,000 likes.
                int star = CoreManager.Instance.CurrentStar;
                int like = CoreManager.Instance.CurrentLike;
                sf.Find("Progress Panel/Activation Button").GetComponent<Button>().onClick.Invoke();
                run.Run(4);

                // Unlocking sf also moves the player into that region, makes Tatooine TV current
                // and reveals sf's buildings.
                Assert.Equal("rgn_sf_01", CoreManager.Instance.CurrentRegionKey);
                Assert.Equal("plf_tatooine_tv", CoreManager.Instance.CurrentPlatformKey);
                Assert.Equal(star + 100, CoreManager.Instance.CurrentStar);
                Assert.Equal(like + 10000, CoreManager.Instance.CurrentLike);
                Assert.True(Active(sf, "Buildings"));
                Assert.Equal("Tatooine TV", Text(window, "Selection/Platform Info Panel/Name"));

                Transform dialogue = GameObject.Find("/Canvas/Lobby/Reward Dialogue").transform;
                List<string> shown = new List<string>();
                // Each OnClickNextReward advances the dialogue, so the loop records every reward
                // line or single-line message, in order, until both views are hidden.
                while (Active(dialogue, "Reward Dialogue") || Active(dialogue, "Single Line Dialogue"))
                {
                    shown.Add(Active(dialogue, "Reward Dialogue")
                        ? Text(dialogue, "Reward Dialogue/Name") + " " + Text(dialogue, "Reward Dialogue/Count")
                        : Text(dialogue, "Single Line Dialogue/Description"));
                    Program.Deliver("/Canvas/Lobby/Reward Dialogue: OnClickNextReward");
                }
                // The first two entries are the star and like amounts checked above, with the like
                // count written with a separator.
                Assert.Equal(new[] { "Star X100", "Like X10,000", "Sf Set", "Rainbow Set", "Sushi Set" }, shown);
                Assert.Empty(run.Errors);
            }

            // A fresh GameRun on the same folder reloads the save, and the sf unlock and Tatooine
            // TV must survive the restart.
            using (GameRun run = new GameRun(folder))
            {
                run.Start();
                Assert.Equal("plf_tatooine_tv", CoreManager.Instance.CurrentPlatformKey);
                Common.RegionInfo info;
                Assert.True(CoreManager.Instance.GetRegionInfo("rgn_sf_01", out info) && info.Unlocked);
            }
        }

        [Fact]
        public void ARunsEndFeedsThePlatformRecordsRewardsOnceAndTheRanking()
        {
            using (GameServer server = StartServer())
            using (GameRun run = new GameRun())
            {
                Common.PlatformInfo desert = new Common.PlatformInfo(true);
                // The save starts at 11,900 total viewers with rewards 1, 3, 4 and 5 taken. A
                // 600-viewer run lifts the total to 11,900 + 600 = 12,500, and rewards 2 and 6 are
                // then expected to be taken. The record of 700 stays because 600 is lower.
                desert.TotalViewer = 11900;
                desert.ViewerRecord = 700;
                desert.AchieveReward1 = desert.AchieveReward3 = desert.AchieveReward4 = desert.AchieveReward5 = true;
                SaveUser("me", "plf_desert_local_tv", Platforms("plf_desert_local_tv", desert));
                run.Start();
                int like = CoreManager.Instance.CurrentLike;

                GameOver(run, 600);

                Common.PlatformInfo info;
                CoreManager.Instance.GetPlatformInfo("plf_desert_local_tv", out info);
                Assert.Equal(12500, (int)info.TotalViewer);
                Assert.Equal(700, (int)info.ViewerRecord);
                Assert.True(info.AchieveReward2 && info.AchieveReward6);
                // After the run, a chair heads the owned SEQs and Oasis Live is unlocked and
                // marked brand new, which IsExistBrandNewPlatform reports.
                Assert.Equal("seq_chair_classic_b_01", CoreManager.Instance.OwnedSEQs[0].DataKey);
                CoreManager.Instance.GetPlatformInfo("plf_oasis_live", out info);
                Assert.True(info.Unlocked && info.BrandNew);
                Assert.True(CoreManager.Instance.IsExistBrandNewPlatform());

                // A second run of 800 beats the 700 record. The like total read before the first
                // run must still be the same after the second.
                GameOver(run, 800);
                CoreManager.Instance.GetPlatformInfo("plf_desert_local_tv", out info);
                Assert.Equal(800, (int)info.ViewerRecord);
                Assert.Equal(like, CoreManager.Instance.CurrentLike);

                Transform panel = GameObject.Find(kPanel).transform;
                Program.Deliver("UIManager: ShowPlatformPanel");
                // The only score this server has seen is the player's, so the ranking shows them
                // first with 800. The New icon on the selection button goes with the brand-new
                // Oasis Live.
                RunUntil(run, () => Active(panel, "Panel/Ranking/My Slot"));
                Assert.Equal(new[] { "#1", "me", "<sprite=12> 800" }, Slot(panel, "My Slot"));
                Assert.True(Active(panel, "Panel/Platform Selection Button/New Icon"));
                Assert.Empty(run.Errors);
            }
        }

        private static GameServer StartServer()
        {
            // Callers create the server before the GameRun and call run.Start() afterwards, so
            // GAME_SERVER_URL holds this server's address by the time the game starts.
            GameServer server = new GameServer(GameServer.FreePort());
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            return server;
        }

        // What an earlier session left in the save.
        private static void SaveUser(string uuid, string platform_key, Dictionary<string, Common.PlatformInfo> platforms)
        {
            // The JSON property names come from the anonymous object as written: UUID,
            // CurrentPlatformKey and Platforms. Each test calls this before run.Start(), so the
            // save is in place when the game loads.
            PlayerPrefs.SetString("user_data", JsonConvert.SerializeObject(new { UUID = uuid, CurrentPlatformKey = platform_key, Platforms = platforms }));
            PlayerPrefs.Save();
        }

        private static Dictionary<string, Common.PlatformInfo> Platforms(params object[] pairs)
        {
            Dictionary<string, Common.PlatformInfo> platforms = new Dictionary<string, Common.PlatformInfo>();
            // Arguments alternate key and info; for example ("plf_zoofreeca_tv", zoo) adds one
            // entry. An odd count fails at pairs[i + 1], a wrong type fails at the cast, and a
            // repeated key fails in Dictionary.Add.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                platforms.Add((string)pairs[i], (Common.PlatformInfo)pairs[i + 1]);
            }
            return platforms;
        }

        // Another player's score, as their game reports it at a run's end.
        private static void Report(GameServer server, string user_id, int score)
        {
            // The leaderboard name is the desert platform's key without its plf_ prefix.
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                { "leaderboard", "desert_local_tv" }, { "userid", user_id }, { "score", score.ToString() }
            };
            using (HttpClient http = new HttpClient())
            {
                // .Result blocks until the post finishes, and EnsureSuccessStatusCode throws on a
                // non-success status. A rejected report therefore fails the test here rather than
                // at a later ranking assertion.
                http.PostAsync(server.Url + "/ranking/report", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
            }
        }

        // The game over GameManager sends, then time for the report to reach the server.
        private static void GameOver(GameRun run, int viewer_count)
        {
            // Only ViewerCount is set on the event before it is queued.
            EvntGameOver e = EventManager.Instance.GetEvent<EvntGameOver>();
            e.ViewerCount = viewer_count;
            EventManager.Instance.QueueEvent(e);
            run.Run(2);
            // The 200 ms sleep is wall-clock time for the HTTP report, with two frames before it
            // and two after. On a slow machine the report may still be in flight when this
            // returns.
            Thread.Sleep(200);
            run.Run(2);
        }

        private static void RunUntil(GameRun run, Func<bool> done)
        {
            // This allows at most 400 frames with a 5 ms sleep each, about two seconds plus frame
            // time. On timeout it returns without failing, so the caller's next assertion is what
            // reports the problem.
            for (int i = 0; i < 400 && !done(); i++)
            {
                run.Run(1);
                Thread.Sleep(5);
            }
        }

        private static bool Active(Transform root, string path)
        {
            // Transform.Find returns null for a wrong path, which surfaces as a
            // NullReferenceException. activeInHierarchy is also false when any parent is inactive,
            // not only the object itself.
            return root.Find(path).gameObject.activeInHierarchy;
        }

        private static string Text(Transform root, string path)
        {
            // This throws as well when the object found has no TextMeshProUGUI.
            return root.Find(path).GetComponent<TextMeshProUGUI>().text;
        }

        private static string[] Slot(Transform panel, string slot)
        {
            string path = "Panel/Ranking/" + slot;
            // The order is rank, name, score, matching the expected arrays in the tests, such as
            // "#3", "me" and the score text.
            return new[] { Text(panel, path + "/Rank/Count"), Text(panel, path + "/Name"), Text(panel, path + "/Score") };
        }
    }
}
