/*
 * Fades SourceImage's color between FromColor and ToColor, advanced each frame by Update once
 * StartProcess runs (or AutoStart calls it in Start), and reverses direction at each end while
 * Loop is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageColorChanger : MonoBehaviour {
	public Image SourceImage;

	public bool Loop = false;
	public bool AutoStart = false;
	public Color FromColor;
	public Color ToColor;
	public float ForwardDuration;
	public float ReverseDuration;

	bool _activated = false;
	bool _forward;
	float _timeElapsed = 0;

	public bool Activated {
		get { return _activated; }
	}

	void Start () {
		if (AutoStart)
			StartProcess();
	}

	void Update () {
		if (!_activated)
			return;
		
		if (SourceImage == null)
			return;

		_timeElapsed += Time.deltaTime;

		// When the current leg's duration is passed, Loop resets the clock and flips direction;
		// otherwise the fade stops.
		if (_timeElapsed > (_forward ? ForwardDuration : ReverseDuration)) {
			if (Loop) {
				_timeElapsed = 0;
				_forward = !_forward;
			} else {
				StopProcess();
				return;
			}
		}

		float duration = _forward ? ForwardDuration : ReverseDuration;

		// For example, 0.5 s into a 2 s leg gives 0.25.
		float frac = _timeElapsed / duration;

		if (_forward) {
			SourceImage.color = Color.Lerp(FromColor, ToColor, frac);
		} else {
			SourceImage.color = Color.Lerp(ToColor, FromColor, frac);
		}
	}

	/// <summary>
	/// Restarts the fade forward from zero elapsed time, even if it is already running.
	/// </summary>
	public void StartProcess() {
		_activated = true;
		_forward = true;
		_timeElapsed = 0;
	}

	public void StopProcess() {
		_activated = false;
	}
}
