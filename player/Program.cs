using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    /// <summary>
    /// Starts the game: builds the first scene and runs the frame loop (up to 60 frames a second) until standard input ends.
    /// Each line typed is a UI click: "<object path>: <handler> [argument]" calls that public handler on the named object;
    /// a pointer handler gets the pointer's event data: "<object path>: OnPointerDown [x y [pointer id]]".
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One sixtieth of a second, about 0.0167 s; frames are paced to start no closer together
        /// than this.
        /// </summary>
        private const float kFrameTime = 1.0f / 60.0f;

        public static int Main(string[] args)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                // Once input ends and the queue is drained, IsCompleted turns true and the frame
                // loop below stops.
                lines.CompleteAdding();
            });
            // A background thread, so a ReadLine still blocked never keeps the process alive after
            // Main returns.
            reader.IsBackground = true;

            // The game's server (ranking, user names) is the stand-in on this machine unless the setting names one.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
            {
                // Set before GameScene.Build, so anything that reads the setting while the scene
                // is built already finds it.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", new GameServer(GameServer.FreePort()).Url);
            }

            GameScene.Build();
            reader.Start();

            // Like Unity, each frame is handed the time that really passed since the last one (the engine caps it at
            // Time.maximumDeltaTime); a frame done early waits for the next sixtieth of a second.
            Stopwatch clock = Stopwatch.StartNew();
            // Starts one frame back, so the first tick is handed about 1/60 s rather than zero.
            double last = -kFrameTime;
            while (!lines.IsCompleted)
            {
                string line;
                // Every queued line is delivered before the tick, so all clicks typed since the
                // last frame land in this one.
                while (lines.TryTake(out line))
                {
                    Deliver(line);
                }

                double now = clock.Elapsed.TotalSeconds;
                EngineLoop.Tick((float)(now - last));
                last = now;

                // Counted from this frame's start and truncated to whole milliseconds: a tick
                // taking 5 ms leaves a wait of 11 ms; a late frame does not wait.
                int wait = (int)((now + kFrameTime - clock.Elapsed.TotalSeconds) * 1000);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }

            Application.Quit();
            return 0;
        }

        public static void Deliver(string line)
        {
            // A line without a colon is dropped without a warning.
            int colon = line.IndexOf(':');
            if (colon < 0)
            {
                return;
            }

            GameObject target = GameObject.Find(line.Substring(0, colon).Trim());
            // At most two pieces: the handler, then everything after it as one argument, so
            // "OnSelect red car" gives "OnSelect" and "red car".
            string[] call = line.Substring(colon + 1).Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (target == null || call.Length == 0)
            {
                UnityEngine.Debug.LogWarningFormat("Nothing to click: {0}", line);
                return;
            }

            if (call[0].StartsWith("OnPointer", StringComparison.Ordinal))
            {
                // A touch on a UI element: the event system hands the handler the pointer's data, with the touch's
                // screen position and pointer id when the line names them ("x y [id]").
                PointerEventData data = new PointerEventData(EventSystem.current);
                string[] touch = call.Length > 1 ? call[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                // A single number is ignored: the position is set only when both x and y are
                // given.
                if (touch.Length >= 2)
                {
                    float x, y;
                    // Invariant culture, so "12.5" reads the same on every locale; AllowThousands
                    // also takes "1,200" as 1200.
                    if (!float.TryParse(touch[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x)
                        || !float.TryParse(touch[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y))
                    {
                        UnityEngine.Debug.LogWarningFormat("Not a touch position: {0}", line);
                        return;
                    }
                    data.position = new Vector2(x, y);
                }
                // Anything after the third number is ignored.
                if (touch.Length >= 3)
                {
                    int id;
                    if (!int.TryParse(touch[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        UnityEngine.Debug.LogWarningFormat("Not a pointer id: {0}", line);
                        return;
                    }
                    data.pointerId = id;
                }
                // Unity logs an error when no component on the object has this method, since
                // SendMessage requires a receiver by default.
                target.SendMessage(call[0], data);
            }
            else if (call.Length > 1)
            {
                target.SendMessage(call[0], call[1]);
            }
            else
            {
                target.SendMessage(call[0]);
            }
        }
    }
}
