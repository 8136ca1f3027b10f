/*
 * Data for one item spot: a position, an offset one unit up by default, an optional change
 * interval of 5 by default, a NoItemWeight, and a flag plus a MapItem list for each of five item
 * kinds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.ObjectModel
{
    public class ItemModel
    {
        public Vector3 Position;
        public Vector3 Offset = new Vector3(0.0f, 1.0f, 0.0f);
        public bool UseIntervalChange;
        public float ItemChangeInterval = 5.0f;
        public int NoItemWeight;
        public bool SpawnHealth;
        public bool SpawnAmmunition;
        public bool SpawnMoney;
        public bool SpawnTrap;
        public bool SpawnViewer;
        public List<MapItem> HealthItems = new List<MapItem>();
        public List<MapItem> AmmunitionItems = new List<MapItem>();
        public List<MapItem> MoneyItems = new List<MapItem>();
        public List<MapItem> TrapItems = new List<MapItem>();
        public List<MapItem> ViewerItems = new List<MapItem>();
    }
}
