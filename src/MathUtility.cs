/*
 * Static helpers for vehicle gameplay math: distances and forward points relative to the player
 * vehicle from GameManager.Instance, angle wrapping, UI rect conversion, circle and arc hit tests,
 * and weighted and Gaussian random numbers. The fixed-count RandomWeighted overloads fill one
 * shared static list and hand it to the list overload.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MathUtility {
	/// <summary>
	/// Scratch list shared by the fixed-count RandomWeighted overloads; each call clears and
	/// refills it.
	/// </summary>
	private static List<int> _weightCache = new List<int>();

	public static float SqrDistanceFromPlayer(Vector3 base_position) {
		Vector3 player_position = GameManager.Instance.GetVehiclePosition();
		return (player_position - base_position).sqrMagnitude;
	}

	/// <summary>
	/// With type 0, value is a distance along the vehicle's forward axis; any other type multiplies
	/// value by the current speed, e.g. speed 20 and value 1.5 gives 30 units. Without a transform
	/// it returns GetVehiclePosition with no floor lookup.
	/// </summary>
	public static Vector3 CalculateForwardLocationOfPlayer(int type, float value) {
		Transform transform = GameManager.Instance.VehicleTransform;
		if (transform == null) {
			return GameManager.Instance.GetVehiclePosition();
		}

		Vector3 position = transform.position;
		if (type == 0) {
			position += (transform.forward * value);
		} else {
			float speed = GameManager.Instance.GetVehicleSpeed();
			position += (transform.forward * (speed * value));
		}

		// Height is zeroed first, then SceneUtility.CheckFloor writes the returned height straight
		// into position.y through its out parameter.
		position.y = 0.0f;
		SceneUtility.CheckFloor(position, out position.y);
		return position;
	}

	/// <summary>
	/// Maps an angle linearly onto a dot-product threshold: 0 gives 1, 90 gives 0, 180 or more
	/// gives -1, and 60 gives 0.333.
	/// </summary>
	public static float AngleToDotFactor(float angle_in_degree) {
		return 1.0f - Mathf.Clamp01(angle_in_degree / 180.0f) * 2.0f;
	}

	/// <summary>
	/// Wraps into -180..180; % keeps the sign of the dividend, so 370 becomes 10, 270 becomes -90
	/// and -190 becomes 170. The Vector3 overload below does the same on each axis.
	/// </summary>
	public static float AdjustRotation(float angle_degree) {
		float new_angle = angle_degree % 360;
		if (new_angle > 180.0f) {
			new_angle -= 360.0f;
		}
		if (new_angle < -180.0f) {
			new_angle += 360.0f;
		}
		return new_angle;
	}

	public static Vector3 AdjustRotation(Vector3 euler_angle) {
		Vector3 new_angle = euler_angle;
		new_angle.x = new_angle.x % 360;
		new_angle.y = new_angle.y % 360;
		new_angle.z = new_angle.z % 360;

		if (new_angle.x > 180.0f) {
			new_angle.x -= 360.0f;
		}
		if (new_angle.x < -180.0f) {
			new_angle.x += 360.0f;
		}

		if (new_angle.y > 180.0f) {
			new_angle.y -= 360.0f;
		}
		if (new_angle.y < -180.0f) {
			new_angle.y += 360.0f;
		}

		if (new_angle.z > 180.0f) {
			new_angle.z -= 360.0f;
		}
		if (new_angle.z < -180.0f) {
			new_angle.z += 360.0f;
		}

		return new_angle;
	}

	/// <summary>
	/// Returns the anchored position in to's space that lines up with from's pivot; the null
	/// cameras are what Unity uses for a screen-space overlay canvas.
	/// </summary>
	public static Vector2 ConvertAnchoredPosition(RectTransform from, RectTransform to) {
		// 1. 회전축 기준의 anchored position 얻어오기
		float x = from.rect.width * from.pivot.x + from.rect.xMin;
		float y = from.rect.height * from.pivot.y + from.rect.yMin;
		Vector2 pivot_pos_offset = new Vector2(x, y);

		// 2. 회전축의 월드 좌표를 스크린 좌표로 변환
		Vector2 from_screen_pos = RectTransformUtility.WorldToScreenPoint(null, from.position);

		// 3. 회전축 기준의 anchored position을 더하여 회전축의 anchored position을 스크린 좌표로 변환
		from_screen_pos += pivot_pos_offset;

		// 4. 회전축의 anchored position을 스크린 좌표 기준으로 변환
		Vector2 local_pos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(to, from_screen_pos, null, out local_pos);

		// n. from의 최종 anchored position 얻어오기
		x = to.rect.width * to.pivot.x + to.rect.xMin;
		y = to.rect.height * to.pivot.y + to.rect.yMin;
		Vector2 to_anchored_pos = to.anchoredPosition + local_pos - new Vector2(x, y);
		return to_anchored_pos;
	}

	/// <summary>
	/// Strict comparison, so a target exactly on the radius counts as outside.
	/// </summary>
	public static bool IsInsideCircle(Vector3 base_position, Vector3 target_position, float radius) {
		float dist = (base_position - target_position).sqrMagnitude;
		if (dist < (radius * radius)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// angle is the largest allowed deviation from base_direction, with the same linear threshold
	/// as AngleToDotFactor, so 90 accepts the whole front half. A target at base_position has zero
	/// direction and dot 0, so it passes only when angle is 90 or more.
	/// </summary>
	public static bool IsInsideArc(Vector3 base_position, Vector3 base_direction, Vector3 target_position, float radius, float angle) {
		Vector3 direction = target_position - base_position;
		if (direction.sqrMagnitude > (radius * radius)) {
			return false;
		}
		Vector3 normalized_dir = direction.normalized;
		Vector3 normalized_direction = base_direction.normalized;

		float dot = Vector3.Dot(normalized_dir, normalized_direction);
		float degree_factor = 1.0f - Mathf.Clamp01(angle / 180.0f) * 2.0f;
		if (dot < degree_factor) {
			return false;
		}
		return true;
	}

	public static int RandomWeighted(int w1, int w2) {
		if (_weightCache == null) {
			return -1;
		}
		_weightCache.Clear();
		_weightCache.Add(w1);
		_weightCache.Add(w2);
		return MathUtility.RandomWeighted(_weightCache);
	}

	public static int RandomWeighted(int w1, int w2, int w3) {
		if (_weightCache == null) {
			return -1;
		}
		_weightCache.Clear();
		_weightCache.Add(w1);
		_weightCache.Add(w2);
		_weightCache.Add(w3);
		return MathUtility.RandomWeighted(_weightCache);
	}

	public static int RandomWeighted(int w1, int w2, int w3, int w4, int w5) {
		if (_weightCache == null) {
			return -1;
		}
		_weightCache.Clear();
		_weightCache.Add(w1);
		_weightCache.Add(w2);
		_weightCache.Add(w3);
		_weightCache.Add(w4);
		_weightCache.Add(w5);
		return MathUtility.RandomWeighted(_weightCache);
	}

	public static int RandomWeighted(int w1, int w2, int w3, int w4, int w5, int w6) {
		if (_weightCache == null) {
			return -1;
		}
		_weightCache.Clear();
		_weightCache.Add(w1);
		_weightCache.Add(w2);
		_weightCache.Add(w3);
		_weightCache.Add(w4);
		_weightCache.Add(w5);
		_weightCache.Add(w6);
		return MathUtility.RandomWeighted(_weightCache);
	}

	/// <summary>
	/// Returns an index chosen by cumulative weight, or -1 for null or empty input. Integer Range
	/// excludes its max, so rand runs 0 to sum; with {2,3}, rand 0..2 picks 0 and 3..5 picks 1.
	/// </summary>
	public static int RandomWeighted(List<int> weights) {
		if (weights == null || weights.Count <= 0) {
			return -1;
		}

		int sum = 0;
		for (int i = 0; i < weights.Count; i++) {
			sum += weights[i];
		}

		int rand = UnityEngine.Random.Range(0, sum + 1);
		int index = 0;
		for (int i = 0; i < weights.Count; i++) {
			index += weights[i];
			if (rand <= index) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Marsaglia polar method: draws points until one falls inside the unit circle, excluding the
	/// origin where Log(S) is undefined, then scales u into a normal sample; v's paired sample is
	/// not used.
	/// </summary>
	public static float RandomGaussian(float mean, float std_dev) {
		float u, v, S;

		do {
			u = 2.0f * UnityEngine.Random.value - 1.0f;
			v = 2.0f * UnityEngine.Random.value - 1.0f;
			S = u * u + v * v;
		}

		while (S >= 1.0f || S == 0.0f);

		// Standard Normal Distribution
		float fac = Mathf.Sqrt(-2.0f * Mathf.Log(S) / S);

		// Gaussian Distribution
		return mean + std_dev * u * fac;
	}
}
