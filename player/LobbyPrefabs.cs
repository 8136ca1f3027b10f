/*
 * For each ObjectPool data item, builds a prefab shaped by its prefab_path or prefab_id and
 * registers it under that prefab_path. Build tests in a fixed order: the vehicle model path, the
 * studio equipment path, five id prefixes, then two exact ids. The first match wins, and an
 * unmatched item yields null and is skipped. The helpers build roots through WorldPrefabs.Root,
 * LobbyPlatformScene.Make specs and a Mesh child. Unlike InGameScene's prefabs, these are switched
 * on after they are registered.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The pooled prefabs the lobby and the base camp take, laid out as their components look them up (no prefab files
    /// ship), handed to Resources under each ObjectPool item's prefab_path. Registered before ObjectPoolManager preloads.
    /// </summary>
    public static class LobbyPrefabs
    {
        public static void RegisterAll()
        {
            List<string> keys;
            // Fills keys with every data key of the ObjectPool schema.
            GDEDataManager.GetAllDataKeysBySchema("ObjectPool", out keys);
            foreach (string key in keys)
            {
                GDEObjectPoolData data = new GDEObjectPoolData(key);
                // Null fields become empty strings, so the prefix tests don't throw; an empty id
                // and path match no branch and return null.
                GameObject prefab = Build(data.prefab_id ?? "", data.prefab_path ?? "");
                if (prefab != null)
                {
                    // Registers under the stored prefab_path, and only for items that produced a
                    // prefab.
                    EngineLoop.RegisterAsset(data.prefab_path, prefab);
                    prefab.SetActive(true);
                }
            }
        }

        private static GameObject Build(string id, string path)
        {
            if (path.StartsWith("Prefabs/Vehicles/Model_"))
            {
                // The skill show's effects (LobbyModel turns them on and off) stand under Effects, before the model looks.
                GameObject model = WorldPrefabs.Root(id);
                // Builds Effects/Skill with a ParticleSystem child before Model adds the Mesh and
                // LobbyModel.
                GameObject skill = Child(Child(model, "Effects"), "Skill");
                Child(skill, "Particles").AddComponent<ParticleSystem>();
                skill.AddComponent<LobbyModelEffect>();
                // Its animator: it appears, idles, and shows its skill; leaving the skill state ends the show.
                Model(model, typeof(LobbyModel), typeof(Animator));
                // Finds the Mesh child that Model just created with its Animator.
                Animator animator = model.transform.Find("Mesh").GetComponent<Animator>();
                animator.AddState("Appear", new AnimationClip("Appear", 0.5f), null, "Idle");
                animator.AddState("Idle", null);
                animator.AddState("Show Skill", new AnimationClip("Show Skill", 2.0f), "Show Skill", "Idle",
                    ScriptableObject.CreateInstance<VehicleModelBehaviour>());
                return model;
            }
            if (path.StartsWith("Prefabs/Studio Equipments/"))
            {
                return Model(id, typeof(StudioEquipment), typeof(Animator));
            }
            // Path tests come before id tests, so an item whose path matches an earlier branch
            // never reaches these.
            if (id.StartsWith("Gacha_Box_"))
            {
                return Model(id, typeof(GachaBox), typeof(Animator));
            }
            if (id.StartsWith("Delivery_Money_"))
            {
                return Model(id, typeof(DeliveryRewardMoney));
            }
            if (id.StartsWith("Brand_Booth_"))
            {
                // The rental shop's booth carries its turning sign over the rented car.
                GameObject booth = WorldPrefabs.Root(id);
                // Only this exact booth id gets the Sign, placed 3 units above the booth's origin.
                if (id == "Brand_Booth_Rental_Shop")
                {
                    GameObject sign = Child(booth, "Sign");
                    sign.transform.localPosition = new Vector3(0.0f, 3.0f, 0.0f);
                    sign.AddComponent<BCRentalCarSign>();
                }
                // Every booth, with or without a sign, gets ObjectPoolEntry.
                booth.AddComponent<ObjectPoolEntry>();
                return booth;
            }
            if (id.StartsWith("SEQ_"))
            {
                GameObject entry = Entry(id, typeof(Button), "Icon:I", "Rarity:I", "New", "Locked", "Equipped");
                // Equipped starts hidden on every SEQ entry.
                entry.transform.Find("Equipped").gameObject.SetActive(false);
                return entry;
            }
            if (id.StartsWith("Region_"))
            {
                return Region(id);
            }
            // Two entries matched by exact id, after every prefix test.
            switch (id)
            {
                case "Vehicle_Selection_Entry":
                    return Entry(id, typeof(VehicleSelectionEntry), "Selected", "Owned Back", "Rental Back", "Lock", "Rental Key",
                        "New Icon", "Icon:I", "Rarity Badge:I");
                case "Shop_Selection_Entry":
                    return Entry(id, typeof(ShopSelectionEntry), "Icon:I", "No Ads", "Bonus/Count:T", "Title/Star Banner",
                        "Title/Like Banner", "Title/Name:T", "Price/Count:T");
            }
            return null;
        }

        // A region of the platform selection window: its unlock progress and the buildings of its platforms.
        private static GameObject Region(string id)
        {
            // Uses the Region item whose prefab_id equals this prefab's id; List.Find returns the
            // first such key.
            List<string> keys;
            GDEDataManager.GetAllDataKeysBySchema("Region", out keys);
            GDERegionData data = new GDERegionData(keys.Find(k => new GDERegionData(k).prefab_id == id));

            GameObject region = Entry(id, typeof(PlatformRegion), "Progress Panel/Activation Button:B");
            for (int i = 1; i <= 3; i++)
            {
                LobbyPlatformScene.Make(region.transform, "Progress Panel/Progress " + i + "/Gauge", "Progress Panel/Progress " + i + "/Count:T");
            }
            // Up to five platforms; null or empty slots are skipped. For example, a region with
            // three filled ids gets three Building nodes.
            foreach (string platform in new[] { data.platform_id_1, data.platform_id_2, data.platform_id_3, data.platform_id_4, data.platform_id_5 })
            {
                if (string.IsNullOrEmpty(platform))
                {
                    continue;
                }
                Transform building = LobbyPlatformScene.Make(region.transform, "Buildings/" + platform);
                LobbyPlatformScene.Make(building, "Selection", "Outline", "Active Sign", "Lock", "Sign", "Progress/Gauge/Current",
                    "Progress/Gauge/Count:T");
                ((RectTransform)building.Find("Progress/Gauge/Current")).sizeDelta = new Vector2(100.0f, 10.0f);
                // Six progress markers, "1" to "6", each with an On child.
                for (int i = 1; i <= 6; i++)
                {
                    LobbyPlatformScene.Make(building, "Progress/" + i + "/On");
                }
                // DataKey is set right after AddComponent, on a node that already holds all its
                // children.
                building.gameObject.AddComponent<PlatformBuilding>().DataKey = platform;
            }
            return region;
        }

        // A UI entry: a RectTransform root with its component and the children made by LobbyPlatformScene.Make's specs.
        private static GameObject Entry(string id, Type component, params string[] children)
        {
            // The root gets its RectTransform before Make adds children, and the entry component
            // is added last, once every child exists.
            GameObject root = WorldPrefabs.Root(id);
            root.AddComponent<RectTransform>();
            LobbyPlatformScene.Make(root.transform, children);
            root.AddComponent(component);
            return root;
        }

        // A base camp model: the root with its component and the Mesh it looks up.
        private static GameObject Model(string id, Type component, params Type[] mesh)
        {
            return Model(WorldPrefabs.Root(id), component, mesh);
        }

        /// <summary>
        /// Adds a Mesh child carrying the given components, for example an Animator, then the model
        /// component on the root.
        /// </summary>
        private static GameObject Model(GameObject root, Type component, params Type[] mesh)
        {
            Child(root, "Mesh", mesh);
            root.AddComponent(component);
            return root;
        }

        /// <summary>
        /// Same helper as GameScene's: the object is made with its components, then parented with
        /// its local transform kept.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
