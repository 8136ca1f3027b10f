/*
 * Remembers recently hit objects for a time window: AddVictim stores one with a zero timer,
 * UpdateVictims ages entries and drops them after MaintenanceDuration seconds, and IsExistVictim
 * checks membership.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VictimController {
	private struct VictimInfo {
		public GameObject Target;
		public float TimeElpased;
	}

	private List<VictimInfo> _victims;
	public float MaintenanceDuration = 1.0f;

	public VictimController() {
		_victims = new List<VictimInfo>();
	}

	public void Clear() {
		if (_victims != null) {
			_victims.Clear();
		}
	}

	/// <summary>
	/// Walks backwards so RemoveAt skips nothing; the struct copy must be written back or the added
	/// time is lost.
	/// </summary>
	public void UpdateVictims() {
		if (_victims == null) {
			return;
		}

		for (int i = _victims.Count - 1; i >= 0; i--) {
			VictimInfo info = _victims[i];
			info.TimeElpased += Time.deltaTime;
			_victims[i] = info;

			if (info.TimeElpased > MaintenanceDuration) {
				_victims.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Adding an object already held creates a second entry with its own timer.
	/// </summary>
	public void AddVictim(GameObject victim) {
		if (_victims == null) {
			return;
		}

		if (victim == null) {
			return;
		}

		VictimInfo victim_info = new VictimInfo();
		victim_info.Target = victim;
		victim_info.TimeElpased = 0.0f;
		_victims.Add(victim_info);
	}

	public bool IsExistVictim(GameObject victim) {
		if (_victims == null) {
			return false;
		}

		if (victim == null) {
			return false;
		}

		for (int i = 0; i < _victims.Count; i++) {
			if (_victims[i].Target.Equals(victim)) {
				return true;
			}
		}

		return false;
	}
}
