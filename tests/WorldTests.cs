/*
 * Exercises a running game world through a GameRun that steps frames. Each test calls OnAir to set
 * the platform's first area and the vehicle data, register the vehicle and start the game. Until
 * then advances frames until a condition holds. Listeners on EventManager collect the raised
 * events, and the test asserts on those lists and on scene objects found with FindObjectsOfType.
 * Every test ends by checking that the run logged no errors, and Dispose tears the run down
 * afterwards.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The world around the driving car: sectors from Resources/Data/Map with their traps, citizens and map items,
    /// from the prefabs the start registers (player/WorldPrefabs.cs), met through the engine's motion and contacts.
    /// </summary>
    public class WorldTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GameRun, which
        /// Dispose releases.
        /// </summary>
        private readonly GameRun _run = new GameRun();

        public void Dispose()
        {
            _run.Dispose();
        }

        [Fact]
        public void SectorsAreBuiltAheadOfTheDrivingCarWithTheirTilesContents()
        {
            PlayerController player = OnAir(1, null);
            // The car must first reach row 2 within 600 frames, and then one more second lets the
            // sectors around it load before the set is compared.
            Assert.True(Until(10f, () => player.CurrentCoord.y >= 2));
            _run.Seconds(1f);
            Common.Coord coord = player.CurrentCoord;
            // Both sides are ordinally sorted "x,y" strings, so the order FindObjectsOfType
            // returns does not matter.
            Assert.Equal(Around(coord.x, coord.y), ActiveSectors());

            // A desert tile: its floor, its traps, its well with the bucket on the rope.
            WorldSector sector = Sector(coord.x, coord.y);
            // The floor's first child must sit exactly at the sector's origin.
            Assert.Equal(sector.transform.position, sector.transform.FindChild("Floors").GetChild(0).position);
            Transform traps = sector.transform.FindChild("Props/Traps");
            Assert.NotNull(traps.GetComponentInChildren<TrapRingController>());
            Assert.NotNull(traps.GetComponentInChildren<TrapExplosiveController>());
            Transform buildings = sector.transform.FindChild("Buildings");
            Assert.NotNull(buildings.GetComponentInChildren<DesertWellController>());
            Assert.NotNull(buildings.FindChild("D_Well_Bucket_01").GetComponent<HingeJoint>());

            // The wheels stand on the tile's own body, named by its concept.
            WheelHit hit;
            // GetGroundHit is true only while this first WheelCollider of the vehicle touches a
            // collider, so the wheel must be grounded at this moment.
            Assert.True(GameManager.Instance.VehicleTransform.GetComponentInChildren<WheelCollider>().GetGroundHit(out hit));
            Assert.Equal("Tile_Desert_01", hit.collider.attachedRigidbody.name);
            Assert.Empty(_run.Errors);
        }

        // The platform's first area picks the tiles' concept: each concept's trap on the road acts on the car driving through.
        [Theory]
        [InlineData(1, "Sun")]
        [InlineData(2, "Junkyard Grinder")]
        [InlineData(5, null)]
        public void TheTilesTrapsActOnTheCarDrivingThroughThem(int area, string passed)
        {
            List<EvntPlayerPassTrap> passes = new List<EvntPlayerPassTrap>();
            List<EvntGameDestroyCityObject> destroyed = new List<EvntGameDestroyCityObject>();
            // The listeners go in through the callback, which OnAir runs before StartGame, so
            // events raised while the game starts are also collected.
            OnAir(area, null, () =>
            {
                EventManager.Instance.AddListener<EvntPlayerPassTrap>(e => passes.Add(e));
                EventManager.Instance.AddListener<EvntGameDestroyCityObject>(e => destroyed.Add(e));
            });

            // A null name selects the area-5 case, where no trap pass is expected and an explosive
            // city object destroyed by the player's vehicle is awaited instead.
            if (passed != null)
            {
                Assert.True(Until(8f, () => passes.Exists(e => e.TrapName == passed && e.Succeed)));
            }
            else
            {
                // The arcade's gas pipe blows up under the car.
                Assert.True(Until(8f, () => destroyed.Exists(e => e.Type == Common.CityObjectType.Common_Explosive_Prop && e.Killer == GameManager.Instance.PlayerVehicle)));
            }
            Assert.Empty(_run.Errors);
        }

        [Fact]
        public void TheHealthItemOnTheRoadHealsTheCar()
        {
            List<EvntGameGetMapItem> picked = new List<EvntGameGetMapItem>();
            List<EvntPlayerUpdateHealth> health = new List<EvntPlayerUpdateHealth>();
            // A slow car: the patrol cars ram it, then it drives over the next health item.
            OnAir(1, vehicle => vehicle.max_speed = 40);
            // These listeners are added only after OnAir returns, so only events from the
            // in-progress phase are recorded.
            EventManager.Instance.AddListener<EvntGameGetMapItem>(e => picked.Add(e));
            EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(e => health.Add(e));

            // Up to 2400 frames; a heal from a map item with a positive variation must appear.
            Assert.True(Until(40f, () => health.Exists(e => e.HealthType == Common.HealthType.Heal_MapItem && e.Variation > 0)));
            Assert.Contains(picked, e => e.Data.Key == "mitm_Health_01" && e.Type == Common.ItemType.Health);
            Assert.Empty(_run.Errors);
        }

        [Fact]
        public void ACitizenKilledByThePlayersAttackDies()
        {
            OnAir(1, null);
            _run.Seconds(1f);
            List<GameObject> citizens = new List<GameObject>();
            // The list is filled with citizens within 60 units of the car; the test later uses
            // indices 0 and 1, so at least two are needed.
            WorldManager.Instance.GetCitizensInRadius(GameManager.Instance.GetVehiclePosition(), 60f, ref citizens);
            Assert.NotEmpty(citizens);
            List<int> deaths = new List<int>();
            EventManager.Instance.AddListener<EvntCitizenDead>(e => deaths.Add(e.Identifier));

            // The attack event comes from the citizen's own EventController and is raised there,
            // then one frame lets it take effect.
            EventController ec = citizens[0].GetComponent<EventController>();
            EvntPlayerAttack attack = ec.GetEvent<EvntPlayerAttack>();
            attack.Target = citizens[0];
            attack.Damage = 20;
            ec.Raise(attack);
            _run.Run(1);

            // Exactly one death must have been recorded, and it must belong to the attacked
            // citizen.
            Assert.Equal(new List<int> { citizens[0].GetComponent<PeacefulCitizen>().Identifier }, deaths);
            List<GameObject> alive = new List<GameObject>();
            WorldManager.Instance.GetCitizensInRadius(GameManager.Instance.GetVehiclePosition(), 60f, ref alive);
            Assert.DoesNotContain(citizens[0], alive);

            // Two tick damages that each kill in the same frame: the citizen dies once.
            Citizen burnt = citizens[1].GetComponent<Citizen>();
            EventController burnt_ec = burnt.GetComponent<EventController>();
            // Flame and poison are each raised with 1000 as both minimum and maximum damage, so
            // either alone is lethal.
            foreach (Common.HealthType type in new[] { Common.HealthType.Damage_Flame, Common.HealthType.Damage_Poison })
            {
                EvntGameTickDamage tick = burnt_ec.GetEvent<EvntGameTickDamage>();
                tick.Info = new Common.TickDamageInfo { DamageType = type, Duration = 1f, Tick = 0.01f, MinDamage = 1000, MaxDamage = 1000 };
                burnt_ec.Raise(tick);
            }
            _run.Run(2);
            // Two frames pass, yet the burnt citizen's identifier must appear only once among the
            // deaths.
            Assert.Single(deaths, id => id == burnt.Identifier);
            Assert.Empty(_run.Errors);
        }

        // From the lobby to on air, the car driving off by itself through the concept the platform's first area names.
        private PlayerController OnAir(int area, Action<GDEVehicleData> vehicle, Action listen = null)
        {
            _run.Start();
            // Sets the first area of the "plf_desert_local_tv" platform data; this has to happen
            // before the vehicle is registered and the game is started.
            new GDEPlatformData("plf_desert_local_tv").area_1 = area;
            if (vehicle != null)
            {
                // The callback edits CurrentVehicleData before registration, so a change such as
                // max_speed applies to the car that spawns.
                vehicle(CoreManager.Instance.CurrentVehicleData);
            }
            VehicleTests.RegisterPlayerVehicle(null);
            if (listen != null)
            {
                listen();
            }
            Player.Program.Deliver("UIManager: StartGame");
            // Up to 1200 frames for the phase to reach InProgress.
            Assert.True(Until(20f, () => GameManager.Instance.Phase == Common.InGamePhaseType.InProgress));
            return GameObject.Find("/Game Objects/Player").GetComponent<PlayerController>();
        }

        private bool Until(float seconds, Func<bool> done)
        {
            // The cap is seconds times 60 frames, for example 8 seconds gives at most 480, and the
            // condition is checked before each frame so the loop stops early.
            for (int i = 0; i < seconds * 60f && !done(); ++i)
            {
                _run.Run(1);
            }
            // Rechecks the condition after the last frame, so the result reflects the state the
            // loop ended in.
            return done();
        }

        private static WorldSector Sector(int x, int y)
        {
            // Returns the first sector whose coordinate matches, or null if none is found.
            foreach (WorldSector sector in UnityEngine.Object.FindObjectsOfType<WorldSector>())
            {
                if (sector.Coord.x == x && sector.Coord.y == y)
                {
                    return sector;
                }
            }
            return null;
        }

        private static List<string> ActiveSectors()
        {
            List<string> coords = new List<string>();
            foreach (WorldSector sector in UnityEngine.Object.FindObjectsOfType<WorldSector>())
            {
                coords.Add(sector.Coord.x + "," + sector.Coord.y);
            }
            // Ordinal sorting puts "-1,2" before "0,1" because '-' sorts before '0', the same way
            // as in Around.
            coords.Sort(StringComparer.Ordinal);
            return coords;
        }

        private static List<string> Around(int x, int y)
        {
            List<string> coords = new List<string>();
            for (int dx = -1; dx <= 1; ++dx)
            {
                for (int dy = -1; dy <= 1; ++dy)
                {
                    // Builds the 3×3 block around the car but leaves out the cell (0,0); at (1,1)
                    // this gives eight entries, while at (0,2) it gives nine.
                    if (x + dx != 0 || y + dy != 0)
                    {
                        coords.Add((x + dx) + "," + (y + dy));
                    }
                }
            }
            coords.Sort(StringComparer.Ordinal);
            return coords;
        }
    }
}
