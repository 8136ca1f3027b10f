/*
 * Data for one world sector: its name, the concept and role types from WorldSectorCreator, and a
 * level that starts at 1. It also holds a list for each kind of placed content: buildings, floors,
 * citizen, item, fence, prop and tree groups, traps, and vehicles. Each list starts empty.
 */
using System.Collections.Generic;

namespace Common.ObjectModel
{
    public class WorldSectorModel
    {
        public string Name;
        public WorldSectorCreator.ConceptType Concept;
        public WorldSectorCreator.RoleType Role;
        public int Level = 1;
        public List<WorldObjectModel> Builidings = new List<WorldObjectModel>();
        public List<CitizenGroupModel> CitizenGroups = new List<CitizenGroupModel>();
        public List<WorldObjectModel> Floors = new List<WorldObjectModel>();
        public List<ItemModel> ItemGroups = new List<ItemModel>();
        public List<FenceGroupModel> FenceGroups = new List<FenceGroupModel>();
        public List<TrapModel> Traps = new List<TrapModel>();
        public List<EnvironmentsGroupModel> PropGroups = new List<EnvironmentsGroupModel>();
        public List<EnvironmentsGroupModel> TreeGroups = new List<EnvironmentsGroupModel>();
        public List<VehicleModel> Vehicles = new List<VehicleModel>();
    }
}
