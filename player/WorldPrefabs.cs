using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using GameDataEditor;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The world's pooled prefabs (sectors and their groups, tiles, city objects and traps, citizens, police, map items,
    /// floors, effects, projectiles), laid out as their components look them up (no prefab files ship), handed to
    /// Resources under each ObjectPool item's prefab_path; the citizens' car under the path VehicleDeployController loads;
    /// and the ground of the start tile (0,0), which the scene holds and WorldManager never assembles.
    /// Registered before ObjectPoolManager preloads; saved inactive: an instance wakes when the pool hands it out.
    /// </summary>
    public static class WorldPrefabs
    {
        public static void RegisterAll()
        {
            Dictionary<string, GDEHostileCitizenData> police = new Dictionary<string, GDEHostileCitizenData>();
            List<string> keys;
            GDEDataManager.GetAllDataKeysBySchema("HostileCitizen", out keys);
            foreach (string key in keys)
            {
                GDEHostileCitizenData data = new GDEHostileCitizenData(key);
                if (!string.IsNullOrEmpty(data.prefab_id))
                {
                    police[data.prefab_id] = data;
                }
            }

            GDEDataManager.GetAllDataKeysBySchema("ObjectPool", out keys);
            foreach (string key in keys)
            {
                GDEObjectPoolData data = new GDEObjectPoolData(key);
                string path = data.prefab_path ?? "";
                string folder = path.Substring(0, Math.Max(0, path.LastIndexOf('/')));
                GameObject prefab = null;
                switch (folder)
                {
                    case "Prefabs/World": prefab = World(data.prefab_id); break;
                    case "Prefabs/Tiles": prefab = Ground(Root(data.prefab_id, typeof(ObjectPoolEntry))); break;
                    case "Prefabs/City Objects": prefab = CityObject(data.prefab_id); break;
                    case "Prefabs/Citizens": prefab = Citizen(data.prefab_id); break;
                    case "Prefabs/Police": prefab = Police(data.prefab_id, police[data.prefab_id]); break;
                    case "Prefabs/Items": prefab = Item(data.prefab_id); break;
                    case "Prefabs/Floors": prefab = Floor(data.prefab_id); break;
                    case "Prefabs/Effects": prefab = Effect(data.prefab_id); break;
                    case "Prefabs/Projectiles": prefab = Projectile(data.prefab_id); break;
                }
                if (prefab != null)
                {
                    EngineLoop.RegisterAsset(path, prefab);
                }
            }

            // Not pooled: VehicleDeployController instantiates it, so it is saved active.
            GameObject car = Car(Root("Citizen_Car_01", typeof(EventController), typeof(ObjectPoolEntry)), typeof(CitizenVehicleController), "vhc_Citizen_01");
            car.GetComponent<CitizenVehicleController>().Movable = true;
            EngineLoop.RegisterAsset("Prefabs/Vehicles/Citizen_Car_01", car);
            car.SetActive(true);

            Ground(new GameObject("Start Tile"));
        }

        private static GameObject World(string id)
        {
            switch (id)
            {
                case "World_Sector":
                    GameObject sector = Root(id, typeof(WorldSector));
                    foreach (string path in new[] { "Citizens", "Items", "Props/Fence", "Props/Misc", "Trees", "Vehicles" })
                    {
                        Child(sector, path);
                    }
                    Child(sector, "Buildings", typeof(DeployController));
                    Child(sector, "Props/Traps", typeof(DeployController));
                    Child(sector, "Floors", typeof(Rigidbody)).GetComponent<Rigidbody>().isKinematic = true;
                    return sector;
                case "Citizen_Group":
                    return Root(id, typeof(CitizenGroupController));
                case "Environment_Group":
                    return Root(id, typeof(EnvironmentsController));
                case "Fence_Group":
                    GameObject fence = Root(id);
                    foreach (string direction in new[] { "East", "West", "South", "North" })
                    {
                        Child(fence, direction);
                    }
                    fence.AddComponent<FenceGroupController>();
                    return fence;
                case "Item_Spawn_Spot":
                    return Root(id, typeof(ItemSpawnSpotController));
                case "Vehicle_Spawn_Spot":
                    return Root(id, typeof(VehicleDeployController));
            }
            return null;
        }

        // A tile's floor: its top just under the ground line, within reach of the wheels (they cast down from their centre).
        private static GameObject Ground(GameObject tile)
        {
            tile.layer = LayerMask.NameToLayer("Floor");
            BoxCollider floor = tile.AddComponent<BoxCollider>();
            floor.size = new Vector3(Common.Globals.TileWidth, 1f, Common.Globals.TileHeight);
            floor.center = new Vector3(0f, -0.6f, 0f);
            return tile;
        }

        // Buildings block; props, trees, fences and traps are city objects; traps act on what drives into them.
        private static GameObject CityObject(string id)
        {
            GameObject obj = Root(id);
            bool building = id.Contains("House");
            obj.layer = LayerMask.NameToLayer(building ? "Block" : "City Object");
            BoxCollider body = obj.AddComponent<BoxCollider>();
            body.size = building ? new Vector3(10f, 8f, 10f) : new Vector3(2f, 2f, 2f);
            body.center = new Vector3(0f, body.size.y * 0.5f, 0f);

            switch (id)
            {
                case "CT_Mine_01": return Trap<TrapExplosiveController>(obj, "trap_Mine_01");
                case "CT_SpiderMine_01": return Trap<TrapExplosiveController>(obj, "trap_Spider_Mine_01");
                case "CT_GasPipe_01": return Trap<TrapExplosiveController>(obj, "trap_GasPipe_01");
                case "CT_GasCanister_01": return Trap<TrapExplosiveController>(obj, "trap_GasCanister_01");
                case "CT_Grinder_03":
                    Child(obj, "Left Edge").transform.localPosition = new Vector3(-5f, 0f, 0f);
                    Child(obj, "Right Edge").transform.localPosition = new Vector3(5f, 0f, 0f);
                    Child(obj, "Grinder");
                    return Trap<TrapGrinderController>(obj, "trap_Grinder_03");
                case "CT_Rising_Bollard_01":
                    Child(obj, "Mesh/Body", typeof(Animator));
                    foreach (string part in new[] { "Mesh/Body/Aspalt_TrapBar", "Mesh/Signal/Green", "Mesh/Signal/Yellow", "Mesh/Signal/Red" })
                    {
                        Child(obj, part);
                    }
                    return Trap<TrapRisingBollard>(obj, "trap_RisingBollard_01");
                case "D_Ring_Sun_01": return Ring(obj, "trap_Desert_RingSun_01", "Sun");
                case "Junkyard_Ring_Tire_01": return Ring(obj, "trap_Junkyard_RingTire_01", "Tire");
                case "Junkyard_Grinder_01":
                    foreach (string area in new[] { "Colliders/Active Area", "Colliders/Point 1", "Colliders/Point 2" })
                    {
                        Child(obj, area, typeof(CollisionEventDispatcher));
                    }
                    Child(obj, "Mesh/Grinders/1/Grinder");
                    Child(obj, "Mesh/Grinders/1", typeof(JYGrinderChildController), typeof(CollisionEventDispatcher));
                    return Trap<JYGrinderController>(obj, "trap_Junkyard_Grinder_01");
                case "Junkyard_MagneticCrane_01":
                    Child(obj, "Mesh/Rope", typeof(Rigidbody));
                    obj.AddComponent<EventController>();
                    obj.AddComponent<JYMagneticCraneController>();
                    return obj;
            }
            obj.AddComponent<ObjectPoolEntry>();
            return obj;
        }

        private static GameObject Trap<T>(GameObject obj, string data_key) where T : TrapController
        {
            obj.GetComponent<BoxCollider>().isTrigger = typeof(T) == typeof(TrapExplosiveController) || typeof(T) == typeof(TrapGrinderController);
            obj.AddComponent<EventController>();
            obj.AddComponent<T>().DataKey = data_key;
            return obj;
        }

        private static GameObject Ring(GameObject obj, string data_key, string ring_name)
        {
            for (int i = 0; i < 2; ++i)
            {
                Child(obj, "Zone " + i, typeof(TrapRingChildController)).GetComponent<TrapRingChildController>().Index = i;
            }
            Child(obj, "Effects/Normal");
            Child(obj, "Effects/Success");
            Trap<TrapRingController>(obj, data_key).GetComponent<TrapRingController>().RingName = ring_name;
            return obj;
        }

        // A peaceful citizen: the vehicle knocks down what its body's trigger touches; gunmen shoot from their fire hole.
        private static GameObject Citizen(string id)
        {
            GameObject citizen = Root(id, typeof(Rigidbody), typeof(CapsuleCollider), typeof(PeacefulCitizen));
            citizen.tag = "Citizen";
            citizen.GetComponent<CapsuleCollider>().isTrigger = true;
            if (id.StartsWith("PC_Gunman", StringComparison.Ordinal) || id == "PC_Wizard_01")
            {
                Child(citizen, "Mesh", typeof(Animator));
                Child(citizen, "FireHole").transform.localPosition = new Vector3(0f, 1.5f, 0.5f);
                citizen.AddComponent<PCGunManController>().DataKey = "custom_" + id;
            }
            return citizen;
        }

        // A hostile citizen by its data's type: 1 a police car, 2 an attack tower, 3 and 4 aircraft following the player.
        private static GameObject Police(string id, GDEHostileCitizenData data)
        {
            GameObject hc = Root(id, typeof(HostileCitizen));
            if (data.type == 1)
            {
                hc.AddComponent<BehaviorTree>();
                hc.AddComponent<Seeker>();
                Car(hc, typeof(PatrolCarController), "vhc_" + data.Key.Substring("hsl_".Length));
                hc.GetComponent<PatrolCarController>().Sensor = new SensorInfo();
                Child(hc, "Effects/Siren");
                if (id == "Police_Debuff_01")
                {
                    GameObject damage_point = Child(hc, "Crane/Damage Point", typeof(BoxCollider));
                    damage_point.GetComponent<BoxCollider>().isTrigger = true;
                    damage_point.SetActive(false);
                    GameObject crane = Child(hc, "Crane");
                    crane.AddComponent<Rigidbody>().isKinematic = true;
                    crane.AddComponent<HCCraneAttack>().RateOfFire = 3f;
                }
                BehaviorTree tree = hc.GetComponent<BehaviorTree>();
                tree.AddTask(new SeekPlayer());
                tree.AddTask(new CanAttack());
                tree.AddTask(new HCActionAttack());
                return hc;
            }

            hc.layer = LayerMask.NameToLayer("Vehicle");
            hc.AddComponent<Rigidbody>().isKinematic = true;
            hc.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
            if (data.type == 2)
            {
                if (id == "Police_Attack_Tower_02")
                {
                    Child(hc, "Fire Hole").transform.localPosition = new Vector3(0f, 2f, 0f);
                    HCMissileController missile = hc.AddComponent<HCMissileController>();
                    missile.MissilesPerShot = 1;
                    missile.RateOfFire = 0.5f;
                    missile.CooldownTime = 5f;
                    missile.MinAttackRange = 10f;
                    missile.MaxAttackRange = 60f;
                }
                else
                {
                    Child(hc, "Weapon").transform.localPosition = new Vector3(0f, 2f, 0f);
                    hc.AddComponent<HCGrenadeLauncher>().DataKey = "bw_HC_Grenade_Launcher";
                }
                return hc;
            }

            HelicopterController flight = hc.AddComponent<HelicopterController>();
            flight.NormalSpeed = 25f;
            flight.SeparationSpeed = 10f;
            flight.NearDistanceSpeed = 5f;
            flight.NearDistanceThreshold = 5f;
            flight.AngularSpeed = 90f;
            flight.RotateLimitPitch = 20f;
            flight.VelocityDampingSpeed = 5f;
            flight.ActivationTime = 60f;
            flight.Sensor = new SensorInfo();
            if (id == "Police_Helicopter_02")
            {
                Child(hc, "Mesh/Helicopter/Gun/Fire Hole");
                Child(hc, "Effects/Aim");
                HCSniperController aim = hc.AddComponent<HCSniperController>();
                aim.RotateLimitPitch = 60f;
                aim.RotateLimitYaw = 60f;
                aim.ShootTime = 1f;
                aim.CoolDownTime = 0.5f;
                aim.AngularSpeed = 720f;
            }
            return hc;
        }

        // A map item: its trigger is picked up by what drives into it; its name tells the money it counts as.
        private static GameObject Item(string id)
        {
            Type controller = id == "FloatingItem_Explosion_01" ? typeof(FloatingItemExplosion) : typeof(FloatingItemController);
            GameObject item = Root(id, typeof(SphereCollider), controller);
            item.GetComponent<SphereCollider>().isTrigger = true;
            // The project's layer matrix: map items meet only the player's vehicle.
            item.layer = LayerMask.NameToLayer("Item");
            for (int layer = 0; layer < 32; layer++)
            {
                Physics.IgnoreLayerCollision(item.layer, layer, layer != LayerMask.NameToLayer("Player"));
            }
            Common.ItemType type;
            Enum.TryParse(id.Split('_')[1], out type);
            item.GetComponent<FloatingItemController>().ItemType = type;
            return item;
        }

        // The patches the grenade launcher's shells leave on the ground: sticky ones slow, slippery ones lose grip.
        private static GameObject Floor(string id)
        {
            if (id.StartsWith("Floor_Trash", StringComparison.Ordinal))
            {
                // Nothing lays these.
                return null;
            }
            GameObject floor = Root(id, typeof(Rigidbody), typeof(BoxCollider), typeof(FloorEnvironments));
            floor.layer = LayerMask.NameToLayer("Floor");
            floor.GetComponent<Rigidbody>().isKinematic = true;
            BoxCollider area = floor.GetComponent<BoxCollider>();
            area.isTrigger = true;
            area.size = new Vector3(6f, 0.2f, 6f);
            area.center = new Vector3(0f, -0.1f, 0f);
            FloorEnvironments environment = floor.GetComponent<FloorEnvironments>();
            environment.TargetType = Common.ETargetType.Player;
            environment.LifeSpan = 8f;
            environment.Modifier.DisappearType = Common.VehicleModInfo.EDisappearType.Manual;
            if (id.EndsWith("Sticky", StringComparison.Ordinal))
            {
                environment.Modifier.SpeedType = Common.VehicleModInfo.ModificationType.Ratio;
                environment.Modifier.SpeedValue = 0.5f;
            }
            else
            {
                environment.Modifier.SFSValue = -0.8f;
            }
            return floor;
        }

        private static GameObject Effect(string id)
        {
            switch (id)
            {
                case "LifeSteal_Particle_01":
                    return null;
                case "Sniper_Red_Dot_01":
                    GameObject red_dot = Root(id, typeof(RectTransform));
                    Child(red_dot, "Red Dot", typeof(RectTransform), typeof(Image));
                    Child(red_dot, "Border", typeof(RectTransform), typeof(Image));
                    red_dot.AddComponent<SniperRedDotController>();
                    return red_dot;
                case "Damage_Text_01":
                    GameObject text = Root(id);
                    Child(text, "Text", typeof(TextMeshPro));
                    text.AddComponent<DamageText>();
                    return text;
            }
            // The stand-in's particle systems play until stopped: an effect without them goes back to the pool a frame later.
            return Root(id, typeof(ParticleController));
        }

        // A projectile by what fires it; the citizens' own hit the player.
        private static GameObject Projectile(string id)
        {
            if (id == "16Bit_Turret_01" || id.StartsWith("Trash_", StringComparison.Ordinal))
            {
                // Nothing fires these.
                return null;
            }
            GameObject prj = Root(id, typeof(EventController), typeof(Rigidbody), typeof(SphereCollider));
            prj.layer = LayerMask.NameToLayer("Weapon");
            prj.GetComponent<Rigidbody>().isKinematic = true;
            prj.GetComponent<SphereCollider>().isTrigger = true;
            switch (id)
            {
                case "HC_Missile_01":
                    HCMissile missile = prj.AddComponent<HCMissile>();
                    missile.DataKey = "prj_" + id;
                    missile.CitizenProjectile = true;
                    return prj;
                case "HC_BouncingBomb_01":
                case "HC_CurvedBomb_01":
                case "HC_Slippery_Bullet_01":
                case "HC_Sticky_Bullet_01":
                    HCStrayBullet shell = prj.AddComponent<HCStrayBullet>();
                    shell.DataKey = "prj_" + id;
                    shell.CitizenProjectile = true;
                    return prj;
                case "HC_Bullet_01":
                case "HC_Sniper_Bullet_01":
                    prj.AddComponent<BulletController>().CitizenProjectile = true;
                    return prj;
                case "HC_Meteor_01":
                    prj.GetComponent<SphereCollider>().isTrigger = false;
                    prj.AddComponent<Meteor>().CitizenProjectile = true;
                    return prj;
                case "Poison_Gas_01":
                    prj.AddComponent<SmokeBulletController>();
                    return prj;
                case "Tibbers_01":
                case "Chicken_01":
                    prj.AddComponent<SelfDestructionBomb>();
                    return prj;
                case "IncendiaryBomb_01":
                    prj.AddComponent<IncendiaryBomb>();
                    return prj;
                case "8Bit_Wall_01":
                case "Twings_Wall_01":
                case "Safari_Cage_01":
                    prj.GetComponent<SphereCollider>().isTrigger = false;
                    prj.AddComponent<ObstacleWall>().WallDataKey = "custom_OW_" + id.Substring(0, id.IndexOf('_')) + "_01";
                    return prj;
            }
            prj.AddComponent<BulletController>();
            return prj;
        }

        // A car as VehicleController looks it up: wheels' meshes and colliders, its body, centre of mass and damage smoke.
        private static GameObject Car(GameObject root, Type controller, string data_key)
        {
            root.layer = LayerMask.NameToLayer("Vehicle");
            root.AddComponent<Rigidbody>();
            Child(root, "Mesh/Body", typeof(MeshRenderer));
            foreach (string wheel in new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" })
            {
                Child(root, "Mesh/" + wheel);
                Child(root, "Colliders/" + wheel, typeof(WheelCollider));
            }
            Child(root, "Colliders/Body", typeof(BoxCollider)).layer = root.layer;
            Child(root, "CoM");
            Child(root, "Effects/Damage Smoke");
            ((VehicleController)root.AddComponent(controller)).DataKey = data_key;
            return root;
        }

        // A prefab root, saved inactive, with its components.
        internal static GameObject Root(string id, params Type[] components)
        {
            GameObject root = new GameObject(id);
            root.SetActive(false);
            foreach (Type type in components)
            {
                root.AddComponent(type);
            }
            return root;
        }

        // The node at path under root, made where missing, with components added.
        public static GameObject Child(GameObject root, string path, params Type[] components)
        {
            Transform parent = root.transform;
            foreach (string name in path.Split('/'))
            {
                Transform child = parent.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.SetParent(parent, false);
                }
                parent = child;
            }
            foreach (Type type in components)
            {
                parent.gameObject.AddComponent(type);
            }
            return parent.gameObject;
        }
    }
}
