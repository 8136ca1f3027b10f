using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The world around the player: sectors from Resources/Data/Map, their citizens, traffic and map items,
    /// from the prefabs the start registers (player/WorldPrefabs.cs).
    /// </summary>
    public class WorldTests : IDisposable
    {
        private readonly GameRun _run = new GameRun();

        public void Dispose()
        {
            _run.Dispose();
        }

        [Fact]
        public void SectorsAreBuiltAndRemovedAroundThePlayer()
        {
            GameObject vehicle = StartWithVehicle();
            Assert.Equal(Around(0, 0), ActiveSectors());

            vehicle.transform.position = new Vector3(100f, 0f, 0f);
            _run.Seconds(2f);
            Assert.Equal(Around(1, 0), ActiveSectors());

            WorldSector sector = Sector(1, 0);
            Assert.Equal(new Vector3(100f, 0f, 0f), sector.transform.position);
            Assert.Equal(new Vector3(100f, 0f, 0f), sector.transform.FindChild("Floors").GetChild(0).position);
            Assert.Equal(1, sector.transform.FindChild("Buildings").childCount);
            Assert.Equal(2, sector.transform.FindChild("Props/Misc").GetComponentInChildren<EnvironmentsController>().Entries.Count);

            List<GameObject> found = new List<GameObject>();
            WorldManager.Instance.GetCitizensInRadius(vehicle.transform.position, 50f, ref found);
            Assert.Equal(3, found.Count);
            found.Clear();
            WorldManager.Instance.GetTreesInRadius(vehicle.transform.position, 80f, ref found);
            Assert.Equal(3, found.Count);
            found.Clear();
            WorldManager.Instance.GetFenceInRadius(vehicle.transform.position, 80f, ref found);
            Assert.Equal(3, found.Count);

            // The parked citizen car sets off with its full torque.
            CitizenVehicleController car = sector.GetComponentInChildren<CitizenVehicleController>();
            Assert.NotNull(car);
            Assert.Equal(new Vector3(110f, 0f, -10f), car.transform.position);
            Assert.Equal(1500f, car.RearWheel.ColliderLeft.motorTorque);

            // Far away, the old sectors go back to the pool and new ones come.
            vehicle.transform.position = new Vector3(300f, 0f, 0f);
            _run.Seconds(3f);
            Assert.Equal(Around(3, 0), ActiveSectors());
            Assert.Equal(new Vector3(300f, 0f, 0f), Sector(3, 0).transform.FindChild("Floors").GetChild(0).position);
            Assert.Empty(_run.Errors);
        }

        [Fact]
        public void DrivingFarReusesPooledSectorsWithTheirOwnContents()
        {
            GameObject vehicle = StartWithVehicle();

            // Each step picks tiles by role at random and reuses pooled sectors, groups and citizens
            // (within the run's ready countdown, before hostile citizens come).
            for (int x = 1; x <= 6; ++x)
            {
                vehicle.transform.position = new Vector3(100f * x, 0f, 0f);
                _run.Seconds(0.75f);
                Assert.Equal(Around(x, 0), ActiveSectors());

                List<GameObject> citizens = new List<GameObject>();
                WorldManager.Instance.GetCitizensInRadius(vehicle.transform.position, 50f, ref citizens);
                Assert.Equal(3, citizens.Count);
                Assert.Equal(3, Sector(x, 0).transform.FindChild("Items").GetComponentsInChildren<ItemSpawnSpotController>().Length);
            }
            Assert.Empty(_run.Errors);
        }

        [Fact]
        public void ACitizenHitByTheVehicleOrAnAttackTakesDamageAndDies()
        {
            GameObject vehicle = StartWithVehicle();
            vehicle.transform.position = new Vector3(100f, 0f, 0f);
            _run.Seconds(2f);

            List<GameObject> citizens = new List<GameObject>();
            WorldManager.Instance.GetCitizensInRadius(vehicle.transform.position, 50f, ref citizens);
            Assert.Equal(3, citizens.Count);

            List<int> healths = new List<int>();
            citizens[0].GetComponent<EventController>().AddListener<EvntInternalUpdateHealth>(e => healths.Add(e.Health));
            List<KeyValuePair<int, GameObject>> deaths = new List<KeyValuePair<int, GameObject>>();
            EventManager.Instance.AddListener<EvntCitizenDead>(e => deaths.Add(new KeyValuePair<int, GameObject>(e.Identifier, e.Killer)));

            // A bump at a standstill hurts; at 72 km/h it kills.
            Collider body = citizens[0].GetComponent<Collider>();
            vehicle.SendMessage("OnTriggerEnter", body);
            Assert.Equal(new List<int> { 9 }, healths);
            Assert.True(citizens[0].activeSelf);

            vehicle.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 20f);
            _run.Run(2);
            vehicle.SendMessage("OnTriggerEnter", body);
            _run.Run(1);
            Assert.False(citizens[0].activeSelf);

            // The player's attack kills another one.
            EventController ec = citizens[1].GetComponent<EventController>();
            EvntPlayerAttack attack = ec.GetEvent<EvntPlayerAttack>();
            attack.Target = citizens[1];
            attack.Damage = 20;
            ec.Raise(attack);
            _run.Run(1);

            Assert.Equal(2, deaths.Count);
            Assert.Equal(citizens[0].GetComponent<PeacefulCitizen>().Identifier, deaths[0].Key);
            Assert.Same(vehicle, deaths[0].Value);
            Assert.Equal(citizens[1].GetComponent<PeacefulCitizen>().Identifier, deaths[1].Key);
            Assert.NotEqual(deaths[0].Key, deaths[1].Key);

            List<GameObject> alive = new List<GameObject>();
            WorldManager.Instance.GetCitizensInRadius(vehicle.transform.position, 50f, ref alive);
            Assert.Equal(new List<GameObject> { citizens[2] }, alive);
            Assert.Empty(_run.Errors);
        }

        [Fact]
        public void SpawnSpotsPlaceMapItemsThatArePickedUpAndExplode()
        {
            GameObject vehicle = StartWithVehicle();
            vehicle.transform.position = new Vector3(100f, 0f, 0f);
            _run.Seconds(2f);

            List<Pick> picked = new List<Pick>();
            EventManager.Instance.AddListener<EvntGameGetMapItem>(e => picked.Add(new Pick(e.Data.Key, e.Identifier)));
            List<int> explosions = new List<int>();
            EventManager.Instance.AddListener<EvntGameExplosion>(e => explosions.Add(e.Damage));
            List<GameObject> citizens = new List<GameObject>();
            WorldManager.Instance.GetCitizensInRadius(vehicle.transform.position, 50f, ref citizens);

            Transform items = Sector(1, 0).transform.FindChild("Items");
            FloatingItemController health = null;
            FloatingItemExplosion bomb = null;
            foreach (FloatingItemController item in items.GetComponentsInChildren<FloatingItemController>())
            {
                if (item is FloatingItemExplosion)
                {
                    bomb = (FloatingItemExplosion)item;
                }
                else if (item.MapItemData.Key == "mitm_Health_01")
                {
                    health = item;
                }
            }
            Assert.NotNull(health);
            Assert.NotNull(bomb);
            Assert.Equal(new Vector3(100f, 1f, -35f), health.transform.position);
            Assert.NotEqual(health.Identifier, bomb.Identifier);

            Collider body = vehicle.GetComponentInChildren<Collider>();
            health.SendMessage("OnTriggerEnter", body);
            _run.Run(1);
            Assert.Equal(new List<Pick> { new Pick("mitm_Health_01", health.Identifier) }, picked);
            Assert.False(health.gameObject.activeSelf);

            // The bomb among the citizens blows up the one standing at its spot.
            int bombID = bomb.Identifier;
            bomb.SendMessage("OnTriggerEnter", body);
            _run.Run(2);
            Assert.Equal(new List<int> { 40 }, explosions);
            Assert.Equal(new Pick("mitm_Explosion_01", bombID), picked[1]);
            Assert.False(citizens[0].activeSelf);
            Assert.Empty(_run.Errors);
        }

        private struct Pick
        {
            public string Key;
            public int Identifier;

            public Pick(string key, int identifier)
            {
                Key = key;
                Identifier = identifier;
            }
        }

        private GameObject StartWithVehicle()
        {
            _run.Start();
            CoreManager.Instance.StartGame();
            _run.Seconds(2f);
            return GameManager.Instance.PlayerVehicle;
        }

        private static WorldSector Sector(int x, int y)
        {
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
