using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HostileTests
    {
        // A hostile citizen as GameManager.SpawnHostileCitizens sets one up from its GDEHostileCitizenData.
        static HostileCitizen Spawn(GameObject obj, string data_key)
        {
            obj.SetActive(true);
            GDEHostileCitizenData data = new GDEHostileCitizenData(data_key);
            HostileCitizen hc = obj.GetComponent<HostileCitizen>();
            hc.Identifier = WorldManager.Instance.IssueCitizenID();
            hc.HCData = data;
            hc.Level = data.level;
            hc.MaxHealth = data.max_health;
            hc.Reward = data.reward;
            hc.CrimeScore = data.crime_score;
            hc.OnUsed(GameManager.Instance.ParentCitizens);
            return hc;
        }

        // A bare hostile citizen: a target with nothing of its own that acts.
        static GameObject Hostile(string name, Vector3 position)
        {
            GameObject obj = new GameObject(name);
            obj.SetActive(false);
            obj.layer = LayerMask.NameToLayer("Vehicle");
            obj.transform.position = position;
            obj.AddComponent<EventController>();
            obj.AddComponent<HostileCitizen>();
            return obj;
        }

        // A prefab of the start's (player/WorldPrefabs.cs), from the pool, placed.
        static GameObject Pooled(string prefab_id, Vector3 position)
        {
            GameObject obj = ObjectPoolManager.Instance.GetGameObject(prefab_id);
            obj.transform.position = position;
            return obj;
        }

        static Collider PlayerBody()
        {
            return GameManager.Instance.VehicleTransform.Find("Colliders/Body").GetComponent<Collider>();
        }

        [Fact]
        public void HostileCitizensFollowAndAttackThePlayerAndDieToIt()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                // The run keeps the player moving (or it is arrested), so the shells land ahead of it: bouncing bombs, a wide blast.
                GDEBasicWeaponData launcher_data = new GDEBasicWeaponData("bw_HC_Grenade_Launcher");
                launcher_data.string_list_1 = new List<string> { "HC_BouncingBomb_01" };
                launcher_data.Set_string_list_1();
                new GDEProjectileData("prj_HC_BouncingBomb_01").float_2 = 50f;
                CoreManager.Instance.CurrentVehicleData.max_health = 500;
                VehicleTests.RegisterPlayerVehicle(null);

                List<EvntPlayerUpdateHealth> health = new List<EvntPlayerUpdateHealth>();
                List<EvntCitizenDead> dead = new List<EvntCitizenDead>();
                EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(e => health.Add(e));
                EventManager.Instance.AddListener<EvntCitizenDead>(e => dead.Add(e));

                VehicleTests.StartRunDriving(run);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                Transform vehicle = GameManager.Instance.VehicleTransform;
                Vector3 target = vehicle.position;

                // A helicopter comes after the player to its place in the formation.
                GameObject heli = Pooled("Police_Helicopter_01", target + new Vector3(0f, 30f, -90f));
                Spawn(heli, "hsl_Police_Helicopter_01");
                float heli_distance = (heli.transform.position - target).magnitude;

                // A tower behind the player lobs shells at it.
                GameObject tower = Pooled("Police_Attack_Tower_01", target + new Vector3(0f, 12f, -30f));
                Spawn(tower, "hsl_Police_Attack_Tower_01");

                run.Seconds(10f);
                Assert.True((heli.transform.position - target).magnitude < heli_distance - 20f);
                Assert.Contains(health, e => e.HealthType == Common.HealthType.Damage_Explosion && e.Variation < 0);
                tower.SetActive(false);
                vehicle.GetComponent<Rigidbody>().velocity = vehicle.forward * 10f;
                run.Seconds(2f);

                // A sniper flying behind the player turns its gun down and locks on (red dot), loses it when the player turns away,
                // locks on again and shoots.
                GameObject sniper = Pooled("Police_Helicopter_02", target + new Vector3(0f, 10f, -30f));
                HCSniperController aim = sniper.GetComponent<HCSniperController>();
                List<EvntHCSniperAimInformation.PhaseType> aims = new List<EvntHCSniperAimInformation.PhaseType>();
                EventManager.Instance.AddListener<EvntHCSniperAimInformation>(e => { if (e.Owner == sniper) aims.Add(e.Phase); });
                Spawn(sniper, "hsl_Police_Helicopter_02");
                Behaviour red_dot = Object.FindObjectOfType<SniperRedDotController>().transform.Find("Red Dot").GetComponent<UnityEngine.UI.Image>();

                run.Run(6);
                Assert.Equal(EvntHCSniperAimInformation.PhaseType.Start, aims[0]);
                Assert.True(red_dot.enabled);
                vehicle.rotation = Quaternion.Euler(0f, 90f, 0f);
                run.Run(2);
                vehicle.rotation = Quaternion.identity;
                Assert.Equal(EvntHCSniperAimInformation.PhaseType.Cancel, aims[aims.Count - 1]);
                Assert.False(red_dot.enabled);
                aims.Clear();
                run.Seconds(aim.CoolDownTime + 0.2f);
                Assert.Equal(EvntHCSniperAimInformation.PhaseType.Start, aims[0]);
                Assert.Contains(EvntHCSniperAimInformation.PhaseType.InProgress, aims);
                Assert.True(red_dot.enabled);
                run.Seconds(aim.ShootTime);
                BulletController shot = System.Array.Find(Object.FindObjectsOfType<BulletController>(), b => b.Owner == sniper);
                Assert.True(Vector3.Angle(shot.Velocity, vehicle.position - sniper.transform.position) < 10f);
                shot.SendMessage("OnTriggerEnter", PlayerBody());
                sniper.SetActive(false);
                run.Run(2);
                Assert.Contains(health, e => e.HealthType == Common.HealthType.Damage_Bullet && e.Variation < 0);

                // A missile launcher fires at where the player is heading, on the ground; the player drives there and is hit.
                GameObject launcher = Pooled("Police_Attack_Tower_02", target + new Vector3(0f, 10f, -30f));
                Spawn(launcher, "hsl_Police_Attack_Tower_02");
                run.Seconds(1.1f);
                HCMissile missile = Object.FindObjectOfType<HCMissile>();
                Assert.Equal(launcher, missile.Owner);
                Assert.InRange(missile.Destination.z - target.z, 10f, 25f);
                Assert.Equal(-0.05f, missile.Destination.y, 3);
                int before_missile = player.Health;
                vehicle.position = missile.Destination;
                run.Seconds(1.5f);
                Assert.False(missile.gameObject.activeSelf);
                Assert.InRange(before_missile - player.Health, 15, 20);
                launcher.SetActive(false);
                vehicle.position = target;

                // A police car with a crane: its tasks seek the player, see it in reach and swing (it stops for that frame).
                GameObject car = Pooled("Police_Debuff_01", target + new Vector3(0f, 0f, -6f));
                GameObject crane = car.transform.Find("Crane").gameObject;
                GameObject damage_point = car.transform.Find("Crane/Damage Point").gameObject;
                HostileCitizen police = Spawn(car, "hsl_Police_Debuff_01");

                for (int i = 0; i < 60 && !damage_point.activeSelf; ++i)
                {
                    run.Run(1);
                }
                Assert.True(damage_point.activeSelf);
                Assert.True(car.GetComponent<AIVehicleController>().Stop);

                int before = player.Health;
                Vector3 velocity = vehicle.GetComponent<Rigidbody>().velocity;
                crane.SendMessage("OnTriggerEnter", PlayerBody());
                run.Run(2);
                Assert.Equal(before - 20, player.Health);
                Assert.NotEqual(velocity, vehicle.GetComponent<Rigidbody>().velocity);

                // The player rams the police car at speed and wrecks it.
                vehicle.GetComponent<Rigidbody>().velocity = vehicle.forward * 30f;
                run.Run(2);
                vehicle.SendMessage("OnCollisionEnter", new Collision { collider = car.transform.Find("Colliders/Body").GetComponent<Collider>() });
                run.Run(2);
                Assert.False(police.Alive);
                Assert.Contains(dead, e => e.Type == Common.ECitizenType.HostileCitizen && e.Killer == vehicle.gameObject);

                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void HostileCitizensSpawnAsTheCrimeLevelRises()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                VehicleTests.RegisterPlayerVehicle(null);

                VehicleTests.StartRunDriving(run);
                run.Seconds(2f);
                Assert.NotEmpty(GameManager.Instance.HostileCitizens);
                Assert.All(GameManager.Instance.HostileCitizens, hc => Assert.Equal(1, hc.GetComponent<HostileCitizen>().HCData.type));
            }
        }

        [Fact]
        public void TheJunkyardGrinderHurtsAndSlowsThePlayerAndCountsAPass()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                VehicleTests.RegisterPlayerVehicle(null);

                List<EvntPlayerPassTrap> passes = new List<EvntPlayerPassTrap>();
                EventManager.Instance.AddListener<EvntPlayerPassTrap>(e => passes.Add(e));

                VehicleTests.StartRunDriving(run);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                VehicleController pvc = GameManager.Instance.VehicleController;
                GameObject vehicle = GameManager.Instance.PlayerVehicle;

                JYGrinderController controller = Trap<JYGrinderController>("Junkyard_Grinder_01", vehicle.transform.position);
                Use(controller);
                GameObject trap = controller.gameObject;
                GameObject grinder = trap.transform.Find("Mesh/Grinders/1").gameObject;

                Collider body = PlayerBody();
                float max_speed = pvc.MaxSpeed;
                int before = player.Health;

                // In through point 1, hit by a grinder, out through point 2.
                trap.transform.Find("Colliders/Point 1").SendMessage("OnTriggerEnter", body);
                grinder.SendMessage("OnTriggerEnter", body);
                run.Run(3);
                Assert.Equal(before - 25, player.Health);
                Assert.Equal(max_speed * 0.5f, pvc.MaxSpeed, 2);
                Assert.Empty(passes);

                trap.transform.Find("Colliders/Point 1").SendMessage("OnTriggerExit", body);
                trap.transform.Find("Colliders/Point 2").SendMessage("OnTriggerExit", body);
                run.Run(2);
                Assert.Empty(passes);

                // A second run through, untouched, is a pass.
                run.Seconds(3.5f);
                trap.transform.Find("Colliders/Point 2").SendMessage("OnTriggerEnter", body);
                trap.transform.Find("Colliders/Point 1").SendMessage("OnTriggerExit", body);
                run.Run(2);
                Assert.Single(passes);
                Assert.True(passes[0].Succeed);

                Assert.Empty(run.Errors);
            }
        }

        // A hostile citizen with a body that triggers and blasts reach.
        static HostileCitizen Victim(Vector3 position)
        {
            GameObject obj = Hostile("Police_Attack_Tower_01", position);
            obj.AddComponent<Rigidbody>();
            obj.AddComponent<BoxCollider>();
            return Spawn(obj, "hsl_Police_Attack_Tower_01");
        }

        // A trap of the start's city objects, from the pool, placed.
        static T Trap<T>(string prefab_id, Vector3 position) where T : ObjectPoolEntry
        {
            return Pooled(prefab_id, position).GetComponent<T>();
        }

        static void Use(ObjectPoolEntry entry)
        {
            entry.gameObject.SetActive(true);
            entry.OnUsed(null);
        }

        [Fact]
        public void EachTrapActsOnThePlayerAndCitizensAsItsDataSays()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                CoreManager.Instance.CurrentVehicleData.max_health = 500;
                VehicleTests.RegisterPlayerVehicle(null);

                List<EvntGameExplosion> explosions = new List<EvntGameExplosion>();
                List<EvntGameDestroyCityObject> destroyed = new List<EvntGameDestroyCityObject>();
                List<EvntPlayerPassTrap> passes = new List<EvntPlayerPassTrap>();
                EventManager.Instance.AddListener<EvntGameExplosion>(e => explosions.Add(e));
                EventManager.Instance.AddListener<EvntGameDestroyCityObject>(e => destroyed.Add(e));
                EventManager.Instance.AddListener<EvntPlayerPassTrap>(e => passes.Add(e));

                VehicleTests.StartRunDriving(run);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                VehicleController pvc = GameManager.Instance.VehicleController;
                GameObject vehicle = GameManager.Instance.PlayerVehicle;
                Collider body = PlayerBody();
                Vector3 position = vehicle.transform.position;
                float max_speed = pvc.MaxSpeed;
                HostileCitizen victim = Victim(position + new Vector3(3f, 0f, 0f));
                List<int> victim_health = new List<int>();
                victim.GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => victim_health.Add(e.Health));

                // A mine blows up under the player: a destroyed prop, a blast that hurts the player and the citizen beside it, and a stuck vehicle.
                TrapExplosiveController mine = Trap<TrapExplosiveController>("CT_Mine_01", position);
                Use(mine);
                int health = player.Health;
                mine.SendMessage("OnTriggerEnter", body);
                run.Run(3);
                Assert.Equal(vehicle, destroyed[0].Killer);
                Assert.Equal(6f, explosions[0].Radius);
                Assert.Equal(health - 50, player.Health);
                Assert.Equal(new[] { 150 - 50 }, victim_health);
                Assert.Equal(max_speed * 0.5f, pvc.MaxSpeed, 2);
                Assert.False(mine.gameObject.activeInHierarchy);
                run.Seconds(2f);
                Assert.Equal(max_speed, pvc.MaxSpeed, 2);

                // A grinder sweeps between its edges; whoever it catches takes its damage once a second and slows down.
                TrapGrinderController grinder = Trap<TrapGrinderController>("CT_Grinder_03", position);
                Transform blade = grinder.transform.Find("Grinder");
                int grinder_damage = new GDETrapData("trap_Grinder_03").int_1;
                Use(grinder);
                Vector3 blade_start = blade.position;
                health = player.Health;
                grinder.SendMessage("OnTriggerEnter", body);
                grinder.SendMessage("OnTriggerEnter", victim.GetComponent<Collider>());
                run.Run(3);
                grinder.SendMessage("OnTriggerEnter", body);
                run.Run(3);
                Assert.Equal(health - grinder_damage, player.Health);
                Assert.Equal(150 - 50 - grinder_damage, victim_health[1]);
                Assert.Equal(max_speed * 0.5f, pvc.MaxSpeed, 2);
                Assert.NotEqual(blade_start, blade.position);
                Object.Destroy(grinder.gameObject);

                // A ring counts a pass from one side zone out through the other, unless the player hits the ring on the way.
                TrapRingController ring = Trap<TrapRingController>("D_Ring_Sun_01", position);
                Transform[] zones = { ring.transform.Find("Zone 0"), ring.transform.Find("Zone 1") };
                GameObject success = ring.transform.Find("Effects/Success").gameObject;
                Use(ring);
                zones[0].SendMessage("OnTriggerEnter", body);
                ring.SendMessage("OnCollisionEnter", new Collision { collider = body });
                zones[1].SendMessage("OnTriggerExit", body);
                run.Seconds(3.2f);
                Assert.Empty(passes);
                zones[1].SendMessage("OnTriggerEnter", body);
                zones[0].SendMessage("OnTriggerExit", body);
                run.Run(2);
                Assert.Single(passes);
                Assert.True(passes[0].Succeed);
                Assert.Equal("Sun", passes[0].TrapName);
                Assert.True(success.activeSelf);

                // A rising bollard's signal goes green, yellow, then red as the bollards rise, and back to green as they sink.
                TrapRisingBollard bollard = Trap<TrapRisingBollard>("CT_Rising_Bollard_01", position);
                Animator bars = bollard.transform.Find("Mesh/Body").GetComponent<Animator>();
                GameObject green = bollard.transform.Find("Mesh/Signal/Green").gameObject;
                GameObject yellow = bollard.transform.Find("Mesh/Signal/Yellow").gameObject;
                GameObject red = bollard.transform.Find("Mesh/Signal/Red").gameObject;
                Use(bollard);
                Assert.True(green.activeSelf);
                for (int i = 0; i < 4 * 60 && !yellow.activeSelf; ++i)
                {
                    run.Run(1);
                }
                Assert.False(green.activeSelf);
                run.Seconds(1f);
                Assert.True(red.activeSelf);
                Assert.True(bars.GetBool("Activate"));
                run.Seconds(2f);
                Assert.True(green.activeSelf);
                Assert.True(bars.GetBool("Deactivate"));

                // The magnetic crane's rope swings away from a vehicle that hits it faster than 40 km/h, along its heading.
                JYMagneticCraneController crane = Trap<JYMagneticCraneController>("Junkyard_MagneticCrane_01", position);
                Rigidbody rope = crane.transform.Find("Mesh/Rope").GetComponent<Rigidbody>();
                Use(crane);
                vehicle.GetComponent<Rigidbody>().velocity = vehicle.transform.forward * 10f;
                run.Run(2);
                crane.SendMessage("OnCollisionEnter", new Collision { collider = body });
                Assert.Equal(Vector3.zero, rope.velocity);
                vehicle.GetComponent<Rigidbody>().velocity = vehicle.transform.forward * 20f;
                run.Run(2);
                crane.SendMessage("OnCollisionEnter", new Collision { collider = body });
                Assert.Equal(36f, Vector3.Dot(rope.velocity, vehicle.transform.forward), 3);

                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ProjectilesFlyFromTheirDataAndDamageWhatTheyHit()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                VehicleTests.RegisterPlayerVehicle(null);

                VehicleTests.StartRunDriving(run);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                Transform vehicle = GameManager.Instance.VehicleTransform;
                int health = player.Health;

                // A missile flies from the sky to where the player is and explodes there.
                GameObject missile = ObjectPoolManager.Instance.GetGameObject("HC_Missile_01");
                missile.transform.position = vehicle.position + new Vector3(0f, 20f, -20f);
                HCMissile hc_missile = missile.GetComponent<HCMissile>();
                hc_missile.Destination = vehicle.position;
                hc_missile.OnUsed(GameManager.Instance.ParentProjectiles);
                run.Seconds(0.3f);
                Assert.True(missile.activeSelf);
                Assert.True((missile.transform.position - vehicle.position).magnitude < 28f);
                run.Seconds(1.5f);
                Assert.False(missile.activeSelf);
                Assert.InRange(health - player.Health, 15, 20);
                health = player.Health;

                // A sniper's bullet flies along its velocity, hits the player and is gone; past its range it is gone too.
                GameObject bullet = ObjectPoolManager.Instance.GetGameObject("HC_Sniper_Bullet_01");
                BulletController controller = bullet.GetComponent<BulletController>();
                bullet.transform.position = vehicle.position + new Vector3(0f, 0f, -50f);
                controller.PrjData = new GDEProjectileData("prj_HC_Sniper_Bullet_01");
                controller.Velocity = new Vector3(0f, 0f, 150f);
                controller.OnUsed(GameManager.Instance.ParentProjectiles);
                run.Run(6);
                Assert.True(bullet.transform.position.z > vehicle.position.z - 50f + 10f);
                bullet.SendMessage("OnTriggerEnter", PlayerBody());
                run.Run(2);
                Assert.False(bullet.activeSelf);
                Assert.InRange(health - player.Health, 10, 15);

                bullet = ObjectPoolManager.Instance.GetGameObject("HC_Sniper_Bullet_01");
                controller = bullet.GetComponent<BulletController>();
                bullet.transform.position = Vector3.zero;
                controller.PrjData = new GDEProjectileData("prj_HC_Sniper_Bullet_01");
                controller.Velocity = new Vector3(150f, 0f, 0f);
                controller.OnUsed(GameManager.Instance.ParentProjectiles);
                run.Seconds(1f);
                Assert.False(bullet.activeSelf);

                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void SmokeWallsAndSelfDestructingBombsHurtTheCitizensTheyTarget()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                VehicleTests.RegisterPlayerVehicle(null);
                // A police car spawns on the world's floors around the start: the bomb looks for it.
                new GDEHCSpawnData("hcspw_1").gc1 = 1;
                VehicleTests.StartRunDriving(run);
                run.Seconds(2f);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                GameObject vehicle = GameManager.Instance.PlayerVehicle;
                int health = player.Health;
                HostileCitizen gassed = Victim(vehicle.transform.position + new Vector3(0f, 0f, 15f));
                HostileCitizen walled = Victim(vehicle.transform.position + new Vector3(15f, 0f, 15f));
                List<int> gassed_health = new List<int>();
                List<int> walled_health = new List<int>();
                gassed.GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => gassed_health.Add(e.Health));
                walled.GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => walled_health.Add(e.Health));
                List<int> police_hits = new List<int>();
                foreach (GameObject police in GameManager.Instance.HostileCitizens)
                {
                    police.GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => police_hits.Add(e.Health));
                }

                // Poison gas: a citizen in it takes a tick of damage every half second for three seconds; the player is spared.
                GameObject smoke = Launch<SmokeBulletController>("Poison_Gas_01", "prj_PoisionGas_01", gassed.transform.position);
                smoke.SendMessage("OnTriggerEnter", gassed.GetComponent<Collider>());
                smoke.SendMessage("OnTriggerEnter", PlayerBody());

                // Walls: one blows up after its delay and hurts the citizens around it, the other just stands for its lifespan.
                GameObject wall = ObjectPoolManager.Instance.GetGameObject("Twings_Wall_01");
                wall.transform.position = walled.transform.position + new Vector3(3f, 0f, 0f);
                wall.GetComponent<ObstacleWall>().OnUsed(GameManager.Instance.ParentProjectiles);
                GameObject block = ObjectPoolManager.Instance.GetGameObject("8Bit_Wall_01");
                block.GetComponent<ObstacleWall>().OnUsed(GameManager.Instance.ParentProjectiles);

                // A bomb dropped near the police runs to one of them and blows up there.
                Vector3 police_position = GameManager.Instance.HostileCitizens[0].transform.position;
                GameObject bomb = Launch<SelfDestructionBomb>("Tibbers_01", "prj_Bomb_Tibbers", police_position + (vehicle.transform.position - police_position).normalized * 10f);
                bomb.transform.rotation = Quaternion.LookRotation(police_position - bomb.transform.position);

                run.Seconds(3.2f);
                Assert.InRange(gassed_health.Count, 5, 6);
                Assert.InRange(150 - gassed_health[gassed_health.Count - 1], 3 * gassed_health.Count, 5 * gassed_health.Count);
                Assert.False(wall.activeSelf);
                Assert.Single(walled_health);
                Assert.False(bomb.activeSelf);
                Assert.Single(police_hits);
                Assert.Equal(health, player.Health);
                Assert.True(smoke.activeSelf);
                run.Seconds(1f);
                Assert.False(smoke.activeSelf);
                Assert.True(block.activeSelf);
                run.Seconds(2f);
                Assert.False(block.activeSelf);

                Assert.Empty(run.Errors);
            }
        }

        // A projectile from the pool, set up from its data as the player's weapon fires one.
        static GameObject Launch<T>(string prefab_id, string data_key, Vector3 position) where T : ProjectileController
        {
            GameObject obj = ObjectPoolManager.Instance.GetGameObject(prefab_id);
            obj.transform.position = position;
            T projectile = obj.GetComponent<T>();
            projectile.PrjData = new GDEProjectileData(data_key);
            projectile.Owner = GameManager.Instance.PlayerVehicle;
            projectile.OnUsed(GameManager.Instance.ParentProjectiles);
            return obj;
        }

        [Fact]
        public void ExplosionsHurtOnlyTheirTargetsInsideTheirRadius()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                VehicleTests.RegisterPlayerVehicle(null);
                VehicleTests.StartRunDriving(run);
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                Vector3 position = GameManager.Instance.GetVehiclePosition();
                HostileCitizen police = Spawn(Hostile("Police_Attack_Tower_01", position + new Vector3(0f, 0f, 8f)), "hsl_Police_Attack_Tower_01");
                int health = player.Health;
                int police_health = police.MaxHealth;
                List<EvntInternalUpdateHealth> police_hits = new List<EvntInternalUpdateHealth>();
                police.GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => police_hits.Add(e));

                Explode(Common.ETargetType.Player, position + new Vector3(0f, 0f, 10f), 5f, null);
                Explode(Common.ETargetType.All, position, 5f, GameManager.Instance.PlayerVehicle);
                Explode(Common.ETargetType.Citizen, position, 5f, null);
                run.Run(2);
                Assert.Equal(health, player.Health);
                Assert.Empty(police_hits);

                Explode(Common.ETargetType.Player, position + new Vector3(0f, 0f, 2f), 5f, null);
                Explode(Common.ETargetType.Citizen, position + new Vector3(0f, 0f, 6f), 5f, null);
                run.Run(2);
                Assert.Equal(health - 10, player.Health);
                Assert.Single(police_hits);
                Assert.Equal(police_health - 10, police_hits[0].Health);

                Assert.Empty(run.Errors);
            }
        }

        static void Explode(Common.ETargetType target_type, Vector3 position, float radius, GameObject owner)
        {
            EvntGameExplosion e = EventManager.Instance.GetEvent<EvntGameExplosion>();
            e.Owner = owner;
            e.TargetType = target_type;
            e.Position = position;
            e.Radius = radius;
            e.Damage = 10;
            EventManager.Instance.QueueEvent(e);
        }

        [Fact]
        public void AHostileCitizenLeftFarBehindDisappears()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();
                VehicleTests.RegisterPlayerVehicle(null);
                VehicleTests.StartRunDriving(run);
                List<int> gone = new List<int>();
                EventManager.Instance.AddListener<EvntHostileCitizenDisappear>(e => gone.Add(e.Identifier));

                Vector3 position = GameManager.Instance.GetVehiclePosition();
                HostileCitizen near = Spawn(Hostile("Near", position + new Vector3(0f, 0f, -100f)), "hsl_Police_Attack_Tower_01");
                // The far one comes from the pool, as the game's do: it goes back there, and its health bar with it.
                HostileCitizen far = Spawn(Pooled("Police_Helicopter_01", position + new Vector3(0f, 30f, -160f)), "hsl_Police_Helicopter_01");
                run.Run(3);

                Assert.Equal(new[] { far.Identifier }, gone);
                Assert.True(near.Alive);
                Assert.True(near.gameObject.activeInHierarchy);
                Assert.True(far == null || !far.gameObject.activeInHierarchy);

                Assert.Empty(run.Errors);
            }
        }
    }
}
