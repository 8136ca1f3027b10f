/*
 * Tests of hostile citizens, driven by a GameRun from the lobby into a live run. OnAir is the
 * shared entry point, and it must run before any test reads GameManager state. Its callbacks can
 * edit crime level 1's spawn data and the player vehicle's data before StartGame. Listeners then
 * collect attack, explosion, aim, health and disappearance events into local lists while Until
 * steps the run frame by frame. Spawned, Launch and Explode find hostiles, put pooled projectiles
 * into play and queue explosion events the way gameplay does. Every test ends by asserting that
 * the run logged no errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Hostile citizens as a run spawns them (GameManager, from the crime level's HCSpawn data) from the start's prefabs,
    /// driving, flying and firing through the engine's motion, contacts and clips.
    /// </summary>
    public class HostileTests
    {
        // From the lobby to on air, the car driving off by itself; crime level 1 brings what its spawn data names.
        static void OnAir(GameRun run, Action<GDEHCSpawnData> spawn, Action<GDEVehicleData> vehicle = null)
        {
            // Start comes first because the vehicle callback reads CoreManager's current vehicle
            // data. That callback runs before RegisterPlayerVehicle and StartGame, so its edits
            // are in place before the run begins.
            run.Start();
            if (vehicle != null)
            {
                vehicle(CoreManager.Instance.CurrentVehicleData);
            }
            VehicleTests.RegisterPlayerVehicle(null);
            if (spawn != null)
            {
                // The callback edits a new GDEHCSpawnData for the key "hcspw_1". Tests pass a null
                // spawn callback to keep the level's spawn data as it is.
                spawn(new GDEHCSpawnData("hcspw_1"));
            }
            Player.Program.Deliver("UIManager: StartGame");
            // At sixty frames a second this allows up to 1200 frames for the phase to reach
            // InProgress.
            Assert.True(Until(run, 20f, () => GameManager.Instance.Phase == Common.InGamePhaseType.InProgress));
        }

        static bool Until(GameRun run, float seconds, Func<bool> done)
        {
            // The condition is checked before each frame, so a condition that already holds runs
            // no frames. Otherwise at most seconds * 60 frames run, for example 600 frames for
            // 10f.
            for (int i = 0; i < seconds * 60f && !done(); ++i)
            {
                run.Run(1);
            }
            // The condition is checked once more, so a condition met on the last frame still
            // counts as success.
            return done();
        }

        static HostileCitizen Spawned(GameRun run, string name)
        {
            GameObject found = null;
            Assert.True(Until(run, 10f, () =>
            {
                foreach (GameObject hc in GameManager.Instance.HostileCitizens)
                {
                    // found keeps the last match in list order and is never reset, so once a
                    // hostile with that name has appeared it stays found even if it later leaves
                    // the list.
                    found = hc.name == name ? hc : found;
                }
                return found != null;
            }));
            // If no match appears within 10 seconds, the Assert fails before this line, so found
            // is never null here.
            return found.GetComponent<HostileCitizen>();
        }

        [Fact]
        public void PatrolCarsChaseAndRamThePlayer()
        {
            using (GameRun run = new GameRun())
            {
                OnAir(run, null, vehicle => vehicle.max_speed = 40);
                List<GameObject> rams = new List<GameObject>();
                // Each attack damage event adds its attacker, so one hostile can appear many times
                // in the list.
                EventManager.Instance.AddListener<EvntHCAttackDamage>(e => rams.Add(e.HostileCitizen));

                Assert.True(Until(run, 30f, () => rams.Exists(hc => hc.name == "Police_Patrol_Car_01")));
                // With the level's own spawn data, every hostile in the list is expected to have
                // HCData.type 1.
                Assert.All(GameManager.Instance.HostileCitizens, hc => Assert.Equal(1, hc.GetComponent<HostileCitizen>().HCData.type));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheCraneCarTheTowersAndTheHelicoptersAttack()
        {
            using (GameRun run = new GameRun())
            {
                // A slow car: the hostiles reach it.
                OnAir(run, spawn =>
                {
                    // These field writes, made before StartGame, decide which hostiles the run
                    // brings in. The checks below wait for the Crane, Police_Attack_Tower_02,
                    // ownerless explosions and sniper aims.
                    spawn.gc1 = 0;
                    spawn.gc3 = 1;
                    spawn.gb1 = 1;
                    spawn.gb2 = 1;
                    spawn.ground_max = 3;
                    spawn.air_max = 2;
                    spawn.ac1 = 1;
                    spawn.ac2 = 1;
                }, vehicle => vehicle.max_speed = 40);
                List<GameObject> attackers = new List<GameObject>();
                List<EvntGameExplosion> explosions = new List<EvntGameExplosion>();
                List<EvntHCSniperAimInformation.PhaseType> aims = new List<EvntHCSniperAimInformation.PhaseType>();
                EventManager.Instance.AddListener<EvntHCAttackDamage>(e => attackers.Add(e.HostileCitizen));
                EventManager.Instance.AddListener<EvntGameExplosion>(e => explosions.Add(e));
                EventManager.Instance.AddListener<EvntHCSniperAimInformation>(e => aims.Add(e.Phase));

                // The crane swings at the player; the launchers' shells and the missiles come down around it; the sniper aims.
                Func<bool> crane = () => attackers.Exists(hc => hc.name == "Crane");
                // Missiles are recognised by their owner's name, while shells are recognised as
                // explosions with no owner and a radius of exactly 5.
                Func<bool> missiles = () => explosions.Exists(e => e.Owner != null && e.Owner.name == "Police_Attack_Tower_02");
                Func<bool> shells = () => explosions.Exists(e => e.Owner == null && e.Radius == 5f);
                // The sniper aims, fires and, cooled down, starts a new aim.
                Func<bool> sniper = () => aims.Where((phase, i) => i > 0 && phase == EvntHCSniperAimInformation.PhaseType.Start
                    && aims[i - 1] == EvntHCSniperAimInformation.PhaseType.InProgress).Any();

                // The missile tower fires at a car before its face; spawned up to 40° off the road, it may never have one.
                // This one stands by the road the car has just passed, facing the way it drives.
                Transform tower = Spawned(run, "Police_Attack_Tower_02").transform;
                Vector3 ahead = GameManager.Instance.GetVehicleForwardDirection();
                // The tower is placed 20 m behind the car along its heading and 5 m to the side,
                // because Cross(up, ahead) is the car's right. With the car at the origin heading
                // +z, the tower lands at (5, 0, -20) and faces +z.
                tower.position = GameManager.Instance.GetVehiclePosition() - ahead * 20f + Vector3.Cross(Vector3.up, ahead) * 5f;
                tower.rotation = Quaternion.LookRotation(ahead);
                // The combined wait's result is ignored, so the four separate asserts below report
                // which attack never happened.
                Until(run, 60f, () => crane() && missiles() && shells() && sniper());
                Assert.True(crane());
                Assert.True(missiles());
                Assert.True(shells());
                Assert.True(sniper());
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ASecondRunStartsWithNoHostileOfTheFirst()
        {
            using (GameRun run = new GameRun())
            {
                // A slow, frail car: a patrol car's ram wrecks it.
                OnAir(run, null, vehicle =>
                {
                    vehicle.max_speed = 40;
                    // With only 10 health, the first ram ends the run, which reaches GameOver
                    // within 40 seconds.
                    vehicle.max_health = 10;
                });
                Assert.True(Until(run, 40f, () => GameManager.Instance.Phase == Common.InGamePhaseType.GameOver));
                // Hostiles from the first run still exist at GameOver, so the emptiness checks
                // after returning to the lobby are meaningful.
                Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<HostileCitizen>());
                run.Seconds(4f);
                Player.Program.Deliver("UIManager: ReturnToLobby");
                run.Seconds(3f);
                // After three seconds in the lobby, no hostile and no health bar is left over from
                // the first run.
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<HostileCitizen>());
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<FloatingHealthBar>());

                Player.Program.Deliver("UIManager: StartGame");
                Assert.True(Until(run, 20f, () => GameManager.Instance.Phase == Common.InGamePhaseType.InProgress));
                run.Seconds(2f);
                // Every live HostileCitizen must belong to the second run's list, so the two
                // counts match only if nothing from the first run survived.
                Assert.Equal(GameManager.Instance.HostileCitizens.Count, UnityEngine.Object.FindObjectsOfType<HostileCitizen>().Length);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void SmokeWallsAndSelfDestructingBombsHurtTheCitizensTheyTarget()
        {
            using (GameRun run = new GameRun())
            {
                OnAir(run, spawn =>
                {
                    // Spawn fields written before StartGame, so the run contains the
                    // Police_Attack_Tower_01 and Police_Patrol_Car_01 fetched below.
                    spawn.gc1 = 1;
                    spawn.gb1 = 2;
                    spawn.ground_max = 3;
                });
                HostileCitizen gassed = Spawned(run, "Police_Attack_Tower_01");
                HostileCitizen police = Spawned(run, "Police_Patrol_Car_01");
                List<int> gassed_health = new List<int>();
                List<int> police_hits = new List<int>();
                // Each citizen's own EventController reports its health after every change, so the
                // count of entries is the number of hits it took.
                gassed.GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => gassed_health.Add(e.Health));
                police.GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => police_hits.Add(e.Health));

                // Poison gas: a citizen in it takes a tick of damage every half second for three seconds.
                GameObject smoke = Launch<SmokeBulletController>("Poison_Gas_01", "prj_PoisionGas_01", gassed.transform.position);

                // Walls: one blows up after its delay and hurts the citizens around it, the other just stands for its lifespan.
                GameObject wall = ObjectPoolManager.Instance.GetGameObject("Twings_Wall_01");
                // The exploding wall is placed 3 m from the tower along x, so its blast reaches
                // the tower. The 8Bit wall below is not moved and stays where the pool puts it.
                wall.transform.position = gassed.transform.position + new Vector3(3f, 0f, 0f);
                wall.GetComponent<ObstacleWall>().OnUsed(GameManager.Instance.ParentProjectiles);
                GameObject block = ObjectPoolManager.Instance.GetGameObject("8Bit_Wall_01");
                block.GetComponent<ObstacleWall>().OnUsed(GameManager.Instance.ParentProjectiles);

                // A bomb dropped near the police car runs to it and blows up there.
                Vector3 police_position = police.transform.position;
                GameObject bomb = Launch<SelfDestructionBomb>("Tibbers_01", "prj_Bomb_Tibbers", police_position + Vector3.forward * 10f);
                // The bomb starts 10 m from the police car along z and is turned to face it.
                bomb.transform.rotation = Quaternion.LookRotation(police_position - bomb.transform.position);

                run.Seconds(3.2f);
                // Ticks every half second over three seconds give six health updates by 3.2
                // seconds, and a seventh is accepted when a tick falls at either end.
                Assert.InRange(gassed_health.Count, 6, 7);
                Assert.False(wall.activeSelf);
                Assert.False(bomb.activeSelf);
                Assert.NotEmpty(police_hits);
                run.Seconds(1f);
                // By 4.2 seconds the gas has ended. The 8Bit wall is still standing then and gone
                // by 6.2 seconds, which places its lifespan between those two times.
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
            // Position, PrjData and Owner are all set before OnUsed. The owner is the player's
            // vehicle, as when the player's weapon fires.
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
                OnAir(run, spawn =>
                {
                    // With these spawn fields the run holds a Police_Attack_Tower_01, which is
                    // used as the citizen target below.
                    spawn.gc1 = 0;
                    spawn.gb1 = 1;
                });
                HostileCitizen police = Spawned(run, "Police_Attack_Tower_01");
                PlayerController player = GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
                int health = player.Health;
                // The baseline is MaxHealth, so the tower is assumed to be untouched when the
                // explosions start.
                int police_health = police.MaxHealth;
                List<EvntInternalUpdateHealth> police_hits = new List<EvntInternalUpdateHealth>();
                police.GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => police_hits.Add(e));

                Vector3 position = GameManager.Instance.GetVehiclePosition();
                // This first batch must hurt no one. The first explosion is player-targeted but 30
                // m away, outside its 5 m radius.
                Explode(Common.ETargetType.Player, position + new Vector3(0f, 0f, 30f), 5f, null);
                // This explosion targets all but is owned by the player's vehicle and sits on the
                // player, so the player is expected to take no damage from it.
                Explode(Common.ETargetType.All, position, 5f, GameManager.Instance.PlayerVehicle);
                // A citizen-targeted blast at the player hurts no citizen, and a player-targeted
                // blast at the tower hurts no player.
                Explode(Common.ETargetType.Citizen, position, 5f, null);
                Explode(Common.ETargetType.Player, police.transform.position, 5f, null);
                // Queued events are handled on later frames, so two frames pass before health is
                // read.
                run.Run(2);
                Assert.Equal(health, player.Health);
                Assert.Empty(police_hits);

                // The car has moved during those frames, so its position is read again.
                position = GameManager.Instance.GetVehiclePosition();
                Explode(Common.ETargetType.Player, position, 5f, null);
                // The tower is 4 m from this blast, inside the 5 m radius, so it takes the fixed
                // 10 damage exactly once.
                Explode(Common.ETargetType.Citizen, police.transform.position + new Vector3(0f, 0f, 4f), 5f, null);
                run.Run(2);
                Assert.Equal(health - 10, player.Health);
                Assert.Single(police_hits);
                Assert.Equal(police_health - 10, police_hits[0].Health);
                Assert.Empty(run.Errors);
            }
        }

        static void Explode(Common.ETargetType target_type, Vector3 position, float radius, GameObject owner)
        {
            // The event comes from EventManager's GetEvent and is filled before it is queued.
            // Damage is always 10, which is the amount the health asserts subtract.
            EvntGameExplosion e = EventManager.Instance.GetEvent<EvntGameExplosion>();
            e.Owner = owner;
            e.TargetType = target_type;
            e.Position = position;
            e.Radius = radius;
            e.Damage = 10;
            EventManager.Instance.QueueEvent(e);
        }

        [Fact]
        public void AHostileCitizenLeftFarBehindGoesBackToThePool()
        {
            using (GameRun run = new GameRun())
            {
                OnAir(run, spawn =>
                {
                    spawn.gc1 = 0;
                    spawn.gb1 = 1;
                });
                List<int> gone = new List<int>();
                // Identifiers are recorded rather than objects, because a pooled object can be
                // reused by another hostile.
                EventManager.Instance.AddListener<EvntHostileCitizenDisappear>(e => gone.Add(e.Identifier));
                HostileCitizen tower = Spawned(run, "Police_Attack_Tower_01");
                // The identifier is kept now, since the object may later carry a new one after the
                // pool reuses it.
                int identifier = tower.Identifier;

                // The car drives past it; 150 m behind, it and its health bar go back to the pool.
                // The pool may hand the same object to the next tower at once: it then carries a new identifier.
                Assert.True(Until(run, 15f, () => gone.Contains(identifier)));
                // The old tower is either inactive or reused under a different identifier.
                Assert.False(tower.gameObject.activeInHierarchy && tower.Identifier == identifier);
                Assert.DoesNotContain(GameManager.Instance.HostileCitizens, hc => hc.GetComponent<HostileCitizen>().Identifier == identifier);
                // Health bars must match hostiles one for one, so the pooled tower's bar was
                // returned as well.
                Assert.Equal(GameManager.Instance.HostileCitizens.Count, UnityEngine.Object.FindObjectsOfType<FloatingHealthBar>().Length);
                Assert.Empty(run.Errors);
            }
        }
    }
}
