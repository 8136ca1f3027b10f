/*
 * Builds the base camp's scene graph under the given BaseCamp object and the lobby canvas, then
 * attaches the controllers that read it. Build makes every node through LobbyPlatformScene.Make,
 * which finds or creates RectTransform nodes and adds the component named after ':'. It then
 * places the four rooms along x, sets animator states and clip events on four animated objects,
 * and hides the effect children. Only after that does it add EventController, BaseCampController
 * and the broadcasting screen's components. The order matters because AddComponent on an active
 * object runs its Awake at once, so the nodes and animators must already exist by then.
 */
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The base camp as the scene holds it: the directional light, the rooms BaseCampController looks up in its Awake
    /// (garage, studio, delivery with three box slots, vehicle shop), its flag, and the lobby canvas's broadcasting screen
    /// (LobbyBroadcasting with its equipment set, equipment and information lists). Built before UIManager. The rooms sit
    /// RoomSpacing apart; the moving mart, number pad, spot light and pick machine play the clips whose events the base
    /// camp waits for.
    /// </summary>
    public static class BaseCampScene
    {
        // How far apart the rooms stand along x, in LobbyCameraController.NodeType's order; the lobby camera's nodes face them.
        public const float RoomSpacing = 30.0f;

        /// <summary>
        /// Each delivery slot gets one node per name under each of three effect groups, so 3 slots
        /// × 5 rarities × 3 groups = 45 nodes.
        /// </summary>
        private static readonly string[] kRarities = { "Common", "Rare", "Epic", "Legendary", "Myth" };
        /// <summary>
        /// Names under Studio/Equipments; "Speaker/L" holds a slash, so Make splits it into a
        /// Speaker node with an L child, shared with "Speaker/R".
        /// </summary>
        private static readonly string[] kEquipments = { "Cabinet", "Camera", "Chair", "Desk", "Light", "MIC", "Monitor", "PC", "Speaker/L", "Speaker/R" };

        /// <summary>
        /// Make finds nodes before creating them, so calling this after the other lobby builders
        /// reuses /Canvas/Lobby instead of making a second one.
        /// </summary>
        public static void Build(GameObject baseCamp, Transform canvas)
        {
            // The light is made at the scene root, not under baseCamp.
            new GameObject("Directional Light", typeof(Light));

            // Make returns the end node of its last spec; with a single spec that is the Rooms
            // node itself.
            Transform rooms = LobbyPlatformScene.Make(baseCamp.transform, "Rooms");
            // The ":A" on "Garage:A" puts an Animator on the Garage node, and the later
            // "Garage/..." specs find that same node and add children to it.
            LobbyPlatformScene.Make(rooms, "Garage:A", "Garage/Brand Booth", "Garage/Spawn Spot");

            LobbyPlatformScene.Make(rooms, "Studio:A", "Studio/Effects/Equip", "Studio/Effects/Equip Speaker", "Studio/Effects/Equip Material");
            foreach (string equipment in kEquipments)
            {
                LobbyPlatformScene.Make(rooms, "Studio/Equipments/" + equipment);
            }
            // The materials array gets one slot, so index 0 exists; nothing is put into it here.
            LobbyPlatformScene.Make(rooms, "Studio/Room").gameObject.AddComponent<MeshRenderer>().materials = new Material[1];

            LobbyPlatformScene.Make(rooms, "Vehicle Shop:A", "Vehicle Shop/Pick Machine:A", "Vehicle Shop/Locations/Box",
                "Vehicle Shop/Locations/Vehicle", "Vehicle Shop/Locations/Booth", "Vehicle Shop/Effects/Box Open",
                "Vehicle Shop/Effects/Vehicle Show", "Vehicle Shop/Effects/Fireworks");

            LobbyPlatformScene.Make(rooms, "Delivery:A", "Delivery/Shop Man:A", "Delivery/Moving Mart/Base:A", "Delivery/Moving Mart/Number Pad:A",
                "Delivery/Box Indicator", "Delivery/Effects/Spot Light:A", "Delivery/Effects/Fireworks", "Delivery/Effects/Basic Light",
                "Delivery/Effects/Smoke", "Delivery/Effects/Number Pad");
            // Slot nodes are named "1" to "3", each with its own Reward Box and three effect
            // groups.
            for (int i = 1; i <= 3; i++)
            {
                string slot = "Delivery/Slots/" + i;
                LobbyPlatformScene.Make(rooms, slot + "/Reward Box:A");
                foreach (string rarity in kRarities)
                {
                    LobbyPlatformScene.Make(rooms, slot + "/Rarity Effects/" + rarity, slot + "/Rarity Effects Open/" + rarity,
                        slot + "/Rarity Effects Closed/" + rarity);
                }
            }
            // The x positions come out as Garage 0, Studio 30, Delivery 60, Vehicle Shop 90,
            // matching the lobby camera nodes GameScene places at RoomSpacing * i. Find works here
            // because Make made each room a direct child of Rooms.
            string[] order = { "Garage", "Studio", "Delivery", "Vehicle Shop" };
            for (int i = 0; i < order.Length; ++i)
            {
                rooms.Find(order[i]).localPosition = new Vector3(RoomSpacing * i, 0.0f, 0.0f);
            }
            // The animator controllers of the delivery room and the pick machine: the states the base camp's code sets or plays,
            // and the clip events it waits for, sent through the receiver to the base camp's EventController.
            Animator mart = Animated(rooms, "Delivery/Moving Mart/Base");
            mart.AddState("Idle", null);
            mart.AddState("Open", new AnimationClip("Open", 3.0f, E(0.8f, "MovingMart_Brake"), E(1.0f, "MovingMart_Smoke"),
                E(1.5f, "MovingMart_Open"), E(1.8f, "MovingMart_Open_Shutter"), E(2.5f, "MovingMart_Open_End")), "Open");
            mart.AddState("Close", new AnimationClip("Close", 2.0f, E(0.5f, "MovingMart_Close")), "Close", "Idle");
            Animator pad = Animated(rooms, "Delivery/Moving Mart/Number Pad");
            pad.AddState("Idle", null);
            pad.AddState("Activate", new AnimationClip("Activate", 1.0f, E(1.0f, "NumberPad_End_Activate")), "Activate");
            pad.AddState("Deactivate", new AnimationClip("Deactivate", 0.5f), "Deactivate", "Idle");
            Animator spot = Animated(rooms, "Delivery/Effects/Spot Light");
            spot.AddState("Activate", new AnimationClip("Activate", 1.0f));
            spot.AddState("Deactivate", new AnimationClip("Deactivate", 0.5f, E(0.5f, "SpotLight_End")), "Deactivate");
            Animator machine = Animated(rooms, "Vehicle Shop/Pick Machine");
            machine.AddState("Idle", null);
            machine.AddState("Ready", new AnimationClip("Ready", 2.0f, E(2.0f, "Ready_End")), "Activate");
            // Makes three states, "Pick Fail 1" to "Pick Fail 3", each tied to the string
            // "Result=1" to "Result=3".
            for (int i = 1; i <= 3; ++i)
            {
                machine.AddState("Pick Fail " + i, new AnimationClip("Pick Fail " + i, 2.0f, E(0.5f, "VehicleShop_Fail_Sound"),
                    E(1.0f, "VehicleShop_Fail_Pick"), E(2.0f, "Pick_Fail_End")), "Result=" + i);
            }
            machine.AddState("Pick", new AnimationClip("Pick", 2.0f, E(1.0f, "VehicleShop_Pick"), E(2.0f, "VehicleShop_Pick_End")), "Pick");
            machine.AddState("Reset", new AnimationClip("Reset", 0.2f), "Reset", "Idle");

            // Iterating a Transform yields only its direct children, so only Equip, the Box Open
            // effect, the Spot Light and their siblings are switched off. Their own descendants
            // keep their state. The spot light's animator was set up above while it was still
            // active.
            foreach (string effect in new[] { "Studio/Effects", "Vehicle Shop/Effects", "Delivery/Effects" })
            {
                foreach (Transform child in rooms.Find(effect))
                {
                    child.gameObject.SetActive(false);
                }
            }

            // The flag hangs under the BaseCamp object itself, not under Rooms.
            LobbyPlatformScene.Make(baseCamp.transform, "Flag:A").gameObject.AddComponent<BCFlagController>();

            // EventController goes in before BaseCampController.
            baseCamp.AddComponent<EventController>();
            BaseCampController controller = baseCamp.AddComponent<BaseCampController>();
            controller.LightOffSpeed = 2.0f;
            controller.LightOnSpeed = 2.0f;

            // Make reuses the Lobby node that GameScene and the lobby builders already made under
            // the canvas.
            Transform broadcasting = LobbyPlatformScene.Make(canvas, "Lobby/Broadcasting");
            LobbyPlatformScene.Make(broadcasting, "Ability Bubble/Ability 1:T", "Ability Bubble/Ability 2:T",
                "Ability Bubble Speaker/Ability 1:T", "Ability Bubble Speaker/Ability 2:T", "Selection/SEQ Set:G", "Selection/SEQ:G",
                "Selection/SEQ Information:G", "Selection/SEQ Information/Ability 1:T", "Selection/SEQ Information/Ability 2:T",
                "Selection/SEQ Information/Equip", "Selection/SEQ Information/Equipped");
            // Selection is switched off before its children get their components, so
            // SEQSetSelection, SEQSelection and SEQInformation don't run Awake until Selection is
            // turned on.
            broadcasting.Find("Selection").gameObject.SetActive(false);
            broadcasting.Find("Selection/SEQ Set").gameObject.AddComponent<SEQSetSelection>();
            broadcasting.Find("Selection/SEQ").gameObject.AddComponent<SEQSelection>();
            broadcasting.Find("Selection/SEQ Information").gameObject.AddComponent<SEQInformation>();
            // LobbyBroadcasting goes onto the active Broadcasting node last, after every child it
            // might look up exists.
            broadcasting.gameObject.AddComponent<LobbyBroadcasting>();
        }

        /// <summary>
        /// The path must exist and must have been made with ":A". Otherwise Find returns null and
        /// the next line throws, or GetComponent returns no Animator.
        /// </summary>
        private static Animator Animated(Transform rooms, string path)
        {
            Transform t = rooms.Find(path);
            t.gameObject.AddComponent<AnimationEventReceiver>();
            return t.GetComponent<Animator>();
        }

        /// <summary>
        /// Every clip event names the same method, OnAnimationEvent, and the events differ only by
        /// the string passed as eventName.
        /// </summary>
        private static AnimationEvent E(float time, string eventName)
        {
            return new AnimationEvent(time, "OnAnimationEvent", eventName);
        }
    }
}
