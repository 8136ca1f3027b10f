using System.Linq;
using System.Collections.Generic;
using GameDataEditor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class VehicleTests
    {
        // The start holds every vehicle's prefab, and a run loads the current vehicle's (other test files still name this step).
        internal static void RegisterPlayerVehicle(string weapon_key)
        {
            GDEVehicleData data = CoreManager.Instance.CurrentVehicleData;
            Assert.NotNull(Resources.Load<GameObject>("Prefabs/Vehicles/" + data.prefab_id + "/" + data.prefab_id));
        }

        // The signed turn from one heading to another, in degrees.
        static float Turn(float from, float to)
        {
            // The result lies in [-180, 180): from 350 to 10 gives (10 - 350 + 540) % 360 - 180 =
            // 20, a right turn of 20 degrees rather than -340. C#'s % keeps the sign of the left
            // side, so to - from must stay above -540 for the result to remain in range.
            return (to - from + 540f) % 360f - 180f;
        }

        // A citizen's car, as the world's vehicle spots deploy it, parked 20 m ahead of the player and aside by some metres.
        static GameObject ParkedCar(Transform player, float aside)
        {
            GameObject car = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Prefabs/Vehicles/Citizen_Car_01"));
            car.transform.position = player.position + player.forward * 20f + player.right * aside;
            // Same rotation as the player, so the parked car faces the way the player drives.
            car.transform.rotation = player.rotation;
            return car;
        }

        static void Deliver(GameRun run, string line)
        {
            Player.Program.Deliver(line);
            // One frame so the delivered input is handled before anything is checked.
            run.Run(1);
        }

        // From the lobby: the game-start handler, then the ready countdown until the run is on air.
        internal static void StartRunToOnAir(GameRun run)
        {
            CoreManager.Instance.StartGame();
            // Capped at 20 * 60 frames. A run that never goes on air fails at the assert instead
            // of looping forever.
            for (int i = 0; i < 20 * 60 && GameManager.Instance.Phase != Common.InGamePhaseType.InProgress; ++i)
            {
                run.Run(1);
            }
            Assert.Equal(Common.InGamePhaseType.InProgress, GameManager.Instance.Phase);
        }

        // On air and driving: the car drives by its own wheels (a player standing still gets arrested); what it met on the
        // way from the start line may have stopped it for a moment.
        internal static void StartRunDriving(GameRun run)
        {
            StartRunToOnAir(run);
            // 36 km/h is 10 m/s (36 / 3.6). The loop waits up to 5 * 60 frames for the car to pass
            // that.
            for (int i = 0; i < 5 * 60 && GameManager.Instance.GetVehicleSpeed() <= 36f; ++i)
            {
                run.Run(1);
            }
            Assert.True(GameManager.Instance.GetVehicleSpeed() > 36f);
        }

        // A house from the pool, standing on the car's line ahead of it.
        internal static GameObject HouseAhead(Transform car, float distance)
        {
            GameObject house = ObjectPoolManager.Instance.GetGameObject("D_House_01");
            house.transform.position = car.position + car.forward * distance;
            house.transform.rotation = car.rotation;
            return house;
        }

        [Fact]
        public void SteeringInputDrivesThePlayerVehicleAndItsEventsFollow()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();

                // Listeners are registered before the run starts, so the empty checks later also
                // cover the way from the start line.
                List<EvntPlayerJump> jumps = new List<EvntPlayerJump>();
                List<EvntVehicleNearMiss> near_misses = new List<EvntVehicleNearMiss>();
                List<EvntVehicleReversing> reversings = new List<EvntVehicleReversing>();
                EventManager.Instance.AddListener<EvntPlayerJump>(e => jumps.Add(e));
                EventManager.Instance.AddListener<EvntVehicleNearMiss>(e => near_misses.Add(e));
                EventManager.Instance.AddListener<EvntVehicleReversing>(e => reversings.Add(e));

                StartRunDriving(run);
                GameObject vehicle = GameManager.Instance.PlayerVehicle;
                PlayerVehicleController pvc = (PlayerVehicleController)GameManager.Instance.VehicleController;

                // The input window's steering: a touch on the right half of the screen steers the front wheels right and
                // the car turns right; letting go straightens up; the left half turns it left.
                // Each turn takes the car off the road towards the props beside it: it is set back on the road's line by hand.
                void BackOnTheRoad()
                {
                    Rigidbody car = vehicle.GetComponent<Rigidbody>();
                    // The road's line is x = 0 and heading along +z. The speed is kept but turned
                    // straight ahead, so the car does not slow down.
                    vehicle.transform.position = new Vector3(0f, vehicle.transform.position.y, vehicle.transform.position.z);
                    vehicle.transform.rotation = Quaternion.identity;
                    car.velocity = Vector3.forward * car.velocity.magnitude;
                }
                Transform wheel = vehicle.transform.Find("Mesh/WheelFL");
                float heading = vehicle.transform.eulerAngles.y;
                // A mistyped touch is passed over with a warning, and the player goes on.
                Player.Program.Deliver("/Canvas/Input/Steering: OnPointerDown 9OO 960 1");
                Deliver(run, "/Canvas/Input/Steering: OnPointerDown 900 960 1");
                run.Seconds(0.5f);
                Assert.True(pvc.Steering > 10f);
                Assert.Equal(pvc.Steering, pvc.FrontWheel.ColliderLeft.steerAngle, 3);
                // The wheel's spin can turn its angles over (y and z by half a turn): its steer is y less z, as the car sets it.
                Assert.Equal(pvc.Steering, Turn(0f, wheel.localEulerAngles.y - wheel.localEulerAngles.z), 1);
                Assert.True(Turn(heading, vehicle.transform.eulerAngles.y) > 10f);
                Deliver(run, "/Canvas/Input/Steering: OnPointerUp 900 960 1");
                run.Seconds(1f);
                Assert.True(Mathf.Abs(pvc.Steering) < 1f);
                BackOnTheRoad();
                heading = vehicle.transform.eulerAngles.y;
                Deliver(run, "/Canvas/Input/Steering: OnPointerDown 100 960 1");
                run.Seconds(0.5f);
                Assert.True(pvc.Steering < -10f);
                Assert.True(Turn(heading, vehicle.transform.eulerAngles.y) < -10f);
                Deliver(run, "/Canvas/Input/Steering: OnPointerUp 100 960 1");
                run.Seconds(1f);
                BackOnTheRoad();

                // Speed is the body's, in km/h.
                Rigidbody body = vehicle.GetComponent<Rigidbody>();
                // Speed is whole km/h within 2 of the body's: at 25 m/s that is 90, so 88 to 92
                // passes.
                Assert.InRange(pvc.Speed, Mathf.Round(body.velocity.magnitude * 3.6f) - 2f, Mathf.Round(body.velocity.magnitude * 3.6f) + 2f);
                Assert.Equal(pvc.Speed, GameManager.Instance.GetVehicleSpeed());

                // Off the ground the vehicle takes off, loses its torque, falls back, and on landing reports how far it flew
                // (the car is lifted by hand, as by a bump).
                Assert.Empty(jumps);
                // Mathf.Repeat gives z within the current tile. The loop stops once that lies
                // within 15 of 35, so between 20 and 50: at 30 into a tile, |30 - 35| = 5 stops
                // it.
                for (int i = 0; i < 300 && Mathf.Abs(Mathf.Repeat(vehicle.transform.position.z, Common.Globals.TileHeight) - 35f) > 15f; ++i)
                {
                    // It takes off 20 to 50 m into a tile: past the ring that a desert tile stands on the road, 10 m into the
                    // tile, and short of the next tile's.
                    run.Run(1);
                }
                vehicle.transform.position += new Vector3(0f, 5f, 0f);
                // The take-off point is taken after the lift, so the flight is measured from the
                // raised spot.
                Vector3 took_off = vehicle.transform.position;
                run.Seconds(0.5f);
                Assert.Single(jumps, e => e.Phase == EvntPlayerJump.PhaseType.Start);
                Assert.Equal(0f, pvc.RearWheel.ColliderLeft.motorTorque);
                for (int i = 0; i < 120 && !jumps.Exists(e => e.Phase == EvntPlayerJump.PhaseType.Done); ++i)
                {
                    run.Run(1);
                }
                Vector3 flight = vehicle.transform.position - took_off;
                Assert.Contains(jumps, e => e.Phase == EvntPlayerJump.PhaseType.InProgress);
                EvntPlayerJump landing = Assert.Single(jumps, e => e.Phase == EvntPlayerJump.PhaseType.Done);
                // The landing's distance is at least 1 m. It is no more than the horizontal flight
                // plus 0.1 m of slack; the height is left out.
                Assert.InRange(landing.Distance, 1f, new Vector2(flight.x, flight.z).magnitude + 0.1f);

                // Passing close by a parked car without touching it is a near miss; driving into one is a crash, not a near miss.
                GameObject passed = ParkedCar(vehicle.transform, 1.8f);
                run.Seconds(1.5f);
                Assert.Single(near_misses);
                Assert.Equal(passed.transform.position, near_misses[0].Location);
                GameObject hit = ParkedCar(vehicle.transform, 0f);
                List<EvntVehicleCrash> crashes = new List<EvntVehicleCrash>();
                // The crash is heard on the hit car's own EventController, not on the
                // EventManager.
                hit.GetComponent<EventController>().AddListener<EvntVehicleCrash>(e => crashes.Add(e));
                run.Seconds(1.5f);
                // Still the one from the passed car: the crash added no near miss.
                Assert.Single(near_misses);
                Assert.NotEmpty(crashes);
                Assert.Equal(vehicle, crashes[0].Vehicle);
                Assert.True(crashes[0].Speed > 50f);
                Object.Destroy(hit);
                // The drift step needs speed again. The loop waits up to 5 * 60 frames for 80
                // km/h.
                for (int i = 0; i < 5 * 60 && pvc.Speed < 80f; ++i)
                {
                    // The crash stopped the car: it gets going again.
                    run.Run(1);
                }

                // With drift enabled a hard steer breaks the rear loose; straightening up grips again and reports the drift.
                List<EvntVWDrift> drifts = new List<EvntVWDrift>();
                EventManager.Instance.AddListener<EvntVWDrift>(e => drifts.Add(e));
                pvc.NormalSFS = 5f;
                pvc.ActivateDrift(5f);
                Deliver(run, "/Canvas/Input/Steering: OnPointerDown 900 960 2");
                run.Seconds(0.5f);
                Assert.True(pvc.EnableDrift);
                Assert.True(pvc.Drifting);
                Deliver(run, "/Canvas/Input/Steering: OnPointerUp 900 960 2");
                run.Seconds(1f);
                Assert.False(pvc.Drifting);
                Assert.Single(drifts);
                Assert.True(drifts[0].Duration > 0.5f);

                // Stuck against a house it backs off; once the way ahead is clear it drives forward again.
                BackOnTheRoad();
                GameObject house = HouseAhead(vehicle.transform, 15f);
                // Reversing alone is not enough: the loop also waits for the rear wheels to take
                // negative torque, that is drive backward.
                for (int i = 0; i < 3 * 60 && !(pvc.Reversing && pvc.RearWheel.ColliderLeft.motorTorque < 0f); ++i)
                {
                    run.Run(1);
                }
                Assert.True(pvc.Reversing);
                Assert.True(pvc.RearWheel.ColliderLeft.motorTorque < 0f);
                Assert.Equal(EvntVehicleReversing.PhaseType.Start, reversings.Last().Phase);
                run.Seconds(0.5f);
                Assert.True(pvc.Reversing);
                // The house came from the pool, so it goes back to the pool instead of being
                // destroyed.
                ObjectPoolManager.Instance.ReturnGameObject(house);
                run.Run(3);
                Assert.False(pvc.Reversing);
                Assert.Equal(EvntVehicleReversing.PhaseType.End, reversings.Last().Phase);

                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheDebugPanelChangesTheVehicleTuning()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                Transform panel = GameObject.Find("/Canvas").transform.Find("InGame/Debug Vehicle Panel");
                Slider slider = panel.Find("Normal/FFS/Slider").GetComponent<Slider>();
                TextMeshProUGUI value = panel.Find("Normal/FFS/Value").GetComponent<TextMeshProUGUI>();
                TextMeshProUGUI speed = panel.Find("Information/Speed").GetComponent<TextMeshProUGUI>();

                StartRunDriving(run);
                PlayerVehicleController pvc = (PlayerVehicleController)GameManager.Instance.VehicleController;
                // The slider starts at the vehicle data's forward friction stiffness.
                Assert.Equal(CoreManager.Instance.CurrentVehicleData.forward_friction_stiffness, slider.value, 3);

                slider.value = 3f;
                Assert.Equal(3f, pvc.NormalFFS);
                // The value label shows one decimal.
                Assert.Equal("3.0", value.text);

                run.Run(3);
                // Speed is shown with three digits: 85 km/h reads "085".
                Assert.Contains(pvc.Speed.ToString("000") + "</size> km/h", speed.text);

                Assert.Empty(run.Errors);
            }
        }

        // A returning user who owns the vehicle and drives it, as the garage leaves the save.
        static void DriveOwnedVehicle(GameRun run, string vehicle_key)
        {
            run.Start();
            // The run must have started first so that "user_data" holds a save to parse.
            Newtonsoft.Json.Linq.JObject save = Newtonsoft.Json.Linq.JObject.Parse(PlayerPrefs.GetString("user_data"));
            ((Newtonsoft.Json.Linq.JArray)save["OwnedVehicles"]).Add(vehicle_key);
            save["CurrentVehicleKey"] = vehicle_key;
            PlayerPrefs.SetString("user_data", save.ToString());
            // Flushed to disk so that the next GameRun on the same folder starts with this vehicle
            // owned and chosen.
            PlayerPrefs.Save();
        }

        [Fact]
        public void TheSkillFiresTheVehiclesOwnWeaponWhenAllowed()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                List<EvntPlayerActivateBasicWeapon> activations = new List<EvntPlayerActivateBasicWeapon>();
                int deactivations = 0;
                EventManager.Instance.AddListener<EvntPlayerActivateBasicWeapon>(e => activations.Add(e));
                EventManager.Instance.AddListener<EvntPlayerDeactivateBasicWeapon>(e => deactivations++);

                StartRunDriving(run);
                Transform vehicle = GameManager.Instance.VehicleTransform;
                GDEVehicleData vehicle_data = CoreManager.Instance.CurrentVehicleData;
                int max_skill = GameLogicUtility.CalculateMaxSkillCount();
                Assert.Equal("bw_SmallDevil_Backward", vehicle.GetComponent<PlayerVehicleWeapon>().DataKey);

                // The skill button: one skill used, the Small Devil's guns fire ten bullets backward, a tenth of a second apart.
                Deliver(run, "/Canvas/InGame/Skill Button: OnPointerDown");
                // Two frames let the queued event reach the listener.
                run.Run(2);
                Assert.True(activations[0].Success);
                Assert.Equal(vehicle_data.activation_time, activations[0].Duration, 3);
                Assert.Equal(max_skill - 1, activations[0].RemainCount);
                run.Seconds(0.45f);
                BulletController[] bullets = Object.FindObjectsOfType<BulletController>();
                // At a tenth of a second apart, 0.45 s gives about five bullets. The range 4 to 6
                // allows for where the frames fall.
                Assert.InRange(bullets.Length, 4, 6);
                Vector3[] fired_at = bullets.Select(b => b.transform.position).ToArray();
                run.Run(5);
                for (int i = 0; i < bullets.Length; ++i)
                {
                    // fired_at is taken from the same array, so index i is the same bullet. Each
                    // bullet must have moved over 1 m against the car's facing, that is backward.
                    Assert.True(Vector3.Dot(bullets[i].transform.position - fired_at[i], vehicle.forward) < -1f);
                }

                // Not again while it is active; it ends after its activation time.
                Deliver(run, "/Canvas/InGame/Skill Button: OnPointerDown");
                run.Run(2);
                // The second press, while the skill is active, raised no activation event at all.
                Assert.Single(activations);
                run.Seconds(vehicle_data.activation_time);
                Assert.Equal(1, deactivations);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void AShieldMakesThePlayerInvincibleWhileItsMarkCountsDown()
        {
            string folder;
            using (GameRun run = new GameRun())
            {
                folder = run.SaveFolder;
                DriveOwnedVehicle(run, "vhc_Turtle_01");
            }

            // A second run on the kept folder, so the vehicle in the save takes effect from
            // startup.
            using (GameRun run = new GameRun(folder))
            {
                run.Start();
                StartRunDriving(run);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                GameObject mark = GameObject.Find("/Canvas 3D").transform.Find("Invincible Mark").gameObject;
                Image gauge = mark.transform.Find("Gauge/Current").GetComponent<Image>();
                Assert.False(mark.activeSelf);

                Deliver(run, "/Canvas/InGame/Skill Button: OnPointerDown");
                run.Seconds(1f);
                Assert.True(player.Invincible);
                Assert.True(mark.activeSelf);
                Assert.InRange(gauge.fillAmount, 0.7f, 0.85f);

                // Damage is ignored while it lasts; once it ends the mark goes and damage counts again.
                EvntGameTrapDamage trap = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                trap.Damage = 20;
                EventManager.Instance.QueueEvent(trap);
                run.Run(2);
                Assert.Equal(GameLogicUtility.CalculateMaxHP(), player.Health);
                run.Seconds(CoreManager.Instance.CurrentVehicleData.activation_time);
                Assert.False(player.Invincible);
                Assert.False(mark.activeSelf);
                // The same event object is queued again, still carrying 20 damage.
                EventManager.Instance.QueueEvent(trap);
                run.Run(2);
                Assert.Equal(GameLogicUtility.CalculateMaxHP() - 20, player.Health);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void DamageWaitsForTheRunIsReducedByTheVehicleAbilityAndTheSkillNeedsACount()
        {
            string folder;
            using (GameRun run = new GameRun())
            {
                folder = run.SaveFolder;
                DriveOwnedVehicle(run, "vhc_TruckTibbers_01");
            }

            using (GameRun run = new GameRun(folder))
            {
                run.Start();
                List<EvntPlayerActivateBasicWeapon> activations = new List<EvntPlayerActivateBasicWeapon>();
                EventManager.Instance.AddListener<EvntPlayerActivateBasicWeapon>(e => activations.Add(e));

                CoreManager.Instance.StartGame();
                while (GameManager.Instance.Phase != Common.InGamePhaseType.Ready)
                {
                    run.Run(1);
                }
                // Two frames after Ready, so that the player exists before its health is read.
                run.Run(2);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                int max_health = player.Health;

                // Before the run is on air nothing hurts.
                EvntGameTrapDamage trap = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                trap.Damage = 40;
                EventManager.Instance.QueueEvent(trap);
                run.Run(2);
                Assert.Equal(max_health, player.Health);

                // The Tibbers Truck takes 5% less damage.
                StartRunDriving(run);
                EventManager.Instance.QueueEvent(trap);
                run.Run(2);
                // 5% off the trap's 40 is 2, so 38 is taken: 40 * 0.95 = 38.
                Assert.Equal(max_health - 38, player.Health);

                // Once its skills are used up, the button fires nothing.
                int max_skill = GameLogicUtility.CalculateMaxSkillCount();
                for (int i = 0; i < max_skill; ++i)
                {
                    Deliver(run, "/Canvas/InGame/Skill Button: OnPointerDown");
                    // Each wait runs 0.1 s past the activation time so the skill has ended before
                    // the next press. A press while it is active raises nothing and would not use
                    // up a count.
                    run.Seconds(CoreManager.Instance.CurrentVehicleData.activation_time + 0.1f);
                }
                int fired = Object.FindObjectsOfType<ProjectileController>().Length;
                Deliver(run, "/Canvas/InGame/Skill Button: OnPointerDown");
                run.Run(2);
                // The press after the last skill is event number max_skill, counting from 0. This
                // holds only if each earlier press raised exactly one activation event.
                Assert.False(activations[max_skill].Success);
                Assert.Equal(0, activations[max_skill].RemainCount);
                // Fewer or the same number of projectiles: the last press fired none.
                Assert.InRange(Object.FindObjectsOfType<ProjectileController>().Length, 0, fired);
                Assert.Empty(run.Errors);
            }
        }
    }
}
