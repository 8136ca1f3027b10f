/*
 * Drives the base camp's lobby through messages delivered by path, queued events and direct
 * CoreManager calls, then checks rooms, UI entries and saved state after a set number of frames.
 * Each test gets a fresh GameRun from the field initializer, so its save folder exists before any
 * save is written. Tests that seed a save write the user JSON into PlayerPrefs and then build the
 * scene themselves. Waits go through GameRun.Seconds, which runs 60 frames per second plus one, so
 * 1.5 seconds is 91 frames. Persistence checks dispose the run, start a second GameRun on the same
 * folder and read the restored state.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The base camp: its rooms follow the lobby menu, the studio's equipment, the deliveries, the vehicle shop and the
    /// rental shop; the rooms wait for their animators' clips.
    /// </summary>
    public class BaseCampTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for every test, so each test gets its own
        /// run and its own temporary save folder.
        /// </summary>
        private readonly GameRun _run = new GameRun();

        public void Dispose()
        {
            // Runs after every test, including the ones that already disposed _run themselves
            // before restarting on its folder.
            _run.Dispose();
        }

        [Fact]
        public void TheLobbyMenuMovesTheBaseCampToTheMatchingRoomAndTheCameraToItsNode()
        {
            // No save is written first, so the run starts as a new user and Start passes the
            // intro.
            _run.Start();
            _run.Seconds(2f);
            Transform camera = GameObject.Find("/Cameras/Lobby Camera").transform;

            // The lobby opens on the garage with the current vehicle's brand booth.
            AssertRoom("Garage");
            Assert.NotNull(Room("Garage/Brand Booth/Brand_Booth_Devils"));

            // Each pair is a UIManager message and the room it should leave as the only active
            // one; the list ends on the garage so the menu type check below sees Garage again.
            string[][] moves =
            {
                new[] { "MoveToBroadcasting", "Studio" }, new[] { "MoveToDelivery", "Delivery" },
                new[] { "MoveToVehicleShop", "Vehicle Shop" }, new[] { "MoveToGarage", "Garage" }
            };
            foreach (string[] move in moves)
            {
                Player.Program.Deliver("/UIManager: " + move[0]);
                // 1.5 seconds (91 frames) gives the room switch and the camera move time to finish
                // before the checks.
                _run.Seconds(1.5f);
                AssertRoom(move[1]);
                // The camera must sit exactly on the node named after the room, not merely be on
                // its way there.
                Assert.Equal(GameObject.Find("/Cameras/Lobby Camera Nodes/" + move[1]).transform.position, camera.position);
            }
            Assert.Equal(Common.LobbyMenuType.Garage, UIManager.Instance.CurrentLobbyMenuType);

            // A selected vehicle's model stands on the garage's spawn spot.
            GDEVehicleData ace = new GDEVehicleData("vhc_Ace_01");
            // The selection goes through the event queue rather than a delivered message, so two
            // frames are run for it to be handled.
            EvntLobbySelectVehicle select = new EvntLobbySelectVehicle { VehicleData = ace };
            EventManager.Instance.QueueEvent(select);
            _run.Run(2);
            // The spawned model is expected under the spawn spot with the model id as its name;
            // null means nothing was spawned there.
            Transform model = Room("Garage/Spawn Spot/Model_Ace_01");
            Assert.NotNull(model);

            // After a while it shows its skill with its effects, which go off when the skill's clip ends.
            _run.Seconds(2.5f);
            // 2.5 seconds after the spawn the effects child is expected on; two seconds later it
            // must be off again.
            Assert.True(model.Find("Effects").gameObject.activeSelf);
            _run.Seconds(2f);
            Assert.False(model.Find("Effects").gameObject.activeSelf);
            // Any error, exception or assert the engine logged during the whole test fails it.
            Assert.Empty(_run.Errors);
        }

        [Fact]
        public void TheStudioListsEquipmentPreviewsAndEquipsItAndTheStatusFollows()
        {
            // The first owned equipment is brand-new, so the classic set and the chair category
            // should carry the New mark while the nature set should not.
            Save(new JObject
            {
                { "UUID", "camp" },
                { "OwnedSEQs", new JArray(SEQ("seq_chair_classic_b_01", true), SEQ("seq_cabinet_classic_b_01", false), SEQ("seq_chair_nature_01", false)) }
            });
            // Built directly rather than through Start, so no intro is passed and no run tutorials
            // are marked.
            Player.GameScene.Build();
            _run.Seconds(2f);
            Player.Program.Deliver("/UIManager: MoveToBroadcasting");
            _run.Seconds(1.5f);

            // By set: the sets the desert region unlocks are open, the classic set holds a brand-new chair.
            Transform broadcasting = GameObject.Find("/Canvas/Lobby/Broadcasting").transform;
            Transform sets = broadcasting.Find("Selection/SEQ Set");
            // Names lists only active children in hierarchy order, so this checks both which sets
            // are shown and their order.
            Assert.Equal(new[] { "seqset_classic", "seqset_nature", "seqset_sushi", "seqset_rainbow", "seqset_sf", "seqset_golden", "seqset_arcade", "seqset_christmas" }, Names(sets));
            Assert.True(Active(sets, "seqset_classic/New") && !Active(sets, "seqset_classic/Locked"));
            Assert.True(!Active(sets, "seqset_nature/New") && Active(sets, "seqset_sushi/Locked"));

            // By category: the chair category carries the brand-new mark.
            Player.Program.Deliver("/Canvas/Lobby/Broadcasting: AssignSortMode 2");
            _run.Run(2);
            Assert.Equal(10, Names(sets).Count);
            Assert.True(Active(sets, "Chair/New") && !Active(sets, "Camera/New"));
            Player.Program.Deliver("/Canvas/Lobby/Broadcasting: AssignSortMode 1");
            _run.Run(2);

            // The classic set lists the owned classic equipment only.
            Click(sets, "seqset_classic");
            _run.Seconds(1f);
            Transform seqs = broadcasting.Find("Selection/SEQ");
            // The nature chair is owned but belongs to another set, so it is not listed here.
            Assert.Equal(new[] { "seq_chair_classic_b_01", "seq_cabinet_classic_b_01" }, Names(seqs));

            // Selecting the chair previews it in the studio and clears its brand-new mark.
            Click(seqs, "seq_chair_classic_b_01");
            _run.Seconds(1f);
            Transform info = broadcasting.Find("Selection/SEQ Information");
            Assert.True(info.gameObject.activeSelf && Active(info, "Equip") && !Active(info, "Equipped"));
            Assert.Equal("Vehicle HP Max Increment +5", info.Find("Ability 1").GetComponent<TextMeshProUGUI>().text);
            Assert.False(Active(seqs, "seq_chair_classic_b_01/New"));
            // Index 0 is the chair, the first entry of the saved OwnedSEQs, so the cleared mark
            // must reach the core data and not only the UI.
            Assert.False(CoreManager.Instance.OwnedSEQs[0].BrandNew);
            Assert.Equal(1, Room("Studio/Equipments/Chair").childCount);
            // Previewing places a chair in the studio yet leaves the status at 0; only activating
            // below applies the +5.
            Assert.Equal(0.0f, CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_HP_Max_Increment));

            // Activating equips it: saved, the status grows, the studio keeps one chair.
            Player.Program.Deliver("/Canvas/Lobby/Broadcasting/Selection/SEQ Information: Activate");
            _run.Seconds(1f);
            Assert.Equal(new[] { "seq_chair_classic_b_01" }, CoreManager.Instance.ActivatedSingleSEQs);
            Assert.Equal("seq_chair_classic_b_01", CoreManager.Instance.GetActiveSingleSEQ(Common.StudioEquipmentType.Chair));
            Assert.Equal(5.0f, CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_HP_Max_Increment));
            Assert.True(Active(info, "Equipped") && !Active(info, "Equip"));
            // Counting active children checks that equipping did not leave the preview and an
            // equipped copy both shown.
            Assert.Equal(1, ActiveChildren(Room("Studio/Equipments/Chair")));

            // Returning takes the previewed cabinet off again.
            Player.Program.Deliver("/Canvas/Lobby/Broadcasting: ReturnToSEQ");
            _run.Seconds(1f);
            // Back in the list, the chair shows Equipped while the cabinet, never activated, does
            // not.
            Assert.True(Active(seqs, "seq_chair_classic_b_01/Equipped") && !Active(seqs, "seq_cabinet_classic_b_01/Equipped"));
            Click(seqs, "seq_cabinet_classic_b_01");
            _run.Seconds(1f);
            Assert.Equal(1, ActiveChildren(Room("Studio/Equipments/Cabinet")));
            Player.Program.Deliver("/Canvas/Lobby/Broadcasting: ReturnToSEQ");
            _run.Seconds(1f);
            // Leaving the previewed but unequipped cabinet hides it again and closes the
            // information panel.
            Assert.Equal(0, ActiveChildren(Room("Studio/Equipments/Cabinet")));
            Assert.False(info.gameObject.activeSelf);
            Assert.Empty(_run.Errors);

            // The next start puts the equipped chair back in the studio.
            string folder = _run.SaveFolder;
            // The first run is disposed before the second starts on the same folder, so its log
            // handler is removed and the engine loop reset before the new run.
            _run.Dispose();
            using (GameRun again = new GameRun(folder))
            {
                again.Start();
                // Checked right after Start, so the equipped chair must be restored during boot,
                // not on entering the studio.
                Assert.Equal(new[] { "seq_chair_classic_b_01" }, CoreManager.Instance.ActivatedSingleSEQs);
                Assert.Equal(1, ActiveChildren(Room("Studio/Equipments/Chair")));
                Assert.Empty(again.Errors);
            }
        }

        [Fact]
        public void DeliveryBoxesOpenByRarityRollAndPayEachRewardOnce()
        {
            // The save holds three unpicked rewards in slot order: a rare reward of 20 stars, an
            // epic vehicle and a common reward of 500 likes.
            Save(new JObject
            {
                { "UUID", "camp" },
                { "NextDeliveryGameCount", 3 },
                { "DeliveryRewards", new JArray(
                    Reward(Common.DeliveryRewardType.Star, Common.Rarity.Rare, "", 20),
                    Reward(Common.DeliveryRewardType.Vehicle, Common.Rarity.Epic, "vhc_Tracer_01", 0),
                    Reward(Common.DeliveryRewardType.Like, Common.Rarity.Common, "", 500)) }
            });
            Player.GameScene.Build();
            _run.Seconds(2f);

            // Entering the delivery room calls the moving mart; when it has opened, the boxes open with their rarity.
            Player.Program.Deliver("/UIManager: MoveToDelivery");
            _run.Seconds(2f);
            // Two seconds in, the first slot's reward box is not yet shown in the hierarchy.
            Assert.False(Room("Delivery/Slots/1/Reward Box").gameObject.activeInHierarchy);
            _run.Seconds(3.5f);
            Assert.True(Room("Delivery/Shop Man").gameObject.activeSelf);
            string[] rarities = { "Rare", "Epic", "Common" };
            string[] models = { "Delivery_Money_Star_01", "Model_Tracer_01", "Delivery_Money_Like_01" };
            for (int i = 0; i < 3; ++i)
            {
                Transform slot = Room("Delivery/Slots/" + (i + 1));
                // Each slot must show its own reward's rarity both closed and open, with exactly
                // one rarity effect active under Rarity Effects.
                Assert.True(Active(slot, "Rarity Effects/" + rarities[i]) && Active(slot, "Rarity Effects Open/" + rarities[i]));
                Assert.Equal(1, ActiveChildren(slot.Find("Rarity Effects")));
                Assert.NotNull(slot.Find(models[i]));
            }

            // Each roll lands on a box not picked yet and pays it; the button then finalizes.
            List<int> picked = new List<int>();
            // Only Picked phases are recorded, so picked holds one slot index per roll, in roll
            // order.
            EventManager.Instance.AddListener<EvntLobbyDeliveryPhase>(e =>
            {
                if (e.Phase == EvntLobbyDeliveryPhase.PhaseType.Picked)
                {
                    picked.Add(e.PickedSlotIndex);
                }
            });
            for (int roll = 1; roll <= 3; ++roll)
            {
                // Each roll takes two messages: the first rolls and pays one box within 6 seconds
                // (361 frames), the second moves on within 4 seconds.
                Player.Program.Deliver("/UIManager: ProgressDelivery");
                _run.Seconds(6f);
                Assert.Equal(roll, picked.Count);
                // After roll 1 two rewards remain, after roll 3 none, and the reward just rolled
                // is marked Picked in the core data.
                Assert.Equal(3 - roll, CoreManager.Instance.CalculateDeliveryRewardRemainCount());
                Assert.True(CoreManager.Instance.DeliveryRewards[picked[roll - 1]].Picked);

                Player.Program.Deliver("/UIManager: ProgressDelivery");
                _run.Seconds(4f);
            }
            // The sorted set drops duplicates, so together with the count of 3 checked in the last
            // roll this shows every slot was picked exactly once.
            Assert.Equal(new[] { 0, 1, 2 }, new SortedSet<int>(picked));
            Assert.False(Room("Delivery/Shop Man").gameObject.activeSelf || Room("Delivery/Slots/1").gameObject.activeSelf);
            // The totals equal the seeded rewards, 20 stars and 500 likes, each paid once; the
            // vehicle is owned and marked brand-new.
            Assert.Equal(20, CoreManager.Instance.CurrentStar);
            Assert.Equal(500, CoreManager.Instance.CurrentLike);
            Assert.True(CoreManager.Instance.IsOwnedVehicle("vhc_Tracer_01") && CoreManager.Instance.IsBrandNewVehicle("vhc_Tracer_01"));

            // Nothing more to progress: the rewards are not paid twice.
            Player.Program.Deliver("/UIManager: ProgressDelivery");
            // A fourth ProgressDelivery with nothing left must leave the star total unchanged.
            _run.Seconds(3f);
            Assert.Equal(20, CoreManager.Instance.CurrentStar);
            Assert.Empty(_run.Errors);

            // After a restart the paid delivery stays paid and no new one comes before three more runs.
            string folder = _run.SaveFolder;
            _run.Dispose();
            using (GameRun again = new GameRun(folder))
            {
                again.Start();
                again.Seconds(2f);
                Player.Program.Deliver("/UIManager: MoveToDelivery");
                // The same 5.5 seconds after which the first visit showed the shop man; here it
                // must stay hidden.
                again.Seconds(1.5f);
                again.Seconds(4f);
                Assert.False(Room("Delivery/Shop Man").gameObject.activeSelf);
                Assert.Equal(0, CoreManager.Instance.CalculateDeliveryRewardRemainCount());
                Assert.Equal(20, CoreManager.Instance.CurrentStar);
                Assert.Equal(500, CoreManager.Instance.CurrentLike);
                Assert.Empty(again.Errors);
            }
        }

        [Fact]
        public void TheVehicleShopsGachaBoxOpensToAnOwnedVehicleAndTheRentalShopRentsOne()
        {
            // 500 stars pays for one pick; the pick below leaves 200, so it costs 300 here.
            Save(new JObject { { "UUID", "camp" }, { "Star", 500 } });
            Player.GameScene.Build();
            _run.Seconds(2f);
            Player.Program.Deliver("/UIManager: MoveToVehicleShop");
            _run.Seconds(1.5f);

            // Picking pays the stars and owns a new vehicle, which becomes current; the pick machine starts.
            Player.Program.Deliver("CoreManager: PickVehicle");
            GDEVehicleData vehicle = CoreManager.Instance.PickedVehicleData;
            Assert.Equal(200, CoreManager.Instance.CurrentStar);
            Assert.True(CoreManager.Instance.IsOwnedVehicle(vehicle.Key));
            Assert.Equal(vehicle.Key, CoreManager.Instance.CurrentVehicleData.Key);

            // The machine misses once or twice, then drops the box of the vehicle's rarity; it opens to the vehicle on its brand booth.
            List<GDEVehicleData> results = new List<GDEVehicleData>();
            EventManager.Instance.AddListener<EvntLobbyVehicleShopResult>(e => results.Add(e.PickedVehicleData));
            List<string> boxes = new List<string>();
            // Up to 900 frames (15 seconds), stopping once the result event arrives; every frame
            // records every gacha box then present, so the same box can appear many times.
            for (int i = 0; i < 15 * 60 && results.Count == 0; ++i)
            {
                _run.Run(1);
                foreach (GachaBox gacha in Room("Vehicle Shop/Locations/Box").GetComponentsInChildren<GachaBox>())
                {
                    boxes.Add((gacha.Picked ? "picked " : "missed ") + gacha.name);
                }
            }
            // The first recorded box was a miss, and the last, recorded on the frame the result
            // came, is the picked box named after the vehicle's rarity.
            Assert.Contains("missed", boxes[0]);
            Assert.Equal("picked Gacha_Box_" + GameLogicUtility.ConvertToRarity(vehicle.rarity), boxes[boxes.Count - 1]);
            _run.Seconds(1f);
            Assert.Equal(new[] { vehicle.Key }, results.ConvertAll(r => r.Key));
            Assert.True(Room("Vehicle Shop/Effects/Box Open").gameObject.activeSelf);
            // FindActive looks under both the base camp and the object pool manager for an active
            // object of that name.
            Assert.NotNull(FindActive(vehicle.model_id));
            Assert.NotNull(FindActive("Brand_Booth_" + BoothName(vehicle.brand)));

            // Finalizing clears the shop for the next pick.
            Player.Program.Deliver("CoreManager: FinalizeVehicleShop");
            // Two frames are enough for the finalize to hide the model and the effect and to clear
            // the picked vehicle.
            _run.Run(2);
            Assert.Null(FindActive(vehicle.model_id));
            Assert.False(Room("Vehicle Shop/Effects/Box Open").gameObject.activeSelf);
            Assert.Null(CoreManager.Instance.PickedVehicleData);

            // The rental shop rents a vehicle into a slot, shown in the garage at the rental booth.
            Player.Program.Deliver("/UIManager: MoveToGarage");
            _run.Seconds(1.5f);
            // Renting slot 1 takes effect at once; the rented vehicle stays unowned and shows in
            // the garage after a second.
            Player.Program.Deliver("CoreManager: RentVehicle 1");
            string rented = CoreManager.Instance.GetRentalShopVehicleKey(1);
            Assert.False(CoreManager.Instance.IsOwnedVehicle(rented));
            Assert.Equal(1, CoreManager.Instance.RentedSlotIndex);
            _run.Seconds(1f);
            Assert.NotNull(Room("Garage/Brand Booth/Brand_Booth_Rental_Shop/Sign").GetComponent<BCRentalCarSign>());
            Assert.NotNull(Room("Garage/Spawn Spot/" + new GDEVehicleData(rented).model_id));
            Assert.Empty(_run.Errors);

            // The restart checks that the owned pick, the 200 stars, the rented slot and that
            // slot's vehicle key all come back from the save folder.
            string folder = _run.SaveFolder;
            _run.Dispose();
            using (GameRun again = new GameRun(folder))
            {
                again.Start();
                Assert.True(CoreManager.Instance.IsOwnedVehicle(vehicle.Key));
                Assert.Equal(200, CoreManager.Instance.CurrentStar);
                Assert.Equal(1, CoreManager.Instance.RentedSlotIndex);
                Assert.Equal(rented, CoreManager.Instance.GetRentalShopVehicleKey(1));
                Assert.Empty(again.Errors);
            }
        }

        [Fact]
        public void ANewDeliveryComesEveryThreeRunsWithAVehicleOrEquipmentNotOwnedYetOrMoney()
        {
            // The next delivery is due at game 3 and three games have been played, with no rewards
            // saved, so entering the delivery room must produce three new ones.
            Save(new JObject
            {
                { "UUID", "camp" },
                { "NextDeliveryGameCount", 3 },
                { "GameStatistics", new JObject { { "TotalGameCount", 3.0f } } }
            });
            Player.GameScene.Build();
            _run.Seconds(2f);
            Player.Program.Deliver("/UIManager: MoveToDelivery");
            _run.Seconds(6f);

            Assert.Equal(3, CoreManager.Instance.CalculateDeliveryRewardRemainCount());
            Assert.True(Room("Delivery/Shop Man").gameObject.activeSelf && Room("Delivery/Slots/3/Reward Box").gameObject.activeInHierarchy);
            // Each generated reward is checked by type: a vehicle not owned yet with its data's
            // rarity, equipment from set 1 or 2, or money with a positive count and a rarity from
            // Common to Epic.
            foreach (Common.DeliveryRewardInfo reward in CoreManager.Instance.DeliveryRewards)
            {
                switch (reward.RewardType)
                {
                    case Common.DeliveryRewardType.Vehicle:
                        Assert.False(CoreManager.Instance.IsOwnedVehicle(reward.RewardDataKey));
                        Assert.Equal(GameLogicUtility.ConvertToRarity(new GDEVehicleData(reward.RewardDataKey).rarity), reward.Rarity);
                        break;
                    case Common.DeliveryRewardType.StudioEquipment:
                        int set_id = new GDEStudioEquipmentData(reward.RewardDataKey).set_id;
                        Assert.True(set_id == 1 || set_id == 2);
                        break;
                    default:
                        Assert.True(reward.Count > 0 && reward.Rarity >= Common.Rarity.Common && reward.Rarity <= Common.Rarity.Epic);
                        break;
                }
            }
        }

        [Fact]
        public void TheShopAndTheStudioRefuseWhatTheUserCannotHaveAndAnEquipmentReplacesItsCategorysOwn()
        {
            // 299 stars is one short of the 300 a pick cost in the vehicle shop test.
            Save(new JObject
            {
                { "UUID", "camp" },
                { "Star", 299 },
                { "OwnedSEQs", new JArray(SEQ("seq_chair_classic_b_01", false), SEQ("seq_chair_nature_01", false)) }
            });
            Player.GameScene.Build();
            _run.Seconds(1f);

            // The refused pick keeps every star and leaves no picked vehicle.
            Assert.False(CoreManager.Instance.PickVehicle());
            Assert.Equal(299, CoreManager.Instance.CurrentStar);
            Assert.Null(CoreManager.Instance.PickedVehicleData);
            Assert.False(CoreManager.Instance.RentVehicle(3));

            // The camera equipment is not in OwnedSEQs, so activating it is refused.
            Assert.False(CoreManager.Instance.ActivateSEQ("seq_camera_classic_b_01"));
            Assert.True(CoreManager.Instance.ActivateSEQ("seq_chair_classic_b_01"));
            Assert.True(CoreManager.Instance.ActivateSEQ("seq_chair_nature_01"));
            // Both chairs share the chair category, so the second replaces the first; the HP
            // increment of 10 then comes from the nature chair alone.
            Assert.Equal(new[] { "seq_chair_nature_01" }, CoreManager.Instance.ActivatedSingleSEQs);
            Assert.Equal(10.0f, CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_HP_Max_Increment));
            Assert.Empty(_run.Errors);
        }

        // ---- the save a previous session left, and the base camp's rooms ----

        private static void Save(JObject user)
        {
            // Written under user_data before the scene is built; the tests then expect the boot to
            // come up with these values.
            PlayerPrefs.SetString("user_data", user.ToString());
        }

        private static JObject SEQ(string key, bool brand_new)
        {
            return new JObject { { "DataKey", key }, { "BrandNew", brand_new } };
        }

        private static JObject Reward(Common.DeliveryRewardType type, Common.Rarity rarity, string key, int count)
        {
            // Enum fields are written as their int values, and every reward starts unpicked.
            return new JObject { { "RewardType", (int)type }, { "Rarity", (int)rarity }, { "RewardDataKey", key }, { "Count", count }, { "Picked", false } };
        }

        private static Transform Room(string path)
        {
            // Transform.Find returns null for a missing path, so callers either check for null or
            // fail on first use.
            return GameObject.Find("/BaseCamp").transform.Find("Rooms/" + path);
        }

        private static void AssertRoom(string active)
        {
            foreach (string room in new[] { "Garage", "Studio", "Delivery", "Vehicle Shop" })
            {
                // All four rooms are checked, so exactly the named room must be active; a name
                // outside the list expects all four inactive.
                Assert.Equal(room == active, Room(room).gameObject.activeSelf);
            }
        }

        private static List<string> Names(Transform list)
        {
            List<string> names = new List<string>();
            foreach (Transform child in list)
            {
                // Only the child's own flag is read, and only direct children are listed.
                if (child.gameObject.activeSelf)
                {
                    names.Add(child.name);
                }
            }
            return names;
        }

        private static void Click(Transform list, string entry)
        {
            // Invokes the button's listeners directly without any input; a missing entry or button
            // throws.
            list.Find(entry).GetComponent<Button>().onClick.Invoke();
        }

        private static bool Active(Transform root, string path)
        {
            Transform t = root.Find(path);
            // A missing path reads as inactive instead of throwing.
            return t != null && t.gameObject.activeSelf;
        }

        private static int ActiveChildren(Transform parent)
        {
            int count = 0;
            foreach (Transform child in parent)
            {
                count += child.gameObject.activeSelf ? 1 : 0;
            }
            return count;
        }

        private static GameObject FindActive(string name)
        {
            foreach (Transform t in GameObject.Find("/BaseCamp").GetComponentsInChildren<Transform>())
            {
                // The first active match wins, base camp before the pool, and an object under a
                // hidden parent does not count.
                if (t.name == name && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            foreach (Transform t in GameObject.Find("/ObjectPoolManager").GetComponentsInChildren<Transform>())
            {
                if (t.name == name && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static string BoothName(string brand_key)
        {
            // Drops the first 12 characters, the length of Brand_Booth_, from the brand's booth
            // prefab id, so Brand_Booth_Devils gives Devils; an id shorter than that throws.
            return new GDEBrandData(brand_key).booth_prefab_id.Substring("Brand_Booth_".Length);
        }
    }
}
