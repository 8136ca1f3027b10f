/*
 * Builds a vehicle GameObject at runtime from this component's settings. CreateVehicle makes the
 * root with a component set chosen by Type, then runs the Create and Assign steps in a fixed order
 * that share the _vehicle and _mesh fields: CreateMesh must run before CreateColliders, which
 * reads wheel children from _mesh. Data supplies Rigidbody, wheel friction and controller values;
 * when it is null those steps leave Unity defaults.
 */
using UnityEngine;
using System;
using GameDataEditor;

public class VehicleCreator : MonoBehaviour {
	public enum VehicleType {
		Player,
		Citizen,
		HostileCitizen,
	}

	public string Name;
	public VehicleType Type;
	public GameObject Mesh;

	public string DataKey;
	public GDEVehicleData Data;

	private GameObject _vehicle;
	private GameObject _mesh;

	public void CreateVehicle() {
		_vehicle = new GameObject(Name, GetVehicleComponents());
		if (_vehicle == null) {
			return;
		}

		// Every vehicle type, citizens included, gets the Player tag and layer, as do its collider
		// children.
		_vehicle.tag = "Player";
		_vehicle.layer = LayerMask.NameToLayer("Player");

		this.CreateMesh();
		this.CreateColliders();
		this.CreateWeapon();
		this.CreateCenterOfMass();
		this.CreateEffects();
		this.AssignPhysicsInformations();
		this.AssignVehicleInformations();
	}

	/// <summary>
	/// Player vehicles get the player controller and weapon; both citizen types share the AI set.
	/// Each set includes the Rigidbody that AssignPhysicsInformations later fills.
	/// </summary>
	private Type[] GetVehicleComponents() {
		Type[] components = null;
		switch (this.Type) {
			case VehicleType.Player: {
				components = new Type[] {
					typeof(Rigidbody),
					typeof(EventController),
					typeof(PlayerVehicleController),
					typeof(PlayerVehicleWeapon),
				};
				break;
			}
			case VehicleType.Citizen:
			case VehicleType.HostileCitizen: {
				components = new Type[] {
					typeof(Rigidbody),
					typeof(EventController),
					typeof(AIVehicleController),
				};
				break;
			}
			default: break;
		}
		return components;
	}

	/// <summary>
	/// Copies the Mesh prefab and parents it under the vehicle; SetParent keeps the copy's world
	/// pose.
	/// </summary>
	private void CreateMesh() {
		_mesh = GameObject.Instantiate(this.Mesh);
		_mesh.name = "Mesh";
		_mesh.transform.SetParent(_vehicle.transform);
	}

	/// <summary>
	/// Builds a Colliders child holding an empty Body and four WheelCollider objects. Each wheel
	/// copies local position, rotation and scale from the mesh's direct child of the same name, so
	/// it lines up only when Colliders and Mesh share the same local pose under the vehicle. A
	/// wheel with no matching mesh child keeps default placement and settings.
	/// </summary>
	private void CreateColliders() {
		if (_mesh == null) {
			Debug.LogError("Can't create vehicle colliders, because vehicle mesh is null.");
			return;
		}

		GameObject colliders = new GameObject("Colliders");
		if (colliders == null) {
			return;
		}

		colliders.transform.SetParent(_vehicle.transform);

		// Body gets only a tag and layer; no collider component is added here.
		GameObject body = new GameObject("Body");
		GameObject wheel_fl = new GameObject("WheelFL", typeof(WheelCollider));
		GameObject wheel_fr = new GameObject("WheelFR", typeof(WheelCollider));
		GameObject wheel_rl = new GameObject("WheelRL", typeof(WheelCollider));
		GameObject wheel_rr = new GameObject("WheelRR", typeof(WheelCollider));

		if (body != null) {
			body.transform.SetParent(colliders.transform);
			body.tag = "Player";
			body.layer = LayerMask.NameToLayer("Player");
		}

		if (wheel_fl != null) {
			wheel_fl.transform.SetParent(colliders.transform);
			wheel_fl.tag = "Player";
			wheel_fl.layer = LayerMask.NameToLayer("Player");

			Transform wheel_transform = _mesh.transform.FindChild("WheelFL");
			if (wheel_transform != null) {
				wheel_fl.transform.localPosition = wheel_transform.transform.localPosition;
				wheel_fl.transform.localRotation = wheel_transform.transform.localRotation;
				wheel_fl.transform.localScale = wheel_transform.transform.localScale;

				WheelCollider collider = wheel_fl.GetComponent<WheelCollider>();
				Renderer renderer = wheel_transform.GetComponent<Renderer>();
				if (collider != null) {
					this.AssignWheelColliderStiffness(collider);
					if (renderer != null) {
						// Radius is half the wheel renderer's world-space depth, e.g. bounds 0.7
						// deep give 0.35.
						collider.radius = renderer.bounds.extents.z;
					}
				}
			}
		}

		// FR, RL and RR repeat the FL steps with their own child names.
		if (wheel_fr != null) {
			wheel_fr.transform.SetParent(colliders.transform);
			wheel_fr.tag = "Player";
			wheel_fr.layer = LayerMask.NameToLayer("Player");

			Transform wheel_transform = _mesh.transform.FindChild("WheelFR");
			if (wheel_transform != null) {
				wheel_fr.transform.localPosition = wheel_transform.transform.localPosition;
				wheel_fr.transform.localRotation = wheel_transform.transform.localRotation;
				wheel_fr.transform.localScale = wheel_transform.transform.localScale;

				WheelCollider collider = wheel_fr.GetComponent<WheelCollider>();
				Renderer renderer = wheel_transform.GetComponent<Renderer>();
				if (collider != null) {
					this.AssignWheelColliderStiffness(collider);
					if (renderer != null) {
						collider.radius = renderer.bounds.extents.z;
					}
				}
			}
		}

		if (wheel_rl != null) {
			wheel_rl.transform.SetParent(colliders.transform);
			wheel_rl.tag = "Player";
			wheel_rl.layer = LayerMask.NameToLayer("Player");

			Transform wheel_transform = _mesh.transform.FindChild("WheelRL");
			if (wheel_transform != null) {
				wheel_rl.transform.localPosition = wheel_transform.transform.localPosition;
				wheel_rl.transform.localRotation = wheel_transform.transform.localRotation;
				wheel_rl.transform.localScale = wheel_transform.transform.localScale;

				WheelCollider collider = wheel_rl.GetComponent<WheelCollider>();
				Renderer renderer = wheel_transform.GetComponent<Renderer>();
				if (collider != null) {
					this.AssignWheelColliderStiffness(collider);
					if (renderer != null) {
						collider.radius = renderer.bounds.extents.z;
					}
				}
			}
		}

		if (wheel_rr != null) {
			wheel_rr.transform.SetParent(colliders.transform);
			wheel_rr.tag = "Player";
			wheel_rr.layer = LayerMask.NameToLayer("Player");

			Transform wheel_transform = _mesh.transform.FindChild("WheelRR");
			if (wheel_transform != null) {
				wheel_rr.transform.localPosition = wheel_transform.transform.localPosition;
				wheel_rr.transform.localRotation = wheel_transform.transform.localRotation;
				wheel_rr.transform.localScale = wheel_transform.transform.localScale;

				WheelCollider collider = wheel_rr.GetComponent<WheelCollider>();
				Renderer renderer = wheel_transform.GetComponent<Renderer>();
				if (collider != null) {
					this.AssignWheelColliderStiffness(collider);
					if (renderer != null) {
						collider.radius = renderer.bounds.extents.z;
					}
				}
			}
		}
	}

