using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class WorldSectorCreator : MonoBehaviour {
	public enum ConceptType {
		Desert,
		Junkyard,
		Grass,
		SF,
		Arcade,
	}

	public enum RoleType {
		None,
		Normal,
		Driving,
		Stunt,
		Hero,
		Special,
	}

	public struct SectorInfo {
		public string Name;
		public ConceptType Concept;
		public RoleType Role;
		public int Level;
	}

	private GameObject _sector;
	public string SectorName {
		get { return _sector != null ? _sector.name : "Error Sector Name"; }
	}
	public GameObject CurrentSector { get { return _sector; } }
	private List<string> _sectorNames;
	private readonly string _editorPath = "Assets/0. CrazyMadMax/Resources/Data/Map/";

	private GameObject CreateSectorObject(string sector_name) {
		GameObject sector = new GameObject(sector_name);
		if (sector == null) {
			return null;
		}

		WorldSector world_sector = sector.AddComponent<WorldSector>();
		if (world_sector == null) {
			return null;
		}

		GameObject building = new GameObject("Buildings");
		GameObject citizen = new GameObject("Citizens");
		GameObject floor = new GameObject("Floors");
		GameObject item = new GameObject("Items");
		GameObject props = new GameObject("Props");
		GameObject tree = new GameObject("Trees");
		GameObject vehicle = new GameObject("Vehicles");

		if (building != null) {
			building.transform.SetParent(sector.transform);
		}

		if (citizen != null) {
			citizen.transform.SetParent(sector.transform);
		}

		if (floor != null) {
			Rigidbody rigidbody = floor.AddComponent<Rigidbody>();
			if (rigidbody != null) {
				rigidbody.isKinematic = true;
				rigidbody.constraints = RigidbodyConstraints.FreezeAll;
			}
			floor.transform.SetParent(sector.transform);
		}

		if (item != null) {
			item.transform.SetParent(sector.transform);
		}

		if (props != null) {
			props.transform.SetParent(sector.transform);

			GameObject fence = new GameObject("Fence");
			if (fence != null) {
				fence.transform.SetParent(props.transform);
			}

			GameObject traps = new GameObject("Traps");
			if (traps != null) {
				traps.transform.SetParent(props.transform);
			}

			GameObject misc = new GameObject("Misc");
			if (misc != null) {
				misc.transform.SetParent(props.transform);
			}
		}

		if (tree != null) {
			tree.transform.SetParent(sector.transform);
		}

		if (vehicle != null) {
			vehicle.transform.SetParent(sector.transform);
		}

		return sector;
	}
}
