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
                    Child(sector, "Floors");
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

        // A tile's floor: its top just under the ground line, within reach of the wheels (they cast down from their centre);
        // its own body is the ground a wheel stands on, named by the tile's concept.
        private static GameObject Ground(GameObject tile)
        {
            tile.layer = LayerMask.NameToLayer("Floor");
            tile.AddComponent<Rigidbody>().isKinematic = true;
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
            // The grinders' parts are their colliders.
            BoxCollider body = id.Contains("Grinder") ? null : obj.AddComponent<BoxCollider>();
            if (body != null)
            {
                body.size = building ? new Vector3(10f, 8f, 10f) : new Vector3(2f, 2f, 2f);
                body.center = new Vector3(0f, body.size.y * 0.5f, 0f);
            }

            switch (id)
            {
                case "CT_Mine_01": return Trap<TrapExplosiveController>(obj, "trap_Mine_01");
                case "CT_SpiderMine_01": return Trap<TrapExplosiveController>(obj, "trap_Spider_Mine_01");
                case "CT_GasPipe_01": return Trap<TrapExplosiveController>(obj, "trap_GasPipe_01");
                case "CT_GasCanister_01": return Trap<TrapExplosiveController>(obj, "trap_GasCanister_01");
                case "CT_Grinder_03":
                    // The blade sweeps between the edges; its trigger reports to the trap through the root's body.
                    obj.AddComponent<Rigidbody>().isKinematic = true;
                    Child(obj, "Left Edge").transform.localPosition = new Vector3(-5f, 0f, 0f);
                    Child(obj, "Right Edge").transform.localPosition = new Vector3(5f, 0f, 0f);
                    Trigger(Child(obj, "Grinder"), new Vector3(2f, 2f, 2f), new Vector3(0f, 1f, 0f));
                    return Trap<TrapGrinderController>(obj, "trap_Grinder_03");
                case "CT_Rising_Bollard_01":
                    Animator bars = Child(obj, "Mesh/Body", typeof(Animator)).GetComponent<Animator>();
                    bars.AddState("Idle", new AnimationClip("Idle", 1f));
                    bars.AddState("Rise", new AnimationClip("Rise", 0.5f), "Activate");
                    bars.AddState("Sink", new AnimationClip("Sink", 0.5f), "Deactivate", "Idle");
                    foreach (string part in new[] { "Mesh/Body/Aspalt_TrapBar", "Mesh/Signal/Green", "Mesh/Signal/Yellow", "Mesh/Signal/Red" })
                    {
                        Child(obj, part);
                    }
                    return Trap<TrapRisingBollard>(obj, "trap_RisingBollard_01");
                case "D_Ring_Sun_01": return Ring(obj, body, "trap_Desert_RingSun_01", "Sun");
                case "Junkyard_Ring_Tire_01": return Ring(obj, body, "trap_Junkyard_RingTire_01", "Tire");
                case "Junkyard_Grinder_01":
                    // A tunnel along z: in through one point, past the grinder sweeping across it, out through the other.
                    Trigger(Child(obj, "Colliders/Active Area", typeof(CollisionEventDispatcher)), new Vector3(16f, 4f, 26f), new Vector3(0f, 2f, 0f));
                    Trigger(Child(obj, "Colliders/Point 1", typeof(CollisionEventDispatcher)), new Vector3(14f, 4f, 2f), new Vector3(0f, 2f, -10f));
                    Trigger(Child(obj, "Colliders/Point 2", typeof(CollisionEventDispatcher)), new Vector3(14f, 4f, 2f), new Vector3(0f, 2f, 10f));
                    Trigger(Child(obj, "Mesh/Grinders/1/Grinder"), new Vector3(2f, 2f, 2f), new Vector3(0f, 1f, 0f));
                    Child(obj, "Mesh/Grinders/1", typeof(Rigidbody), typeof(JYGrinderChildController), typeof(CollisionEventDispatcher))
                        .GetComponent<Rigidbody>().isKinematic = true;
                    return Trap<JYGrinderController>(obj, "trap_Junkyard_Grinder_01");
                case "Junkyard_MagneticCrane_01":
                    Child(obj, "Mesh/Rope", typeof(Rigidbody));
                    obj.AddComponent<EventController>();
                    obj.AddComponent<JYMagneticCraneController>();
                    return obj;
                case "D_Well_01":
                    // The bucket hangs from the rope's end on a hinge.
                    Child(obj, "Mesh/Rope", typeof(Rigidbody)).GetComponent<Rigidbody>().isKinematic = true;
                    Child(obj, "Joint Position").transform.localPosition = new Vector3(0f, 9.5f, 0f);
                    obj.AddComponent<DesertWellController>();
                    return obj;
                case "D_Well_Bucket_01":
                    obj.AddComponent<Rigidbody>();
                    break;
            }
            obj.AddComponent<ObjectPoolEntry>();
            return obj;
        }

        private static GameObject Trap<T>(GameObject obj, string data_key) where T : TrapController
        {
            BoxCollider body = obj.GetComponent<BoxCollider>();
            if (body != null)
            {
                body.isTrigger = typeof(T) == typeof(TrapExplosiveController);
            }
            obj.AddComponent<EventController>();
            obj.AddComponent<T>().DataKey = data_key;
            return obj;
        }

        private static void Trigger(GameObject obj, Vector3 size, Vector3 center)
        {
            BoxCollider area = obj.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.size = size;
            area.center = center;
        }

        // A hoop turning about its upright: its frame (posts and bar) stops the car, the zones either side count the pass.
        private static GameObject Ring(GameObject obj, BoxCollider bar, string data_key, string ring_name)
        {
            bar.size = new Vector3(8f, 1f, 1f);
            bar.center = new Vector3(0f, 6.5f, 0f);
            obj.AddComponent<Rigidbody>().isKinematic = true;
            foreach (float x in new[] { -3.5f, 3.5f })
            {
                BoxCollider post = Child(obj, x < 0f ? "Mesh/Left" : "Mesh/Right", typeof(BoxCollider)).GetComponent<BoxCollider>();
                post.size = new Vector3(1f, 7f, 1f);
                post.center = new Vector3(x, 3.5f, 0f);
            }
            for (int i = 0; i < 2; ++i)
            {
                GameObject zone = Child(obj, "Zone " + i, typeof(TrapRingChildController));
                zone.GetComponent<TrapRingChildController>().Index = i;
                Trigger(zone, new Vector3(6f, 4f, 3f), new Vector3(0f, 2f, i == 0 ? -2f : 2f));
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
                Clips(Child(citizen, "Mesh", typeof(Animator), typeof(AnimationEventReceiver)), "Attack", 0.6f, "Shoot", 0.2f);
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
                    // The crane's swing reaches in front of the car.
                    GameObject damage_point = Child(hc, "Crane/Damage Point", typeof(BoxCollider));
                    damage_point.transform.localPosition = new Vector3(0f, 1f, 5f);
                    damage_point.GetComponent<BoxCollider>().size = new Vector3(4f, 3f, 6f);
                    damage_point.GetComponent<BoxCollider>().isTrigger = true;
                    // The project's layer matrix: the crane's swing meets only vehicles, the player's among them.
                    MeetOnly(damage_point, "Crane Attack", "Player", "Vehicle");
                    damage_point.SetActive(false);
                    GameObject crane = Child(hc, "Crane", typeof(Animator), typeof(AnimationEventReceiver));
                    Clips(crane, "Attack", 1f, "End_Damage_Check", 0.7f);
                    crane.AddComponent<Rigidbody>().isKinematic = true;
                    crane.AddComponent<HCCraneAttack>().RateOfFire = 3f;
                }
                Tree(hc.GetComponent<BehaviorTree>(), hc.GetComponent<PatrolCarController>(), id);
                return hc;
            }

            hc.layer = LayerMask.NameToLayer("Vehicle");
            hc.AddComponent<Rigidbody>().isKinematic = true;
            hc.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
            if (data.type == 2)
            {
                hc.GetComponent<BoxCollider>().size = new Vector3(4f, 12f, 4f);
                hc.GetComponent<BoxCollider>().center = new Vector3(0f, 6f, 0f);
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
                    // The launcher is mounted on the tower's top, above the height its data fires from.
                    Launcher(hc, new Vector3(0f, 12f, 0f));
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
            if (id == "Police_Helicopter_01")
            {
                Launcher(hc, new Vector3(0f, -1f, 0f));
            }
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

        // A police car's tree, by what its kind does: the patrol car rams, the hummer blocks the player's way, the crane car
        // swings its crane, the bulldozer runs down a player ahead of it; each seeks the player first.
        private static void Tree(BehaviorTree tree, PatrolCarController car, string id)
        {
            tree.AddTask(new SeekPlayer());
            switch (id)
            {
                case "Police_Patrol_Car_01":
                    tree.AddTask(new CanSeePlayer { FieldOfViewDistance = car.FieldOfViewDistance, FieldOfViewAngle = car.FieldOfViewAngle });
                    tree.AddTask(new ChasePlayer());
                    break;
                case "Police_Hummer_01":
                    SharedVector3 destination = new SharedVector3 { Name = "Destination" };
                    tree.AddTask(new CanObstruct { ObstructDistance = car.ObstructDistance, ObstructFrontAngle = car.FieldOfViewAngle, Destination = destination });
                    tree.AddTask(new Obstruct { Destination = new SharedVector3 { Name = "Destination" } });
                    break;
                case "Police_Debuff_01":
                    tree.AddTask(new CanAttack());
                    tree.AddTask(new HCActionAttack());
                    break;
                default:
                    tree.AddTask(new PlayerIsInsideArc { Radius = car.ObstructDistance, Angle = car.FieldOfViewAngle });
                    tree.AddTask(new ChasePlayer());
                    break;
            }
        }

        // The grenade launcher on its mount: it lobs its data's shells from its fire hole when its clip's Shoot event comes.
        private static void Launcher(GameObject hc, Vector3 mount)
        {
            GameObject launcher = Child(hc, "Launcher", typeof(Animator), typeof(AnimationEventReceiver));
            launcher.transform.localPosition = mount;
            Clips(launcher, "Shoot", 0.5f, "Shoot", 0.3f);
            Child(launcher, "Weapon").transform.localPosition = new Vector3(0f, 1f, 1f);
            launcher.AddComponent<HCGrenadeLauncher>().DataKey = "bw_HC_Grenade_Launcher";
        }

        // An animator that idles until its trigger plays the clip whose event the code waits for, then idles again.
        private static void Clips(GameObject obj, string trigger, float length, string event_name, float time)
        {
            Animator animator = obj.GetComponent<Animator>();
            animator.AddState("Idle", new AnimationClip("Idle", 1f));
            animator.AddState(trigger, new AnimationClip(trigger, length, new AnimationEvent(time, "OnAnimationEvent", event_name)), trigger, "Idle");
        }

        // A map item: its trigger is picked up by what drives into it; its name tells its kind (money, viewers, health, a bomb).
        private static GameObject Item(string id)
        {
            Type controller = id == "FloatingItem_Explosion_01" ? typeof(FloatingItemExplosion) : typeof(FloatingItemController);
            GameObject item = Root(id, typeof(SphereCollider), controller);
            item.GetComponent<SphereCollider>().isTrigger = true;
            // The project's layer matrix: map items meet only the player's vehicle.
            MeetOnly(item, "Item", "Player");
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
            CarBody(root.transform.Find("Colliders/Body").GetComponent<BoxCollider>());
            Child(root, "CoM");
            Child(root, "Effects/Damage Smoke");
            ((VehicleController)root.AddComponent(controller)).DataKey = data_key;
            return root;
        }

        // A car's body collider: the car's size, above the ground its wheels stand on (the body never meets its ground).
        internal static void CarBody(BoxCollider body)
        {
            body.size = new Vector3(1.6f, 1f, 4f);
            body.center = new Vector3(0f, 1f, 0f);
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

        // Puts obj on its layer and, in the layer collision matrix, lets that layer meet only the layers named.
        public static void MeetOnly(GameObject obj, string layer_name, params string[] meets)
        {
            obj.layer = LayerMask.NameToLayer(layer_name);
            for (int layer = 0; layer < 32; layer++)
            {
                Physics.IgnoreLayerCollision(obj.layer, layer, !Array.Exists(meets, name => LayerMask.NameToLayer(name) == layer));
            }
        }
    }
}
