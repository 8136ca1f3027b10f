/*
 * Builds the lobby's platform panel, its selection window and the reward dialogue from path specs,
 * and holds Make, the spec builder every scene class here shares. A spec is a slash path with an
 * optional ":X" suffix. Make walks it from the given root, creates missing nodes as RectTransform
 * objects, and adds the component mapped to the letter after ':'. Build first creates all nodes,
 * then links the scroll view's content and hides the parts that start closed. It then adds
 * LobbyPlatformSelection and LobbyPlatform with their tuning values, and finally builds and hides
 * the reward dialogue before adding GUIRewardDialogue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Player
{
    /// <summary>
    /// The lobby canvas's platform screens as the scene holds them: the platform panel (LobbyPlatform) with its
    /// selection window (LobbyPlatformSelection), and the region reward dialogue (GUIRewardDialogue).
    /// </summary>
    public static class LobbyPlatformScene
    {
        /// <summary>
        /// Region keys, also handed to the selection window as RegionSequence in this same order.
        /// </summary>
        private static readonly string[] kRegions = { "rgn_desert_01", "rgn_sf_01", "rgn_arcade_01" };
        /// <summary>
        /// One Building node per key is made under the panel.
        /// </summary>
        private static readonly string[] kPlatforms =
        {
            "plf_desert_local_tv", "plf_oasis_live", "plf_zoofreeca_tv", "plf_tatooine_tv", "plf_trooper_live",
            "plf_vader_stream", "plf_8bit_live", "plf_16bitube", "plf_atarrii_tv"
        };

        // A component by the letter after ':' in an object's path.
        private static readonly Dictionary<char, Type> kComponents = new Dictionary<char, Type>
        {
            { 'T', typeof(TextMeshProUGUI) }, { 'I', typeof(Image) }, { 'B', typeof(Button) },
            { 'G', typeof(CanvasGroup) }, { 'S', typeof(ScrollRect) }, { 'A', typeof(Animator) }
        };

        public static void Build(Transform canvas)
        {
            Transform lobby = Make(canvas, "Lobby");
            Transform root = Make(lobby, "Platform Selection");

            // Background is a direct child of the root, a sibling of Panel; the later Regions
            // specs find it again as Panel/Background.
            Make(root, "Panel:G", "Background", "Panel/Game Start Button:B", "Panel/Game Start Button/Text",
                "Panel/Game Start Button/Reedeem Circle", "Panel/Platform Selection Button:B", "Panel/Platform Selection Button/New Icon",
                "Panel/My Record/Viewer:T", "Panel/Basic Information/Title:I", "Panel/Basic Information/Viewer Increment:T",
                "Panel/Basic Information/Max Viewer:T", "Panel/Basic Information/Commission:T",
                "Panel/Progress Rewards/Progress/Gauge", "Panel/Progress Rewards/Progress/Slider/Count:T",
                "Panel/Ranking/No Ranking Data", "Panel/Ranking/Loading");
            // Six progress reward slots, "Slot 1" to "Slot 6", with identical children.
            for (int i = 1; i <= 6; i++)
            {
                string slot = "Panel/Progress Rewards/Slot " + i;
                Make(root, slot + "/Body/Back Light", slot + "/Body/Icon:I", slot + "/Body/Name:T", slot + "/Body/Platform Mark",
                    slot + "/Body/Check", slot + "/Viewer Count:T");
            }
            foreach (string category in new[] { "Attention", "Devastator", "Criminal" })
            {
                string good = "Panel/Action Feedback/" + category + "/Condition/Good/";
                Make(root, good + "1", good + "2", good + "3");
            }
            // My Slot, Top Slot and four numbered ranking slots each get a name, rank count and
            // score.
            foreach (string slot in new[] { "My Slot", "Top Slot", "Slot 1", "Slot 2", "Slot 3", "Slot 4" })
            {
                string path = "Panel/Ranking/" + slot;
                Make(root, path + "/Name:T", path + "/Rank/Count:T", path + "/Score:T");
            }
            foreach (string region in kRegions)
            {
                Make(root, "Panel/Background/Regions/" + region);
            }
            foreach (string platform in kPlatforms)
            {
                Make(root, "Panel/Building/" + platform);
            }

            Transform window = Make(root, "Platform Selection");
            Make(window, "Background", "Close Button:B", "Selection:S", "Selection/Contents", "Selection/Region Title:I",
                "Selection/Platform Info Panel/Button:B", "Selection/Platform Info Panel/Button/Text:T",
                "Selection/Platform Info Panel/Name:T", "Selection/Platform Info Panel/Star/Count:T",
                "Selection/Platform Info Panel/Like/Count:T", "Selection/Platform Info Panel/Viewer/Count:T",
                "Region Info Panel/Tabs/Condition:B", "Region Info Panel/Tabs/Reward:B");
            for (int i = 1; i <= 3; i++)
            {
                string condition = "Region Info Panel/Unlock Condition/" + i;
                string reward = "Region Info Panel/Rewards/Rewards 1/" + i;
                Make(window, condition + "/Title:T", condition + "/Count:T", condition + "/Check/Check", reward + "/Icon:I",
                    reward + "/Count:T", "Region Info Panel/Rewards/Rewards 2/" + i + ":T");
            }
            // The cast holds because Make created Contents with a RectTransform.
            window.Find("Selection").GetComponent<ScrollRect>().content = (RectTransform)window.Find("Selection/Contents");
            // Hide runs before LobbyPlatformSelection is added, so the switched-off window defers
            // that component's Awake. The root itself stays active.
            Hide(root, "Panel", "Background", "Platform Selection", "Panel/Ranking/No Ranking Data", "Panel/Ranking/Loading");

            LobbyPlatformSelection selection = window.gameObject.AddComponent<LobbyPlatformSelection>();
            selection.RegionSequence = kRegions;
            // Values only; how LobbyPlatformSelection uses them is set in that class.
            selection.Offset = new Vector2(1080.0f, 0.0f);
            selection.RegionChangeThreshold = 200.0f;
            selection.PlatformInfoPanelSpeed = 2000.0f;
            selection.PlatformInfoPanelAcc = 4000.0f;
            selection.PlatformInfoPanelStart = new Vector2(0.0f, -400.0f);

            // Added on the active root, so its Awake runs now, with Panel and Background already
            // hidden.
            LobbyPlatform panel = root.gameObject.AddComponent<LobbyPlatform>();
            panel.ShowAlphaSpeed = 6.0f;
            panel.HideAlphaSpeed = 6.0f;
            panel.StartScale = 0.8f;
            panel.ExpandScale = 1.05f;
            panel.ExpandSpeed = 3.0f;
            panel.ContractSpeed = 1.0f;
            panel.HideExpandScale = 1.1f;
            panel.HideExpandSpeed = 1.0f;

            Transform dialogue = Make(lobby, "Reward Dialogue");
            Make(dialogue, "Background:I", "Back Light", "Reward Touch Area", "Reward Dialogue:A", "Reward Dialogue/Icon/Icon:I",
                "Reward Dialogue/Name:T", "Reward Dialogue/Count:T", "Single Line Dialogue:A", "Single Line Dialogue/Description:T");
            // The dialogue's children are hidden, but the dialogue root stays active for
            // GUIRewardDialogue.
            Hide(dialogue, "Background", "Back Light", "Reward Touch Area", "Reward Dialogue", "Single Line Dialogue");
            dialogue.gameObject.AddComponent<GUIRewardDialogue>();
        }

        /// <summary>
        /// Finds or makes the object at each path under root (RectTransforms), with the component its ':' letter names.
        /// </summary>
        public static Transform Make(Transform root, params string[] specs)
        {
            // Each spec restarts from root, so specs are independent, and the returned node is the
            // end of the last spec; with no specs root itself is returned. For example, "Panel/My
            // Record/Viewer:T" finds Panel, creates My Record and Viewer if absent, and adds
            // TextMeshProUGUI to Viewer. Only the first letter after ':' is read, and a letter not
            // in kComponents throws KeyNotFoundException. The component is added on every call,
            // even when the node already existed.
            Transform t = root;
            foreach (string spec in specs)
            {
                string[] parts = spec.Split(':');
                t = root;
                foreach (string name in parts[0].Split('/'))
                {
                    Transform child = t.Find(name);
                    if (child == null)
                    {
                        child = new GameObject(name, typeof(RectTransform)).transform;
                        child.SetParent(t, false);
                    }
                    t = child;
                }
                if (parts.Length > 1)
                {
                    t.gameObject.AddComponent(kComponents[parts[1][0]]);
                }
            }
            return t;
        }

        /// <summary>
        /// Every path must exist under root, or Find returns null and the call throws.
        /// </summary>
        private static void Hide(Transform root, params string[] paths)
        {
            foreach (string path in paths)
            {
                root.Find(path).gameObject.SetActive(false);
            }
        }
    }
}
