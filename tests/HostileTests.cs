using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using GameDataEditor;
using Pathfinding;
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

        // A police car laid out as the player's vehicle is, driven by its behaviour tree.
        static GameObject PoliceCar(Vector3 position)
        {
            GameObject car = Hostile("Police_Patrol_Car_01", position);
            car.AddComponent<Rigidbody>();
            car.AddComponent<BehaviorTree>();
            car.AddComponent<Seeker>();
            PatrolCarController controller = car.AddComponent<PatrolCarController>();
            controller.DataKey = "vhc_Police_PatrolCar_01";
            controller.Sensor = new SensorInfo();
            VehicleTests.Child(car, "Mesh/Body").AddComponent<MeshRenderer>();
            foreach (string wheel in new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" })
            {
                VehicleTests.Child(car, "Mesh/" + wheel);
                VehicleTests.Child(car, "Colliders/" + wheel).AddComponent<WheelCollider>();
            }
            GameObject body = VehicleTests.Child(car, "Colliders/Body");
            body.layer = car.layer;
            body.AddComponent<BoxCollider>();
            VehicleTests.Child(car, "Effects/Damage Smoke");
            return car;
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
                // The grenade launcher's shells.
                foreach (string shell in new[] { "HC_BouncingBomb_01", "HC_CurvedBomb_01", "HC_Slippery_Bullet_01", "HC_Sticky_Bullet_01" })
                {
                    GameObject prefab = new GameObject(shell);
                    prefab.SetActive(false);
                    prefab.AddComponent<EventController>();
                    HCStrayBullet bullet = prefab.AddComponent<HCStrayBullet>();
                    bullet.DataKey = "prj_HC_BouncingBomb_01";
                    bullet.CitizenProjectile = true;
                    EngineLoop.RegisterAsset("Prefabs/Projectiles/" + shell, prefab);
                }

                run.Start();
                // The run keeps the player moving (or it is arrested), so the shells land ahead of it: a wide blast.
                new GDEProjectileData("prj_HC_BouncingBomb_01").float_2 = 50f;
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
                GameObject heli = Hostile("Police_Helicopter_01", target + new Vector3(0f, 30f, -90f));
                HelicopterController flight = heli.AddComponent<HelicopterController>();
                flight.NormalSpeed = 25f;
                flight.SeparationSpeed = 10f;
                flight.NearDistanceSpeed = 5f;
                flight.NearDistanceThreshold = 5f;
                flight.AngularSpeed = 90f;
                flight.RotateLimitPitch = 20f;
                flight.VelocityDampingSpeed = 5f;
                flight.ActivationTime = 60f;
                flight.Sensor = new SensorInfo();
                Spawn(heli, "hsl_Police_Helicopter_01");
                float heli_distance = (heli.transform.position - target).magnitude;

                // A tower behind the player lobs shells at it.
                GameObject tower = Hostile("Police_Attack_Tower_01", target + new Vector3(0f, 12f, -30f));
                tower.AddComponent<HCGrenadeLauncher>().DataKey = "bw_HC_Grenade_Launcher";
                VehicleTests.Child(tower, "Weapon");
                Spawn(tower, "hsl_Police_Attack_Tower_01");

                run.Seconds(10f);
                Assert.True((heli.transform.position - target).magnitude < heli_distance - 20f);
                Assert.Contains(health, e => e.HealthType == Common.HealthType.Damage_Explosion && e.Variation < 0);
                tower.SetActive(false);
                run.Seconds(2f);

                // A police car with a crane: its tasks see the player in reach and swing.
                GameObject car = PoliceCar(target + new Vector3(0f, 0f, -6f));
                GameObject crane = VehicleTests.Child(car, "Crane");
                crane.AddComponent<Rigidbody>().isKinematic = true;
                crane.AddComponent<HCCraneAttack>().RateOfFire = 3f;
                GameObject damage_point = VehicleTests.Child(car, "Crane/Damage Point");
                damage_point.AddComponent<BoxCollider>().isTrigger = true;
                HostileCitizen police = Spawn(car, "hsl_Police_PatrolCar_01");
                BehaviorTree tree = car.GetComponent<BehaviorTree>();
                tree.AddTask(new CanAttack());
                tree.AddTask(new HCActionAttack());

                run.Run(3);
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
                GameObject police = PoliceCar(Vector3.zero);
                EngineLoop.RegisterAsset("Prefabs/Police/Police_Patrol_Car_01", police);

                run.Start();
                VehicleTests.RegisterPlayerVehicle(null);
                GameObject floor = new GameObject("Floor");
                floor.layer = LayerMask.NameToLayer("Floor");
                floor.AddComponent<BoxCollider>().size = new Vector3(1000f, 1f, 1000f);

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

                GameObject trap = new GameObject("Junkyard_Grinder_01");
                trap.SetActive(false);
                trap.AddComponent<EventController>();
                foreach (string area in new[] { "Colliders/Active Area", "Colliders/Point 1", "Colliders/Point 2" })
                {
                    VehicleTests.Child(trap, area).AddComponent<CollisionEventDispatcher>();
                }
                GameObject grinder = VehicleTests.Child(trap, "Mesh/Grinders/1");
                VehicleTests.Child(trap, "Mesh/Grinders/1/Grinder");
                grinder.AddComponent<JYGrinderChildController>();
                grinder.AddComponent<CollisionEventDispatcher>();
                JYGrinderController controller = trap.AddComponent<JYGrinderController>();
                controller.DataKey = "trap_Junkyard_Grinder_01";
                trap.SetActive(true);
                controller.OnUsed(null);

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

        [Fact]
        public void ProjectilesFlyFromTheirDataAndDamageWhatTheyHit()
        {
            using (GameRun run = new GameRun())
            {
                GameObject missile_prefab = new GameObject("HC_Missile_01");
                missile_prefab.SetActive(false);
                missile_prefab.AddComponent<EventController>();
                HCMissile missile_component = missile_prefab.AddComponent<HCMissile>();
                missile_component.DataKey = "prj_HC_Missile_01";
                missile_component.CitizenProjectile = true;
                EngineLoop.RegisterAsset("Prefabs/Projectiles/HC_Missile_01", missile_prefab);

                GameObject bullet_prefab = new GameObject("HC_Sniper_Bullet_01");
                bullet_prefab.SetActive(false);
                bullet_prefab.AddComponent<EventController>();
                bullet_prefab.AddComponent<BulletController>().CitizenProjectile = true;
                EngineLoop.RegisterAsset("Prefabs/Projectiles/HC_Sniper_Bullet_01", bullet_prefab);

                run.Start();
                GDEProjectileData missile_data = new GDEProjectileData("prj_HC_Missile_01");
                missile_data.target_type = (int)Common.ETargetType.Player;
                missile_data.min_damage = 15;
                missile_data.max_damage = 15;
                missile_data.float_1 = 40f;
                missile_data.float_2 = 5f;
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
                Assert.Equal(health - 15, player.Health);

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
                Assert.InRange(health - 15 - player.Health, 10, 15);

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
                HostileCitizen far = Spawn(Hostile("Far", position + new Vector3(0f, 30f, -160f)), "hsl_Police_Helicopter_01");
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
