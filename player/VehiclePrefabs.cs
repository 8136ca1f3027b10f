using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The vehicles' prefabs, made by the project's own editor tool VehicleCreator from each vehicle's mesh and data
    /// (no prefab files ship), then finished as the prefab holds them: the body's collider, the anti-roll bars and
    /// the vehicle's own weapon. Handed to Resources under the path GameManager.LoadVehicle loads.
    /// </summary>
    public static class VehiclePrefabs
    {
        // Each vehicle's skill, the basic weapon the game data names after it (vehicles without one fire nothing).
        private static readonly Dictionary<string, string> _weapons = new Dictionary<string, string>
        {
            { "vhc_SmallDevil_01", "bw_SmallDevil_Backward" },
            { "vhc_Bumblebee_01", "bw_BumbleBee_Drift" },
            { "vhc_Ace_01", "bw_Ace_01" },
            { "vhc_Forward_01", "bw_Forward_Missile" },
            { "vhc_LuxuryLimo_01", "bw_LuxuryLimo_01" },
            { "vhc_JumpRacer_01", "bw_JumpRacer_01" },
            { "vhc_Turtle_01", "bw_Turtle_Shield" },
            { "vhc_TruckTibbers_01", "bw_Truck_Tibbers" },
            { "vhc_Limousine_01", "bw_Limousine_01" },
            { "vhc_Retro_Tank_01", "bw_Retro_Tank_Front_01" },
            { "vhc_Retro_Tank_MK2", "bw_Retro_Tank_MK2" },
            { "vhc_Galagia_01", "bw_Galagia_Front" },
            { "vhc_Twings_01", "bw_Twings_Wall" },
            { "vhc_FartKart_01", "bw_FartKart_ExhaustPipe" },
            { "vhc_TruckChicken_01", "bw_Truck_Chicken" },
            { "vhc_Hamburger_01", "bw_Hamburger_01" },
            { "vhc_CoffeDonut_01", "bw_CoffeeDonut_Missile" },
            { "vhc_Trash_01", "bw_Trash_01" },
            { "vhc_Ambulance_01", "bw_Ambulance_01" },
            { "vhc_RockStar_01", "bw_RockStar_01" },
            { "vhc_UFO_01", "bw_UFO_Boost" },
            { "vhc_UFO_Protos_01", "bw_UFO_Boost_02" },
            { "vhc_Tracer_01", "bw_Tracer_01" },
            { "vhc_Shuriken_01", "bw_Shuriken_01" },
            { "vhc_DesertVan_01", "bw_DesertVan_Missile" },
            { "vhc_Coconut_01", "bw_Coconut_01" },
            { "vhc_Safari_01", "bw_Safari_Cage" },
            { "vhc_SpaceRunner_01", "bw_SpaceRunner_Shield" },
            { "vhc_TrooperS_01", "bw_TrooperS_Missile" },
            { "vhc_VaderV8_01", "bw_VaderV8" },
            { "vhc_8Bit_01", "bw_8Bit_Wall" },
            { "vhc_16Bit_01", "bw_16Bit_Turret" },
            { "vhc_TariPack_01", "bw_TariPack_Shield" },
        };

        // The wheels of a vehicle's mesh, where its art places them.
        private static readonly Dictionary<string, Vector3> _wheels = new Dictionary<string, Vector3>
        {
            { "WheelFL", new Vector3(-0.8f, 0.5f, 1.3f) },
            { "WheelFR", new Vector3(0.8f, 0.5f, 1.3f) },
            { "WheelRL", new Vector3(-0.8f, 0.5f, -1.3f) },
            { "WheelRR", new Vector3(0.8f, 0.5f, -1.3f) },
        };

        public static void RegisterAll()
        {
            List<string> keys;
            GDEDataManager.GetAllDataKeysBySchema("Vehicle", out keys);
            foreach (string key in keys)
            {
                GDEVehicleData data = new GDEVehicleData(key);
                if (!string.IsNullOrEmpty(data.model_id))
                {
                    EngineLoop.Edit(() => Register(data));
                }
            }
        }

        private static void Register(GDEVehicleData data)
        {
            // The vehicle's mesh (its art is not written): the body and the four wheels.
            GameObject creator_object = new GameObject("Vehicle Creator");
            GameObject mesh = WorldPrefabs.Child(creator_object, data.model_id);
            WorldPrefabs.Child(mesh, "Body", typeof(MeshRenderer));
            foreach (KeyValuePair<string, Vector3> wheel in _wheels)
            {
                WorldPrefabs.Child(mesh, wheel.Key).transform.localPosition = wheel.Value;
            }

            VehicleCreator creator = creator_object.AddComponent<VehicleCreator>();
            creator.Name = data.prefab_id;
            creator.Type = VehicleCreator.VehicleType.Player;
            creator.Mesh = mesh;
            creator.DataKey = data.Key;
            creator.Data = data;
            creator.CreateVehicle();
            Object.Destroy(creator_object);

            GameObject root = GameObject.Find("/" + data.prefab_id);
            root.SetActive(false);
            EngineLoop.RegisterAsset("Prefabs/Vehicles/" + data.prefab_id + "/" + data.prefab_id, root);

            // Finished by hand in the prefab: the body's collider above the wheels' ground, the near-miss zone around it (a
            // trigger that meets only other vehicles, PlayerVehicleController's near misses), the weapon's muzzle, an
            // anti-roll bar on each axle.
            Transform colliders = root.transform.Find("Colliders");
            WorldPrefabs.CarBody(colliders.Find("Body").gameObject.AddComponent<BoxCollider>());
            GameObject near_miss = WorldPrefabs.Child(colliders.gameObject, "Near Miss", typeof(BoxCollider));
            WorldPrefabs.MeetOnly(near_miss, "Near Miss", "Vehicle");
            near_miss.GetComponent<BoxCollider>().isTrigger = true;
            near_miss.GetComponent<BoxCollider>().size = new Vector3(5f, 1f, 5f);
            root.transform.Find("Weapon").localPosition = new Vector3(0f, 1f, 2f);
            foreach (string axle in new[] { "F", "R" })
            {
                AntiRollBar bar = root.AddComponent<AntiRollBar>();
                bar.Left = colliders.Find("Wheel" + axle + "L").GetComponent<WheelCollider>();
                bar.Right = colliders.Find("Wheel" + axle + "R").GetComponent<WheelCollider>();
            }

            string weapon;
            _weapons.TryGetValue(data.Key, out weapon);
            root.GetComponent<PlayerVehicleWeapon>().DataKey = weapon;
            root.SetActive(true);
        }
    }
}
