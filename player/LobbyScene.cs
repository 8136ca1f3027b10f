/*
 * Builds the lobby's UI hierarchy under a given canvas and attaches the behaviour component of
 * each screen. Build creates the nodes with LobbyPlatformScene.Make and hides the panels that
 * start closed with Hide. It adds each screen's component only after its nodes exist. The lobby
 * screens sit under a "Lobby" node, while the modal dialogue, tutorial and intro sit directly on
 * the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Player
{
    /// <summary>
    /// The lobby canvas's profile, vehicle and dialogue screens as the scene holds them: the delivery and vehicle shop
    /// menus, the user name, status, daily mission, money and vehicle information panels, the garage's vehicle list and
    /// game-ready button, the shop's pages, the modal dialogue, the tutorial screens and the intro. Built before UIManager,
    /// which looks them up.
    /// </summary>
    public static class LobbyScene
    {
        /// <summary>
        /// Each entry is a group and a stat joined by a slash; there are seventeen. For example,
        /// "Viewer/Max Count" becomes "Panel/Status/Viewer/Max Count/Count:T" in Build.
        /// </summary>
        private static readonly string[] kStatusCounts =
        {
            "Commission/Decrement", "Viewer/Initial Count", "Viewer/Max Count", "Viewer/Initial Increment",
            "Viewer/Base Increment", "Action Progress/Positive Increment", "Action Progress/Level Up Reward Increment",
            "Action Progress/Condition Increment", "Like/Income Increment", "Like/Result Bonus",
            "Vehicle/Damage Increment", "Vehicle/Damage Decrement", "Vehicle/HP Max", "Vehicle/HP Regeneration",
            "Vehicle/Skill Max", "Vehicle/Skill Duration", "Vehicle/Skill Regeneration"
        };

        // Each tutorial screen's name, then its sequences.
        private static readonly string[][] kTutorials =
        {
            new[] { "Lobby Ready", "1", "2" }, new[] { "Lobby Moving Mart", "1", "2" }, new[] { "Lobby Daily Mission", "1", "2" },
            new[] { "Ingame Steering", "1" }, new[] { "Ingame Skill", "1", "2" }, new[] { "Ingame UI", "1", "2", "3" }
        };

        /// <summary>
        /// Each Find and Hide call needs its path to have been made earlier in this method.
        /// </summary>
        public static void Build(Transform canvas)
        {
            Transform lobby = LobbyPlatformScene.Make(canvas, "Lobby");

            // The delivery and vehicle shop menus: the panel each shows while the user is in its room, and the delivery's
            // vehicle entry bubble (UIManager looks it up; its entries are the three delivery slots).
            Transform delivery = LobbyPlatformScene.Make(lobby, "Delivery/Panel");
            // Slots are numbered from 1 up to and including MaxDeliveryVehicleCount, so a count of
            // 3 makes entries 1, 2 and 3, each with its own Icon and Rarity.
            for (int i = 1; i <= Common.Globals.MaxDeliveryVehicleCount; ++i)
            {
                LobbyPlatformScene.Make(lobby, "Delivery/Delivery/Vehicle Entry Bubble/Entries/" + i + ":I",
                    "Delivery/Delivery/Vehicle Entry Bubble/Entries/" + i + "/Icon:I", "Delivery/Delivery/Vehicle Entry Bubble/Entries/" + i + "/Rarity:T");
            }
            Transform bubble = lobby.Find("Delivery/Delivery/Vehicle Entry Bubble");
            // The panel and the bubble are hidden before their components are added, so on these
            // inactive objects Unity holds back Awake and OnEnable until they are shown.
            Hide(lobby, "Delivery/Panel", "Delivery/Delivery/Vehicle Entry Bubble");
            bubble.gameObject.AddComponent<LobbyVehicleDeliveryBubble>();
            // The parent of "Delivery/Panel" is the Delivery node, so LobbyDelivery goes on the
            // node above its panel; the vehicle shop on the next lines follows the same pattern.
            delivery.parent.gameObject.AddComponent<LobbyDelivery>();
            Transform shop = LobbyPlatformScene.Make(lobby, "Vehicle Shop/Panel");
            shop.gameObject.SetActive(false);
            shop.parent.gameObject.AddComponent<LobbyVehicleShop>();

            Transform userName = LobbyPlatformScene.Make(lobby, "User Name");
            LobbyPlatformScene.Make(userName, "Panel/Input", "Background/Waiting Circle");
            // The input field is added to the node Make created, and that node is then hidden with
            // its Panel.
            userName.Find("Panel/Input").gameObject.AddComponent<TMP_InputField>();
            Hide(userName, "Panel", "Background");
            userName.gameObject.AddComponent<LobbyUserName>();

            Transform status = LobbyPlatformScene.Make(lobby, "User Status");
            foreach (string count in kStatusCounts)
            {
                // The loop adds one Count node per stat under Panel/Status.
                LobbyPlatformScene.Make(status, "Panel/Status/" + count + "/Count:T");
            }
            LobbyPlatformScene.Make(status, "Panel/Current Selections/Platform:I", "Panel/Current Selections/Vehicle:I", "Background");
            Hide(status, "Panel", "Background");
            status.gameObject.AddComponent<LobbyStatus>();

            Transform mission = LobbyPlatformScene.Make(lobby, "Viewer Mission");
            LobbyPlatformScene.Make(mission, "Background:I", "Panel/Body/Mission Title:T", "Panel/Body/Progress/Icon:I",
                "Panel/Body/Progress/Title:T", "Panel/Body/Progress/Gauge:I", "Panel/Body/Progress/Checkbox/Check",
                "Panel/Body/Progress/Reward Button:B", "Panel/Body/Progress/Reward Button/Count:T",
                "Panel/Body/Progress/Cancel Button", "Panel/Body/Viewer/Text:T", "Panel/Body/Viewer/Thumbnail/Icon:I",
                "Panel/Body/Cancel Message:T", "Panel/Body/Change Mark/Mission Change", "Panel/Body/Change Mark/Mission Clear",
                "Panel/Body/Close Button:B");
            Hide(mission, "Panel", "Background");
            // Its animator: a changed or cleared mission plays "Change", whose event updates the panel.
            Animator missionAnimator = mission.gameObject.AddComponent<Animator>();
            missionAnimator.AddState("Idle", null);
            missionAnimator.AddState("Change", new AnimationClip("Change", 1.0f, new AnimationEvent(0.8f, "OnAnimationEvent", "Update_Panel")),
                "Change", "Idle");
            mission.gameObject.AddComponent<LobbyDailyMission>();

            Transform money = LobbyPlatformScene.Make(lobby, "Money Panel");
            LobbyPlatformScene.Make(money, "Like/Count:T", "Star/Count:T");
            money.gameObject.AddComponent<LobbyMoneyPanel>();

            Transform info = LobbyPlatformScene.Make(lobby, "Vehicle Information");
            LobbyPlatformScene.Make(info, "Panel/Speed/Gauge", "Panel/Handling/Gauge", "Panel/Acceleration/Gauge",
                "Panel/Health/Gauge", "Panel/Ability/Ability 1:T", "Name Panel/Name:T", "Name Panel/Rarity:T");
            info.gameObject.AddComponent<LobbyVehicleInformation>();

            LobbyPlatformScene.Make(lobby, "Garage/Panel/Game Ready:B").gameObject.AddComponent<LobbyGameReadyButton>();
            Transform vehicles = LobbyPlatformScene.Make(lobby, "Garage/Panel/Vehicle Selection/Selection:S");
            // If the Selection node has no ScrollRect, GetComponent returns null and this
            // assignment throws. The content has to be set before LobbyVehicleSelection is added
            // on the next line.
            vehicles.GetComponent<ScrollRect>().content = (RectTransform)LobbyPlatformScene.Make(vehicles, "Contents");
            vehicles.parent.gameObject.AddComponent<LobbyVehicleSelection>();
            // Shop pages are numbered from 0, unlike the delivery slots, which start at 1. This
            // shop gets no component here.
            LobbyPlatformScene.Make(lobby, "Shop/Panel/Pages/0", "Shop/Panel/Pages/1", "Shop/Panel/Pages/2");
            Hide(lobby, "Shop/Panel");

            // The modal sits on the canvas rather than under Lobby, so hiding the lobby's panels
            // never hides it.
            Transform modal = LobbyPlatformScene.Make(canvas, "Modal Panel");
            LobbyPlatformScene.Make(modal, "Background:I", "Dialogue/YesNo Panel/YES:B", "Dialogue/YesNo Panel/NO:B",
                "Dialogue/OK Panel/OK:B", "Dialogue/Question:T");
            Hide(modal, "Background", "Dialogue");
            modal.gameObject.AddComponent<GUIModalDialogue>();

            // The tutorial screens GUITutorial looks up, each with its sequences.
            Transform tutorial = LobbyPlatformScene.Make(canvas, "Tutorial");
            LobbyPlatformScene.Make(tutorial, "Background:I");
            foreach (string[] screen in kTutorials)
            {
                // The loop starts at 1 to skip the screen name held at index 0. Only the array's
                // length matters, so { "Ingame UI", "1", "2", "3" } makes Sequences/1 to
                // Sequences/3.
                for (int i = 1; i < screen.Length; ++i)
                {
                    LobbyPlatformScene.Make(tutorial, screen[0] + "/Sequences/" + i);
                }
                // Only the screen node is deactivated; its sequence nodes keep their own active
                // flag and become visible along with the screen.
                Hide(tutorial, screen[0]);
            }
            tutorial.gameObject.AddComponent<GUITutorial>();

            // The intro CoreManager plays for a new user: its pages and the next button (OnClickNext).
            Transform intro = LobbyPlatformScene.Make(canvas, "Intro");
            LobbyPlatformScene.Make(intro, "Button:B", "Scenes/1", "Scenes/2", "Scenes/3");
            // The button and all three scenes start hidden. GUIIntro is added afterwards while the
            // Intro node itself stays active.
            Hide(intro, "Button", "Scenes/1", "Scenes/2", "Scenes/3");
            intro.gameObject.AddComponent<GUIIntro>();
        }

        /// <summary>
        /// Find returns null for a path that was never made, and the next line then throws a
        /// NullReferenceException.
        /// </summary>
        private static void Hide(Transform root, params string[] paths)
        {
            foreach (string path in paths)
            {
                // SetActive(false) switches off only the named node itself; its children keep
                // their own flags.
                root.Find(path).gameObject.SetActive(false);
            }
        }
    }
}
