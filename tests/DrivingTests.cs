/*
 * Starts a run from the lobby and lets the vehicle drive on its own, checking speed, distance, the
 * run clock, the player's sector coordinate and a map item pickup.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A run from the start's typed line, driven by the engine stand-in's motion and contacts only.
    /// </summary>
    public class DrivingTests
    {
        /// <summary>
        /// Waits up to 1200 frames (20 seconds) for the in-game phase to reach InProgress and
        /// returns the player's vehicle; the assertion fails the test if the run never starts.
        /// </summary>
        static GameObject StartRun(GameRun run)
        {
            run.Start();
            Player.Program.Deliver("UIManager: StartGame");
            for (int i = 0; i < 20 * 60 && GameManager.Instance.Phase != Common.InGamePhaseType.InProgress; ++i)
            {
                run.Run(1);
            }
            Assert.Equal(Common.InGamePhaseType.InProgress, GameManager.Instance.Phase);
            return GameManager.Instance.PlayerVehicle;
        }

        [Fact]
        public void TheCarDrivesOffAndTheWorldFollows()
        {
            using (GameRun run = new GameRun())
            {
                GameObject vehicle = StartRun(run);
                Vector3 start = vehicle.transform.position;
                run.Seconds(6f);

                // The wheels' torque took it to its top speed along its heading; the run counts the way and the time.
                Assert.True(GameManager.Instance.VehicleController.Speed >= 100f);
                // Forward progress is measured along z: more than 150 units in six seconds, and
                // the run's own Mileage must agree.
                Assert.True(vehicle.transform.position.z - start.z > 150f);
                Assert.True(GameManager.Instance.Mileage > 150f);
                Assert.NotEqual("00:00", GameObject.Find("/Canvas/InGame/Top Bar/Game Time").GetComponent<TextMeshProUGUI>().text);
                Common.Coord coord = GameManager.Instance.GetPlayerCoord();
                // A y of at least 2 after six seconds, and a sector one row further at x 0 must
                // already exist.
                Assert.True(coord.y >= 2);
                Assert.Contains(Object.FindObjectsOfType<WorldSector>(), s => s.Coord.x == 0 && s.Coord.y == coord.y + 1);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void AMapItemInTheCarsPathIsPickedUp()
        {
            using (GameRun run = new GameRun())
            {
                GameObject vehicle = StartRun(run);
                List<EvntGameGetMapItem> obtained = new List<EvntGameGetMapItem>();
                EventManager.Instance.AddListener<EvntGameGetMapItem>(e => obtained.Add(e));
                // Each tile holds a health item's spot on the car's line; the one ahead is still there.
                FloatingItemController item = Object.FindObjectsOfType<FloatingItemController>().Single(i => i.transform.position.x == 0f);
                Vector3 position = item.transform.position;
                Assert.True(position.z > vehicle.transform.position.z);

                // Runs until the car is 5 units past the item or 600 frames pass, then one more
                // frame for the pickup event to be handled.
                for (int i = 0; i < 10 * 60 && vehicle.transform.position.z < position.z + 5f; ++i)
                {
                    run.Run(1);
                }
                run.Run(1);
                EvntGameGetMapItem got = Assert.Single(obtained);
                Assert.Equal("mitm_Health_01", got.Data.Key);
                // The event carries the item's position, and the item is hidden afterwards.
                Assert.Equal(position, got.Position);
                Assert.False(item.gameObject.activeInHierarchy);
                Assert.Empty(run.Errors);
            }
        }
    }
}
