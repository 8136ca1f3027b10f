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
        // The player's vehicle prefab as VehicleCreator lays it out, handed to Resources where GameManager.LoadVehicle looks
        // (built inactive so that only its instances wake).
        internal static void RegisterPlayerVehicle(string weapon_key)
        {
            Player.VehiclePrefabs.Register(CoreManager.Instance.CurrentVehicleData, weapon_key);
        }

        internal static GameObject Child(GameObject root, string path)
        {
            return Player.WorldPrefabs.Child(root, path);
        }

        // From the lobby: the game-start handler, then the ready countdown until the run is on air.
        internal static void StartRunToOnAir(GameRun run)
        {
            CoreManager.Instance.StartGame();
            for (int i = 0; i < 20 * 60 && GameManager.Instance.Phase != Common.InGamePhaseType.InProgress; ++i)
            {
                run.Run(1);
            }
            Assert.Equal(Common.InGamePhaseType.InProgress, GameManager.Instance.Phase);
        }

        // On air, driving at 36 km/h: a player standing still gets arrested.
        internal static void StartRunDriving(GameRun run)
        {
            StartRunToOnAir(run);
            Transform vehicle = GameManager.Instance.VehicleTransform;
            vehicle.GetComponent<Rigidbody>().velocity = vehicle.forward * 10f;
        }

        static T Add<T>(GameObject root, string path) where T : Component
        {
            return Child(root, path).AddComponent<T>();
        }

        [Fact]
        public void SteeringInputDrivesThePlayerVehicleAndItsEventsFollow()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                RegisterPlayerVehicle(null);

                List<EvntPlayerJump> jumps = new List<EvntPlayerJump>();
                List<EvntVehicleNearMiss> near_misses = new List<EvntVehicleNearMiss>();
                List<EvntVehicleReversing> reversings = new List<EvntVehicleReversing>();
                EventManager.Instance.AddListener<EvntPlayerJump>(e => jumps.Add(e));
                EventManager.Instance.AddListener<EvntVehicleNearMiss>(e => near_misses.Add(e));
                EventManager.Instance.AddListener<EvntVehicleReversing>(e => reversings.Add(e));

                StartRunDriving(run);
                GameObject vehicle = GameManager.Instance.PlayerVehicle;
                PlayerVehicleController pvc = (PlayerVehicleController)GameManager.Instance.VehicleController;

                // Digital steering: pressing the right half steers right, releasing straightens up.
                GameObject steering_object = new GameObject("Digital Steering", typeof(RectTransform));
                steering_object.transform.SetParent(GameObject.Find("/Canvas").transform, false);
                DigitalSteering steering = steering_object.AddComponent<DigitalSteering>();
                run.Run(1);

                Vector2 right_half = (Vector2)steering_object.transform.position + new Vector2(100f, 0f);
                steering.OnPointerDown(new PointerEventData(null) { pointerId = 1, position = right_half });
                run.Seconds(0.5f);
                Assert.True(pvc.Steering > 10f);
                Assert.Equal(pvc.Steering, pvc.FrontWheel.ColliderLeft.steerAngle, 3);

                steering.OnPointerUp(new PointerEventData(null) { pointerId = 1 });
                run.Seconds(1f);
                Assert.True(Mathf.Abs(pvc.Steering) < 1f);

                // Speed follows the body's velocity, in km/h.
                vehicle.GetComponent<Rigidbody>().velocity = vehicle.transform.forward * 20f;
                run.Run(2);
                Assert.Equal(72f, pvc.Speed);
                Assert.Equal(72f, GameManager.Instance.GetVehicleSpeed());

                // On the ground the rear wheels drive; off it the vehicle takes off, loses its torque, and on landing reports how far it flew.
                Assert.True(pvc.RearWheel.ColliderLeft.motorTorque > 0f);
                Assert.Empty(jumps);
                vehicle.transform.position += new Vector3(0f, 5f, 0f);
                run.Seconds(0.5f);
                Assert.Single(jumps, e => e.Phase == EvntPlayerJump.PhaseType.Start);
                Assert.Equal(0f, pvc.RearWheel.ColliderLeft.motorTorque);
                vehicle.transform.position += new Vector3(20f, -5f, 0f);
                run.Run(2);
                Assert.Contains(jumps, e => e.Phase == EvntPlayerJump.PhaseType.InProgress);
                Assert.Single(jumps, e => e.Phase == EvntPlayerJump.PhaseType.Done && Mathf.Abs(e.Distance - 20f) < 0.01f);

                // A car passing through the near-miss zone without touching is a near miss; one that crashes is not.
                GameObject car = new GameObject("Car", typeof(Rigidbody), typeof(EventController));
                car.layer = LayerMask.NameToLayer("Vehicle");
                BoxCollider car_collider = Add<BoxCollider>(car, "Body");
                car_collider.gameObject.layer = car.layer;
                List<EvntVehicleCrash> crashes = new List<EvntVehicleCrash>();
                car.GetComponent<EventController>().AddListener<EvntVehicleCrash>(e => crashes.Add(e));

                vehicle.SendMessage("OnTriggerEnter", car_collider);
                vehicle.SendMessage("OnTriggerExit", car_collider);
                run.Run(2);
                Assert.Single(near_misses);

                vehicle.SendMessage("OnTriggerEnter", car_collider);
                vehicle.SendMessage("OnCollisionEnter", new Collision { collider = car_collider, relativeVelocity = new Vector3(0f, 0f, -20f) });
                vehicle.SendMessage("OnTriggerExit", car_collider);
                run.Run(2);
                Assert.Single(near_misses);
                Assert.Single(crashes);
                Assert.Equal(vehicle, crashes[0].Vehicle);
                Assert.Equal(72f, crashes[0].Speed);

                // With drift enabled a hard steer breaks the rear loose; straightening up grips again and reports the drift.
                List<EvntVWDrift> drifts = new List<EvntVWDrift>();
                EventManager.Instance.AddListener<EvntVWDrift>(e => drifts.Add(e));
                pvc.NormalSFS = 5f;
                pvc.ActivateDrift(5f);
                steering.OnPointerDown(new PointerEventData(null) { pointerId = 2, position = right_half });
                run.Seconds(0.5f);
                Assert.True(pvc.EnableDrift);
                Assert.True(pvc.Drifting);
                steering.OnPointerUp(new PointerEventData(null) { pointerId = 2 });
                run.Seconds(1f);
                Assert.False(pvc.Drifting);
                Assert.Single(drifts);
                Assert.True(drifts[0].Duration > 0.5f);

                // Stuck against a wall it backs off; once the way ahead is clear it drives forward again.
                GameObject wall = new GameObject("Wall");
                wall.layer = LayerMask.NameToLayer("Block");
                wall.transform.position = vehicle.transform.position + vehicle.transform.forward * 3f + Vector3.up;
                wall.AddComponent<BoxCollider>().size = new Vector3(10f, 2f, 1f);
                vehicle.GetComponent<Rigidbody>().velocity = Vector3.zero;
                run.Seconds(0.5f);
                Assert.True(pvc.Reversing);
                Assert.Single(reversings, e => e.Phase == EvntVehicleReversing.PhaseType.Start);
                Assert.True(Vector3.Dot(vehicle.GetComponent<Rigidbody>().velocity, vehicle.transform.forward) < 0f);
                run.Seconds(0.5f);
                Assert.True(pvc.Reversing);
                Object.Destroy(wall);
                run.Run(3);
                Assert.False(pvc.Reversing);
                Assert.Equal(2, reversings.Count);
                Assert.Equal(EvntVehicleReversing.PhaseType.End, reversings[1].Phase);

                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheDebugPanelChangesTheVehicleTuning()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                RegisterPlayerVehicle(null);

                GameObject panel_object = new GameObject("Debug Vehicle Panel", typeof(RectTransform));
                panel_object.transform.SetParent(GameObject.Find("/Canvas").transform, false);
                Slider slider = Add<Slider>(panel_object, "Normal/FFS/Slider");
                slider.maxValue = 10f;
                TextMeshProUGUI value = Add<TextMeshProUGUI>(panel_object, "Normal/FFS/Value");
                TextMeshProUGUI speed = Add<TextMeshProUGUI>(panel_object, "Information/Speed");
                DebugVehiclePanel panel = panel_object.AddComponent<DebugVehiclePanel>();

                StartRunDriving(run);
                PlayerVehicleController pvc = (PlayerVehicleController)GameManager.Instance.VehicleController;
                Assert.Equal(CoreManager.Instance.CurrentVehicleData.forward_friction_stiffness, slider.value, 3);

                panel.OnChangedNormalFFS(3f);
                Assert.Equal(3f, pvc.NormalFFS);
                Assert.Equal("3.0", value.text);

                GameManager.Instance.PlayerVehicle.GetComponent<Rigidbody>().velocity = Vector3.forward * 10f;
                run.Run(3);
                Assert.Equal(3f, pvc.RearWheel.ColliderLeft.forwardFriction.stiffness, 3);
                Assert.Contains("036", speed.text);

                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheSkillFiresWhenAllowedAndHealthFollowsDamageAndHealing()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();

                // The skill: one shot of the forward missile and a shield; the vehicle regains a skill every second.
                GDEBasicWeaponData weapon = new GDEBasicWeaponData("bw_Forward_Missile");
                weapon.int_1 = 1;
                weapon.float_2 = 50f;
                weapon.bool_3 = true;
                weapon.string_list_1 = new List<string> { "prj_Missile_Forward" };
                weapon.Set_string_list_1();
                GDEProjectileData missile = new GDEProjectileData("prj_Missile_Forward");
                missile.split_count = 3;
                missile.split_angle = 20f;
                GDEVehicleData vehicle_data = CoreManager.Instance.CurrentVehicleData;
                vehicle_data.ability_1_key = (int)Common.UserStatusType.Vehicle_Skill_Regeneration;
                vehicle_data.ability_1_value = 60f;
                RegisterPlayerVehicle("bw_Forward_Missile");

                GameObject bar_object = new GameObject("Health Bar", typeof(RectTransform));
                bar_object.transform.SetParent(GameObject.Find("/Canvas").transform, false);
                Image bar = Add<Image>(bar_object, "Bar");
                TextMeshProUGUI bar_text = Add<TextMeshProUGUI>(bar_object, "Text");
                bar_object.AddComponent<HealthBarController>();

                GameObject button_object = new GameObject("Basic Weapon", typeof(RectTransform));
                button_object.transform.SetParent(GameObject.Find("/Canvas").transform, false);
                Add<Animator>(button_object, "Button");
                Add<Image>(button_object, "Button/Icon");
                BasicWeaponButton button = button_object.AddComponent<BasicWeaponButton>();

                List<EvntPlayerActivateBasicWeapon> activations = new List<EvntPlayerActivateBasicWeapon>();
                List<EvntPlayerInvincible> invincibles = new List<EvntPlayerInvincible>();
                int deactivations = 0;
                EventManager.Instance.AddListener<EvntPlayerActivateBasicWeapon>(e => activations.Add(e));
                EventManager.Instance.AddListener<EvntPlayerDeactivateBasicWeapon>(e => deactivations++);
                EventManager.Instance.AddListener<EvntPlayerInvincible>(e => invincibles.Add(e));

                StartRunDriving(run);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                int max_health = GameLogicUtility.CalculateMaxHP();
                int max_skill = GameLogicUtility.CalculateMaxSkillCount();
                Assert.Equal(max_health, player.Health);
                Assert.Equal(max_skill, GameManager.Instance.AmmoCount);

                // Damage from a trap, then healing: the bar, its text and the floating health follow.
                EvntGameTrapDamage trap = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                trap.Damage = 20;
                EventManager.Instance.QueueEvent(trap);
                run.Run(3);
                Assert.Equal(max_health - 20, player.Health);
                Assert.Equal((float)(max_health - 20) / max_health, bar.fillAmount, 3);
                Assert.Equal((max_health - 20) + "/" + max_health, bar_text.text);
                Assert.Contains(Object.FindObjectsOfType<InGameFloatingHealth>(), f => f.Variation == -20);

                EvntPlayerHeal heal = EventManager.Instance.GetEvent<EvntPlayerHeal>();
                heal.Amount = 5;
                EventManager.Instance.QueueEvent(heal);
                run.Run(3);
                Assert.Equal(max_health - 15, player.Health);

                // The skill button fires: one skill used, the missile splits in three flying forward, left and right, the
                // shield makes the player invincible.
                button.OnPointerDown(null);
                run.Run(3);
                Assert.True(activations[0].Success);
                Assert.Equal(vehicle_data.activation_time, activations[0].Duration, 3);
                Assert.Equal(max_skill - 1, activations[0].RemainCount);
                Assert.True(player.Invincible);
                Assert.Contains(invincibles, e => e.Invincible);
                BulletController[] missiles = Object.FindObjectsOfType<BulletController>();
                Assert.Equal(3, missiles.Length);
                Vector3 fired_at = missiles[0].transform.position;
                run.Run(10);
                Assert.All(missiles, m => Assert.True(m.transform.position.z > fired_at.z));
                Vector3 forward = GameManager.Instance.PlayerVehicle.transform.forward;
                Assert.Equal(new[] { 0, 20, 20 }, missiles.Select(m => Mathf.RoundToInt(Vector3.Angle(forward, m.Velocity))).OrderBy(a => a));

                // Not again while it is active; damage is ignored while invincible.
                EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntInputBasciWeapon>());
                EventManager.Instance.QueueEvent(trap);
                run.Run(3);
                Assert.False(activations[1].Success);
                Assert.Equal(max_health - 15, player.Health);

                // The skill ends after its activation time, and the skill count regenerates.
                run.Seconds(vehicle_data.activation_time + 0.5f);
                Assert.Equal(1, deactivations);
                Assert.False(player.Invincible);
                Assert.Equal(max_skill, GameManager.Instance.AmmoCount);

                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void DamageWaitsForTheRunIsReducedByTheVehicleAbilityAndTheSkillNeedsACount()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                GDEVehicleData vehicle_data = CoreManager.Instance.CurrentVehicleData;
                vehicle_data.ability_1_key = (int)Common.UserStatusType.Vehicle_Hit_Damage_Decrement;
                vehicle_data.ability_1_value = 50f;
                vehicle_data.max_ammo_count = 0;
                RegisterPlayerVehicle("bw_Forward_Missile");

                List<EvntPlayerActivateBasicWeapon> activations = new List<EvntPlayerActivateBasicWeapon>();
                EventManager.Instance.AddListener<EvntPlayerActivateBasicWeapon>(e => activations.Add(e));

                CoreManager.Instance.StartGame();
                while (GameManager.Instance.Phase != Common.InGamePhaseType.Ready)
                {
                    run.Run(1);
                }
                run.Run(2);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                int max_health = player.Health;

                // Before the run is on air nothing hurts.
                EvntGameTrapDamage trap = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
                trap.Damage = 20;
                EventManager.Instance.QueueEvent(trap);
                run.Run(2);
                Assert.Equal(max_health, player.Health);

                StartRunDriving(run);
                EventManager.Instance.QueueEvent(trap);
                run.Run(2);
                Assert.Equal(max_health - 10, player.Health);

                EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntInputBasciWeapon>());
                run.Run(2);
                Assert.False(activations[0].Success);
                Assert.Equal(0, activations[0].RemainCount);
                Assert.Empty(Object.FindObjectsOfType<BulletController>());

                Assert.Empty(run.Errors);
            }
        }
    }
}
