/*
 * Boots a new user in a fresh save folder, records the initial loading phases, then starts again
 * on the same folder and expects the same UUID.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void TheGameBootsAndASecondStartFindsTheSameUser()
        {
            string uuid;
            string folder;
            List<EvntGameInitialLoading.PhaseType> phases = new List<EvntGameInitialLoading.PhaseType>();

            using (GameRun run = new GameRun())
            {
                folder = run.SaveFolder;
                Player.GameScene.Build();
                // Added after Build but before any frame runs, so both loading phases are caught.
                EventManager.Instance.AddListener<EvntGameInitialLoading>(e => phases.Add(e.Phase));
                run.Run(10);
                run.PassIntro();

                Assert.Equal(new[] { EvntGameInitialLoading.PhaseType.Start, EvntGameInitialLoading.PhaseType.End }, phases);
                Assert.Equal(Common.GamePhaseType.Lobby, CoreManager.Instance.Phase);
                uuid = CoreManager.Instance.UUID;
                Assert.False(string.IsNullOrEmpty(uuid));
                // The save is expected as PlayerPrefs.json inside the folder GameRun set as the
                // game's data directory.
                Assert.True(File.Exists(Path.Combine(folder, "PlayerPrefs.json")));
                Assert.Empty(run.Errors);
            }

            using (GameRun run = new GameRun(folder))
            {
                run.Start();
                Assert.Equal(uuid, CoreManager.Instance.UUID);
                Assert.Empty(run.Errors);
            }
        }
    }
}
