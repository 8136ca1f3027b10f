using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The vehicles' prefabs, laid out as VehicleCreator lays them out (no prefab files ship), handed to Resources
    /// under the path GameManager.LoadVehicle loads.
    /// </summary>
    public static class VehiclePrefabs
    {
        public static void RegisterAll()
        {
            List<string> keys;
            GDEDataManager.GetAllDataKeysBySchema("Vehicle", out keys);
            foreach (string key in keys)
            {
                GDEVehicleData data = new GDEVehicleData(key);
                if (!string.IsNullOrEmpty(data.model_id))
                {
                    Register(data, null);
                }
            }
        }

        public static GameObject Register(GDEVehicleData data, string weapon_key)
        {
            GameObject root = new GameObject(data.prefab_id);
            root.SetActive(false);
            root.tag = "Player";
            root.layer = LayerMask.NameToLayer("Player");
            root.AddComponent<Rigidbody>();
            root.AddComponent<EventController>();
            root.AddComponent<PlayerVehicleController>().DataKey = data.Key;
            root.AddComponent<PlayerVehicleWeapon>().DataKey = weapon_key;

            WorldPrefabs.Child(root, "Mesh/Body").AddComponent<MeshRenderer>();
            foreach (string wheel in new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" })
            {
                WorldPrefabs.Child(root, "Mesh/" + wheel);
                WorldPrefabs.Child(root, "Colliders/" + wheel).AddComponent<WheelCollider>();
            }
            GameObject body = WorldPrefabs.Child(root, "Colliders/Body");
            body.tag = "Player";
            body.layer = LayerMask.NameToLayer("Player");
            body.AddComponent<BoxCollider>();
            WorldPrefabs.Child(root, "Weapon").transform.localPosition = new Vector3(0f, 1f, 2f);
            WorldPrefabs.Child(root, "CoM");
            WorldPrefabs.Child(root, "Effects/Damage Smoke");
            WorldPrefabs.Child(root, "Effects/Destroy Smoke");
            WorldPrefabs.Child(root, "Effects/Destroy Explosion");

            EngineLoop.RegisterAsset("Prefabs/Vehicles/" + data.prefab_id + "/" + data.prefab_id, root);
            root.SetActive(true);
            return root;
        }
    }
}
