/*
 * Plain value types shared by game code: statistics, platform progress, GUI pairing, action
 * gauges, sequence and delivery records, a 2D integer coordinate, and vehicle modifier settings.
 * Several hold their numbers and flags in anti-cheat Obscured types, which the constructors fill
 * by implicit conversion from ordinary values. Because all of them are structs, they copy on
 * assignment. Changing a copy taken from a list or dictionary leaves the stored entry unchanged.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

namespace Common
{
    public struct GameStatisticInfo
    {
        public ObscuredInt Int1;
        public ObscuredFloat Float1;

        /// <summary>
        /// Each constructor sets one field and zeroes the other, so an instance carries either an
        /// int or a float statistic.
        /// </summary>
        public GameStatisticInfo(int int_1)
        {
            this.Int1 = int_1;
            this.Float1 = 0.0f;
        }

        public GameStatisticInfo(float float_1)
        {
            this.Int1 = 0;
            this.Float1 = float_1;
        }
    }

    public struct PlatformInfo
    {
        public ObscuredBool Unlocked;
        public ObscuredBool BrandNew;
        public ObscuredInt TotalViewer;
        public ObscuredInt TotalStarCount;
        public ObscuredInt TotalLikeCount;
        public ObscuredInt CurrentRanking;
        public ObscuredInt ViewerRecord;
        public ObscuredBool AchieveReward1, AchieveReward2, AchieveReward3, AchieveReward4, AchieveReward5, AchieveReward6;

        /// <summary>
        /// Only Unlocked comes from the caller. Every counter, the ranking and the six reward flags
        /// start at zero or false, and each field must be assigned here for the struct constructor
        /// to compile.
        /// </summary>
        public PlatformInfo(bool unlocked)
        {
            this.Unlocked = unlocked;
            this.BrandNew = false;
            this.TotalViewer = 0;
            this.TotalStarCount = 0;
            this.TotalLikeCount = 0;
            this.CurrentRanking = 0;
            this.ViewerRecord = 0;
            AchieveReward1 = false;
            AchieveReward2 = false;
            AchieveReward3 = false;
            AchieveReward4 = false;
            AchieveReward5 = false;
            AchieveReward6 = false;
        }
    }

    public struct InGameGUIInfo
    {
        public GameObject Gui;
        public InGameBase Controller;

        /// <summary>
        /// Pairs a GUI object with the controller that drives it. Both are references, so copies of
        /// this struct share the same objects.
        /// </summary>
        public InGameGUIInfo(GameObject gui, InGameBase controller)
        {
            this.Gui = gui;
            this.Controller = controller;
        }
    }

    public struct ActionProgressInfo
    {
        public int Level;
        public int Progress;
        public int Max;
        public int Condition;
        public int GaugeLevel;
        public float GaugeAcceleration;
        public float IdleTimeElapsed;

        /// <summary>
        /// GaugeLevel starts equal to Level, while Progress, Condition, acceleration and idle time
        /// all start at zero.
        /// </summary>
        public ActionProgressInfo(int level, int max)
        {
            this.Level = level;
            this.Progress = 0;
            this.Max = max;
            this.Condition = 0;
            this.GaugeLevel = level;
            this.GaugeAcceleration = 0.0f;
            this.IdleTimeElapsed = 0.0f;
        }
    }

    public struct APConditionGUI
    {
        public GameObject[] GaugeGood;

        /// <summary>
        /// Stores the given array reference, so later edits to that array show through every copy
        /// of this struct.
        /// </summary>
        public APConditionGUI(GameObject[] goods)
        {
            this.GaugeGood = goods;
        }
    }

    public struct SEQInfo
    {
        public string DataKey;
        public bool BrandNew;

        public SEQInfo(string data_key, bool brand_new)
        {
            this.DataKey = data_key;
            this.BrandNew = brand_new;
        }
    }

    public struct SEQSetInfo
    {
        public string DataKey;
        public int SetID;
        public bool Owned;

        public SEQSetInfo(string data_key, int set_id, bool owned)
        {
            this.DataKey = data_key;
            this.SetID = set_id;
            this.Owned = owned;
        }
    }

    public struct DeliveryRewardInfo
    {
        public DeliveryRewardType RewardType;
        public Rarity Rarity;
        public string RewardDataKey;
        public int Count;
        public bool Picked;

        /// <summary>
        /// Apart from the reward type, fields start at Common rarity, an empty key, a count of zero
        /// and not picked.
        /// </summary>
        public DeliveryRewardInfo(DeliveryRewardType reward_type)
        {
            this.RewardType = reward_type;
            this.Rarity = Rarity.Common;
            this.RewardDataKey = string.Empty;
            this.Count = 0;
            this.Picked = false;
        }
    }

    public struct DeliveryVehicleInfo
    {
        public GameDataEditor.GDEVehicleData Data;

        public DeliveryVehicleInfo(GameDataEditor.GDEVehicleData data)
        {
            this.Data = data;
        }
    }

    /// <summary>
    /// Integer grid coordinate with value equality and component-wise addition and subtraction.
    /// </summary>
    public struct Coord
    {
        public int x;
        public int y;


        public Coord(int px, int py)
        {
            x = px;
            y = py;
        }

        /// <summary>
        /// Builds a new (0, 0) on each access.
        /// </summary>
        public static Coord Zero
        {
            get { return new Coord(0, 0); }
        }

        public override bool Equals(object obj)
        {
            // Returns false for null or any boxed value that is not a Coord, before unboxing.
            if (!(obj is Coord))
                return false;
            Coord c = (Coord)obj;
            return (this.x == c.x) && (this.y == c.y);
        }

        public override int GetHashCode()
        {
            // Folds in x and then y by multiply-and-add, so equal coordinates hash alike as Equals
            // requires, while (1, 2) and (2, 1) hash differently.
            int hash = unchecked((int)2166136261);
            hash = (hash * 16777619) + x.GetHashCode();
            hash = (hash * 16777619) + y.GetHashCode();
            return hash;
        }

        public int sqrMagnitude
        {
            get
            {
                // Squared length with no root; for example, (3, 4) gives 25. This suits comparing
                // distances against a squared limit.
                return x * x + y * y;
            }
        }

        public static Coord operator +(Coord a, Coord b)
        {
            return new Coord(a.x + b.x, a.y + b.y);
        }

        public static Coord operator -(Coord a, Coord b)
        {
            // Component-wise subtraction; for example, (5, 3) minus (2, 1) gives (3, 2).
            return new Coord(a.x - b.x, a.y - b.y);
        }

    }

    [Serializable]
    public struct VehicleModInfo
    {
        public enum EDisappearType
        {
            Time,
            Manual,
            Collision
        }

        public enum ModificationType
        {
            None,
            Value,
            Ratio
        }

        public EDisappearType DisappearType;
        [HideInInspector]
        public int InstanceID;
        public float Duration;
        /// <summary>
        /// Paired with SpeedValue: SpeedType records whether that number is taken as a plain value
        /// or as a ratio.
        /// </summary>
        public ModificationType SpeedType;
        public float SpeedValue;
        public float FFSValue;
        public float SFSValue;
        public bool SteeringDisturbance;
        public float DisturbanceIntensity;
        [HideInInspector]
        public float TimeElapsed;

        public VehicleModInfo(VehicleModInfo other)
        {
            this.DisappearType = other.DisappearType;
            this.InstanceID = -1;
            this.Duration = other.Duration;
            this.SpeedType = other.SpeedType;
            this.SpeedValue = other.SpeedValue;
            this.FFSValue = other.FFSValue;
            this.SFSValue = other.SFSValue;
            this.SteeringDisturbance = other.SteeringDisturbance;
            this.DisturbanceIntensity = other.DisturbanceIntensity;
            this.TimeElapsed = 0.0f;
        }

    }
}
