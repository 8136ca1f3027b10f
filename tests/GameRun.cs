using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as player/ does, in a save folder of its own, and counts what the engine logs as errors.
    /// </summary>
    public class GameRun : IDisposable
    {
        public readonly string SaveFolder;
        public readonly List<string> Errors = new List<string>();

        /// <summary>
        /// A fresh folder per run; "N" writes the GUID as 32 hex digits with no hyphens.
        /// </summary>
        public GameRun() : this(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")))
        {
        }

        public GameRun(string saveFolder)
        {
            SaveFolder = saveFolder;
            Directory.CreateDirectory(SaveFolder);
            // The variable is process-wide, which is why test parallelization is turned off for
            // the assembly.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", SaveFolder);
            EngineLoop.Reset();
            // Each test's run draws the same random numbers, on every machine.
            UnityEngine.Random.InitState(1);
            // The handler is static-wide; Dispose removes it, so one run's errors never land in
            // another run's list.
            Application.logMessageReceived += OnLog;
        }

        /// <summary>
        /// Whether the user has already been through the run's pausing tutorials (skill, in-run screens), as after a first
        /// run; tests of a run's own timing start so. The steering tutorial, which does not pause, plays as for a new user.
        /// </summary>
        public bool SeenRunTutorials = true;

        public void Start()
        {
            Player.GameScene.Build();
            Run(10);
            PassIntro();
            // The tutorials are marked only after the intro, once the game has reached the lobby.
            if (SeenRunTutorials)
            {
                CoreManager.Instance.MarkDoneUserBehaviour(Common.UserBehaviourCheckType.Tutorial_Ingame_Skill);
                CoreManager.Instance.MarkDoneUserBehaviour(Common.UserBehaviourCheckType.Tutorial_Ingame_UI);
            }
        }

        // A new user's first start plays the intro: the user taps its next button on each page until the lobby comes up.
        public void PassIntro()
        {
            // At most 20 half-second steps, about 10 s; the loop stops as soon as the lobby is
            // reached.
            for (int i = 0; i < 20 && CoreManager.Instance.Phase != Common.GamePhaseType.Lobby; ++i)
            {
                Seconds(0.5f);
                if (GameObject.Find("/Canvas/Intro/Button") != null)
                {
                    Player.Program.Deliver("/Canvas/Intro: OnClickNext");
                }
            }
            Run(2);
        }

        public void Run(int frames)
        {
            EngineLoop.Run(frames, 1.0f / 60.0f);
        }

        public void Seconds(float seconds)
        {
            // One frame over the truncated count, so 0.5 s runs 31 frames and 6 s runs 361.
            Run((int)(seconds * 60.0f) + 1);
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            // Warnings and plain logs are not counted.
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                Errors.Add(condition + "\n" + stackTrace);
            }
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            // Resets again, so the next test does not inherit this run's engine state.
            EngineLoop.Reset();
        }
    }
}