	/// <summary>
	/// Weapon, CoM and Effects children are created empty here.
	/// </summary>
	private void CreateWeapon() {
		GameObject weapon = new GameObject("Weapon");
		if (weapon != null) {
			weapon.transform.SetParent(_vehicle.transform);
		}
	}

	private void CreateCenterOfMass() {
		GameObject center_of_mass = new GameObject("CoM");
		if (center_of_mass != null) {
			center_of_mass.transform.SetParent(_vehicle.transform);
		}
	}

	private void CreateEffects() {
		GameObject effects = new GameObject("Effects");
		if (effects == null) {
			return;
		}
		effects.transform.SetParent(_vehicle.transform);

		GameObject damage_smoke = new GameObject("Damage Smoke");
		GameObject destroy_smoke = new GameObject("Destroy Smoke");
		GameObject destroy_explosion = new GameObject("Destroy Explosion");

		if (damage_smoke != null) {
			damage_smoke.transform.SetParent(effects.transform);
		}

		if (destroy_smoke != null) {
			destroy_smoke.transform.SetParent(effects.transform);
		}

		if (destroy_explosion != null) {
			destroy_explosion.transform.SetParent(effects.transform);
		}
	}

	/// <summary>
	/// Copies mass and drag from Data and turns on interpolation so the rendered body moves
	/// smoothly between physics steps.
	/// </summary>
	private void AssignPhysicsInformations() {
		if (_vehicle == null) {
			return;
		}

		if (this.Data == null) {
			return;
		}

		Rigidbody rigidbody = _vehicle.GetComponent<Rigidbody>();
		if (rigidbody != null) {
			rigidbody.mass = this.Data.mass;
			rigidbody.drag = this.Data.drag;
			rigidbody.angularDrag = this.Data.angular_drag;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
	}

	/// <summary>
	/// WheelFrictionCurve is a struct, so each curve is copied, changed and assigned back; editing
	/// the getter's copy alone would not reach the collider. Only stiffness changes; the other
	/// curve values stay as they were.
	/// </summary>
	private void AssignWheelColliderStiffness(WheelCollider collider) {
		if (this.Data == null) {
			return;
		}

		WheelFrictionCurve forward_friction = collider.forwardFriction;
		forward_friction.stiffness = this.Data.forward_friction_stiffness;

		WheelFrictionCurve sideways_friction = collider.sidewaysFriction;
		sideways_friction.stiffness = this.Data.sideways_friction_stiffness;

		collider.forwardFriction = forward_friction;
		collider.sidewaysFriction = sideways_friction;
	}

	/// <summary>
	/// GetComponent&lt;VehicleController&gt; returns null unless a component of that type or a
	/// subclass is present; the key then comes from Data.Key, not this creator's DataKey field.
	/// </summary>
	private void AssignVehicleInformations() {
		if (_vehicle == null) {
			return;
		}

		if (this.Data == null) {
			return;
		}

		VehicleController controller = _vehicle.GetComponent<VehicleController>();
		if (controller == null) {
			return;
		}

		controller.DataKey = Data.Key;
	}
}
