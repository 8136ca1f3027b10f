/*
 * Blinks an Image, on for ShowTime seconds and off for HideTime seconds, and starts visible each
 * time the object is enabled. ReserveDisable makes the next hide deactivate the whole GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBlinkEffect : MonoBehaviour
{
	public float ShowTime = 1f;
	public float HideTime = 0.2f;

	private Image _image;
	private float _timer;
	private bool _disableGameObjectOnHide;
	//----------------------------------------------
	// Unity Methods
	//----------------------------------------------
	private void Awake()
	{
		_image = GetComponent<Image>();
	}

	private void OnEnable()
	{
		if (_image == null) return;

		_image.enabled = true;
		_timer = 0f;
		_disableGameObjectOnHide = false;
	}

	private void Update()
	{
		if (_image == null) return;

		_timer += Time.deltaTime;

		if (_image.enabled)
		{
			if (_timer > ShowTime)
			{
				_timer = 0f;
				_image.enabled = false;

				// The flag is checked only when a visible phase ends, so the object stays active
				// until the current show time runs out. OnEnable clears the flag again.
				if (_disableGameObjectOnHide)
				{
					gameObject.SetActive(false);
				}
			}
		}
		else
		{
			if (_timer > HideTime)
			{
				_timer = 0f;
				_image.enabled = true;
			}
		}
    }
	//----------------------------------------------
	// Public Methods
	//----------------------------------------------
	public void ReserveDisable()
	{
		_disableGameObjectOnHide = true;
	}
}
