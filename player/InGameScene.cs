/*
 * Builds the in-run UI in two steps. RegisterPrefabs makes inactive roots for the pooled entries
 * and particles, each named by its prefab id and registered through EngineLoop.RegisterAsset under
 * the path read from the pool data item "op_" + id. Build fills the existing /Canvas/InGame object
 * with the HUD panels, the result screen, the debug panel and the damage outlines, then adds the
 * marks on /Canvas 3D. Both go through Ui, which walks a slash path and finds or creates each
 * node. Calls sharing a prefix therefore build one tree, and components go on the last node of
 * each path.
 */
using System;
using GameDataEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The in-run screens the scene holds under /Canvas/InGame and /Canvas 3D, with the children they look up, and the
    /// pooled prefabs they take from ObjectPoolManager (no prefab files ship), handed to Resources under their
    /// GDEObjectPoolData prefab_path.
    /// </summary>
    public static class InGameScene
    {
        // Before ObjectPoolManager, which pre-loads some of them. Saved inactive: an instance wakes when the pool hands it out.
        public static void RegisterPrefabs()
        {
            // Each prefab's children are added after the root is switched off, so none of their
            // components wake at registration.
            GameObject donation = Prefab("Donation_Entry", typeof(InGameDonationEntry));
            Ui(donation, "Count/Count", typeof(TextMeshProUGUI));
            Ui(donation, "Icon/Icon", typeof(Image));

            GameObject feedback = Prefab("Action_Feedback_01", typeof(InGameFloatingActionFeedback));
            Ui(feedback, "Text", typeof(TextMeshProUGUI));
            // One background per name in Common.ActionCategory, so a new enum value adds a node
            // here and a group in Build's action progress.
            foreach (string category in Enum.GetNames(typeof(Common.ActionCategory)))
            {
                Ui(feedback, "Backgrounds/" + category);
            }

            // The Animator sits on the root, next to the particle component.
            GameObject progress = Prefab("Action_Progress_Particle_01", typeof(Animator), typeof(InGameActionProgressParticle));
            Ui(progress, "Icon", typeof(Image));
            for (int i = 1; i <= 4; ++i)
            {
                Ui(progress, "Face/" + i);
            }

            // Ui returns the child, so the root is not kept here; it stays reachable through its
            // registration.
            Ui(Prefab("Money_Particle_01", typeof(InGameMoneyParticle)), "Icon", typeof(Image));
            Ui(Prefab("Viewer_Particle_01", typeof(InGameViewerParticle)), "Icon", typeof(Image));
            Ui(Prefab("Navigation_Entry", typeof(InGameNavigationEntry)), "Indicator/Icon", typeof(Image));
            Ui(Prefab("Floating_Viewer_Increment_01", typeof(InGameFloatingViewerIncrement)), "Text", typeof(TextMeshProUGUI));
            Ui(Prefab("Floating_Skill_Increment_01", typeof(InGameFloatingSkillRegen)), "Text", typeof(TextMeshProUGUI));
            Ui(Prefab("Floating_Health_01", typeof(InGameFloatingHealth)), "Text", typeof(TextMeshProUGUI));

            GameObject hp_bar = Prefab("HP_Bar_01", typeof(FloatingHealthBar));
            Ui(hp_bar, "Border", typeof(Image));
            Ui(hp_bar, "Bar", typeof(Image));

            // No children here; the root gets a RectTransform only if its pool path starts with
            // "Prefabs/UI/".
            Prefab("LifeSteal_Particle_01", typeof(LifeStealParticle));
        }

        // /Canvas/InGame is saved inactive: UIManager.Start turns it on and off, which wakes the screens to register.
        public static void Build(GameObject ingame)
        {
            // Switched off before anything is added below, so every screen component added in
            // Build defers its Awake until InGame is turned on.
            ingame.SetActive(false);

            GameObject top_bar = Ui(ingame, "Top Bar");
            Ui(top_bar, "Left/Logo/Name", typeof(TextMeshProUGUI));
            Ui(top_bar, "Game Time", typeof(TextMeshProUGUI));
            // For Star and Like, the first call makes the node with its Animator, and the next two
            // find that node and add the Count and Icon children.
            foreach (string money in new[] { "Right/Star", "Right/Like" })
            {
                Ui(top_bar, money, typeof(Animator));
                Ui(top_bar, money + "/Count", typeof(TextMeshProUGUI));
                Ui(top_bar, money + "/Icon", typeof(Image));
            }
            foreach (string text in new[] { "Count", "Variation", "Increment" })
            {
                Ui(top_bar, "Left/Viewer Count/" + text, typeof(TextMeshProUGUI));
            }
            Ui(top_bar, "Left/Viewer Count/Icon", typeof(Image));
            // Ui finds the Viewer Count node made by the loop above and adds InGameViewerCount to
            // it, after its children exist.
            Ui(top_bar, "Left/Viewer Count", typeof(InGameViewerCount));
            top_bar.AddComponent<InGameTopBar>();

            // The action progress widget sits under Top Bar/Center, not under the top bar's root.
            GameObject progress = Ui(top_bar, "Center/Action Progress", typeof(InGameActionFeedback));
            foreach (string category in Enum.GetNames(typeof(Common.ActionCategory)))
            {
                // Fever starts hidden in each category.
                Ui(progress, category + "/Fever").SetActive(false);
                Ui(progress, category + "/Light Ring", typeof(Animator));
                Ui(progress, category + "/Progress", typeof(Image));
                Ui(progress, category + "/Count", typeof(TextMeshProUGUI));
                // Each category gets three Good markers, named "1" to "3".
                for (int i = 1; i <= 3; ++i)
                {
                    Ui(progress, category + "/Condition/Good/" + i);
                }
            }

            // The result screen: the run's viewers, broadcast time, mileage and the stars and likes it keeps.
            foreach (string text in new[] { "Viewer Count", "Game Time", "Mileage", "Star/Count", "Like/Count" })
            {
                // Result already exists, made by GameScene without a RectTransform. Ui finds it by
                // name and builds Panel and its texts beneath it.
                Ui(ingame, "Result/Panel/" + text, typeof(TextMeshProUGUI));
            }

            // The vehicle tuning panel for testers: friction sliders and what the wheels are doing.
            GameObject debug = Ui(ingame, "Debug Vehicle Panel");
            // The four sliders get a maximum of 10, and their minimum stays at the Slider default.
            foreach (string slider in new[] { "Normal/FFS", "Normal/SFS", "Drift/FFS", "Drift/SFS" })
            {
                Ui(debug, slider + "/Slider", typeof(Slider)).GetComponent<Slider>().maxValue = 10f;
                Ui(debug, slider + "/Value", typeof(TextMeshProUGUI));
            }
            foreach (string info in new[] { "Friction/Value", "Speed", "Steer", "Torque", "Brake L", "Brake R" })
            {
                Ui(debug, "Information/" + info, typeof(TextMeshProUGUI));
            }
            Ui(debug, "Information/Drift");
            DebugVehiclePanel debug_panel = debug.AddComponent<DebugVehiclePanel>();
            // Each slider is wired to its own handler through AddListener, at run time rather than
            // as a saved listener.
            debug.transform.Find("Normal/FFS/Slider").GetComponent<Slider>().onValueChanged.AddListener(debug_panel.OnChangedNormalFFS);
            debug.transform.Find("Normal/SFS/Slider").GetComponent<Slider>().onValueChanged.AddListener(debug_panel.OnChangedNormalSFS);
            debug.transform.Find("Drift/FFS/Slider").GetComponent<Slider>().onValueChanged.AddListener(debug_panel.OnChangedDriftFFS);
            debug.transform.Find("Drift/SFS/Slider").GetComponent<Slider>().onValueChanged.AddListener(debug_panel.OnChangedDriftSFS);

            GameObject crime = Ui(ingame, "Crime Meter");
            // For i = 1 the first call makes node "1" with a Highlight child, and the second finds
            // node "1" and adds its Image. The same happens for each of the six.
            for (int i = 1; i <= 6; ++i)
            {
                Ui(crime, i + "/Highlight");
                Ui(crime, i.ToString(), typeof(Image));
            }
            // StarIcons gets exactly two Sprite entries.
            crime.AddComponent<InGameCrimeMeter>().StarIcons = new[] { new Sprite(), new Sprite() };

            GameObject health = Ui(ingame, "Health Bar");
            Ui(health, "Decrement", typeof(Image));
            Ui(health, "Current", typeof(Image));
            Ui(health, "Text", typeof(TextMeshProUGUI));
            health.AddComponent<InGameHealthBar>();

            GameObject start_message = Ui(ingame, "Start Message");
            Ui(start_message, "Background", typeof(Image));
            Ui(start_message, "Countdown", typeof(TextMeshProUGUI));
            Ui(start_message, "Live");
            start_message.AddComponent<InGameStartMessage>();

            GameObject subtitle = Ui(ingame, "Subtitle");
            Ui(subtitle, "Title/Text", typeof(TextMeshProUGUI));
            Ui(subtitle, "Subtitle", typeof(TextMeshProUGUI));
            Ui(subtitle, "Donation");
            subtitle.AddComponent<InGameSubtitle>();

            GameObject skill = Ui(ingame, "Skill Button");
            Ui(skill, "Icon", typeof(Image));
            Ui(skill, "Count/Timer", typeof(Image));
            Ui(skill, "Count/Count", typeof(TextMeshProUGUI));
            skill.AddComponent<InGameSkillButton>();

            GameObject mission = Ui(ingame, "Daily Mission");
            foreach (string panel in new[] { "Notification", "Normal" })
            {
                Ui(mission, panel + "/Icon", typeof(Image));
                Ui(mission, panel + "/Gauge", typeof(Image));
                Ui(mission, panel + "/Title", typeof(TextMeshProUGUI));
            }
            Ui(mission, "Notification/Checkbox/Check");
            Ui(mission, "Notification/Complete Cover", typeof(Animator));
            // Finds the Normal panel made in the loop above and adds its CanvasGroup.
            Ui(mission, "Normal", typeof(CanvasGroup));
            Ui(mission, "Normal/Icon/Check");
            Ui(mission, "Normal/Count", typeof(TextMeshProUGUI));
            mission.AddComponent<InGameDailyMission>();

            GameObject chat = Ui(ingame, "Floating Chat");
            Ui(chat, "Panel/Thumbnail/Face", typeof(Image));
            Ui(chat, "Panel/Thumbnail/Backgrounds/Police");
            Ui(chat, "Panel/Thumbnail/Backgrounds/Star");
            foreach (string line in new[] { "Current", "Prev" })
            {
                Ui(chat, "Panel/Chat/" + line + "/Normal", typeof(TextMeshProUGUI));
                Ui(chat, "Panel/Chat/" + line + "/Star/Count", typeof(TextMeshProUGUI));
                for (int i = 1; i <= 3; ++i)
                {
                    Ui(chat, "Panel/Chat/" + line + "/Star/Backgrounds/" + i, typeof(Image));
                }
            }
            chat.AddComponent<InGameFloatingChat>();

            Ui(ingame, "Navigation", typeof(InGameNavigation));

            // The low and high damage outlines start hidden.
            Ui(ingame, "Outlines/Low Damaged Outline", typeof(Image)).SetActive(false);
            Ui(ingame, "Outlines/High Damaged Outline", typeof(Image)).SetActive(false);
            GameObject danger = Ui(ingame, "Outlines/Danger Outline", typeof(Image));
            danger.SetActive(false);
            // Set to loop from white to clear over 0.5 s and back over 0.5 s, one second per
            // cycle, on the danger outline's own Image.
            ImageColorChanger changer = danger.AddComponent<ImageColorChanger>();
            changer.SourceImage = danger.GetComponent<Image>();
            changer.Loop = true;
            changer.FromColor = Color.white;
            changer.ToColor = Color.clear;
            changer.ForwardDuration = 0.5f;
            changer.ReverseDuration = 0.5f;

            // Marks that follow the player's vehicle on the 3D canvas.
            GameObject canvas_3d = GameObject.Find("/Canvas 3D");
            // GameObject.Find only finds active objects and returns null on a miss, in which case
            // Ui throws. Canvas 3D is made active by GameScene before this runs.
            Ui(canvas_3d, "Reversing", typeof(Image), typeof(GUIBlinkEffect), typeof(FloatingObjectFollower))
                .GetComponent<FloatingObjectFollower>().FollowPlayer = true;
            GameObject invincible = Ui(canvas_3d, "Invincible Mark", typeof(FloatingObjectFollower));
            invincible.GetComponent<FloatingObjectFollower>().FollowPlayer = true;
            Ui(invincible, "Gauge/Current", typeof(Image));
            invincible.AddComponent<InGameInvincibleMark>();
            // The Counter path is made first, so the next call finds Arrest Indicator and adds
            // GUIArrestIndicator after its children exist.
            Ui(canvas_3d, "Arrest Indicator/Indicator/Counter", typeof(TextMeshProUGUI));
            Ui(canvas_3d, "Arrest Indicator", typeof(GUIArrestIndicator));
        }

        /// <summary>
        /// The root is switched off before any component is added, so their Awake runs only when a
        /// pooled instance is activated. The prefix test is ordinal; for example, a path beginning
        /// "Prefabs/UI/" gets a RectTransform, and any other path keeps a plain Transform.
        /// </summary>
        private static GameObject Prefab(string prefab_id, params Type[] components)
        {
            string path = new GDEObjectPoolData("op_" + prefab_id).prefab_path;
            GameObject root = new GameObject(prefab_id);
            root.SetActive(false);
            if (path.StartsWith("Prefabs/UI/", StringComparison.Ordinal))
            {
                root.AddComponent<RectTransform>();
            }
            foreach (Type type in components)
            {
                root.AddComponent(type);
            }
            EngineLoop.RegisterAsset(path, root);
            return root;
        }

        /// <summary>
        /// Walks the path one name at a time; for example, "Right/Star/Count" under Top Bar finds
        /// Right and Star and creates Count. The components are added on every call, even when the
        /// node already existed.
        /// </summary>
        private static GameObject Ui(GameObject parent, string path, params Type[] components)
        {
            Transform node = parent.transform;
            foreach (string name in path.Split('/'))
            {
                Transform child = node.Find(name);
                if (child == null)
                {
                    child = new GameObject(name, typeof(RectTransform)).transform;
                    child.SetParent(node, false);
                }
                node = child;
            }
            foreach (Type type in components)
            {
                node.gameObject.AddComponent(type);
            }
            return node.gameObject;
        }
    }
}
