/*
 * Assembles the whole first scene in code: the managers, the prefab registrations, the root
 * objects scripts find by path, the cameras, the canvas screens, and finally UIManager and
 * GameManager. The prefab registrations run before ObjectPoolManager is created, so its preload
 * finds the registered assets. Canvas 3D is made before InGameScene.Build, which looks it up with
 * GameObject.Find. UIManager and GameManager come last, once every screen and root under /Canvas
 * and Game Objects is in place.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Player
{
    /// <summary>
    /// What the game's first scene holds: the managers and the root objects the scripts look up by path.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Build has no guard, so a second call makes duplicate managers and roots.
        /// </summary>
        public static void Build()
        {
            // Managers, found by the scripts through X.Instance. EventManager first: the others listen in Awake.
            new GameObject("EventManager").AddComponent<EventManager>();
            new GameObject("CoreManager").AddComponent<CoreManager>();
            new GameObject("ResourceManager").AddComponent<ResourceManager>();
            LobbyPrefabs.RegisterAll();
            InGameScene.RegisterPrefabs();
            WorldPrefabs.RegisterAll();
            new GameObject("ObjectPoolManager").AddComponent<ObjectPoolManager>();
            new GameObject("WorldManager").AddComponent<WorldManager>();
            new GameObject("IAPManager").AddComponent<IAPManager>();
            VehiclePrefabs.RegisterAll();

            // Roots looked up by path.
            GameObject gameObjects = new GameObject("Game Objects");
            // SetParent with false keeps the child's local position rather than its world one; the
            // same holds in every Child call.
            new GameObject("Player", typeof(PlayerController)).transform.SetParent(gameObjects.transform, false);

            GameObject baseCamp = new GameObject("BaseCamp");
            new GameObject("Start Location").transform.SetParent(baseCamp.transform, false);

            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            // Canvas 3D stands at the scene root because InGameScene.Build finds it by the root
            // path "/Canvas 3D".
            new GameObject("Canvas 3D", typeof(RectTransform), typeof(Canvas));

            // A run: the parents GameManager fills, the cameras, and the screens UIManager finds under /Canvas.
            foreach (string name in new[] { "Citizens", "Vehicles", "Effects", "Items", "Projectiles", "Tiles" })
            {
                Child(gameObjects, name);
            }

            GameObject cameras = new GameObject("Cameras");
            // The MainCamera tag is what Camera.main looks for.
            Child(cameras, "Game Camera", typeof(Camera), typeof(BlurOptimized), typeof(OrthoFollowCamera)).tag = "MainCamera";
            GameObject photoCamera = Child(cameras, "Photo Camera", typeof(Camera));
            // The photo camera is switched off before InGamePhotoCamera is added, so that
            // component's Awake waits until the camera is turned on.
            photoCamera.SetActive(false);
            photoCamera.AddComponent<InGamePhotoCamera>();
            // The lobby camera's place for each room, in LobbyCameraController.NodeType's order, before the room it looks at.
            GameObject lobbyCamera = Child(cameras, "Lobby Camera", typeof(Camera), typeof(LobbyCameraController));
            // This order matches BaseCampScene's, so node i stands in front of room i. For
            // example, Delivery (i = 2) sits at (60, 6, -10), pitched down 20°.
            string[] rooms = { "Garage", "Studio", "Delivery", "Vehicle Shop" };
            GameObject nodeRoot = Child(cameras, "Lobby Camera Nodes");
            Transform[] nodes = new Transform[rooms.Length];
            for (int i = 0; i < rooms.Length; ++i)
            {
                nodes[i] = Child(nodeRoot, rooms[i]).transform;
                nodes[i].position = new Vector3(BaseCampScene.RoomSpacing * i, 6.0f, -10.0f);
                nodes[i].rotation = Quaternion.Euler(20.0f, 0.0f, 0.0f);
            }
            lobbyCamera.GetComponent<LobbyCameraController>().Nodes = nodes;
            // The lobby camera starts at the Garage node.
            lobbyCamera.transform.position = nodes[0].position;
            lobbyCamera.transform.rotation = nodes[0].rotation;

            Child(canvas, "Loading Screen");
            GameObject lobby = Child(canvas, "Lobby");
            Child(lobby, "Main Menu", typeof(LobbyMainMenu));
            Child(lobby, "Garage", typeof(LobbyGarage));
            Child(lobby, "Shop", typeof(LobbyShop));
            Child(lobby, "Option", typeof(LobbyOption));
            // These builders use Make, which finds the Lobby node made just above instead of
            // adding another.
            LobbyPlatformScene.Build(canvas.transform);
            LobbyScene.Build(canvas.transform);
            BaseCampScene.Build(baseCamp, canvas.transform);
            GameObject ingame = Child(canvas, "InGame");
            Child(ingame, "Result", typeof(InGameResult));
            Child(ingame, "Pause Screen");
            Child(ingame, "Particles", typeof(RectTransform));
            // The game's input window, shown by UIManager for a run: a full-screen digital steering, left half steers left.
            GameObject steering = Child(Child(canvas, "Input", typeof(RectTransform)), "Steering", typeof(RectTransform));
            ((RectTransform)steering.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            Child(steering, "Left", typeof(RectTransform));
            Child(steering, "Right", typeof(RectTransform));
            steering.AddComponent<DigitalSteering>().FullscreenSteering = true;
            Child(canvas, "Black Screen", typeof(Image));
            // This runs after the Result, Pause Screen and Particles children exist, and it looks
            // up Result by name.
            InGameScene.Build(ingame);

            new GameObject("UIManager").AddComponent<UIManager>();
            new GameObject("GameManager").AddComponent<GameManager>();
        }

        /// <summary>
        /// Creates the object with the given components first, then parents it.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            GameObject child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
