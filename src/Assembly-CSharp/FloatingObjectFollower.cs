/*
 * Keeps a UI element over a world position every frame: the player vehicle when FollowPlayer is
 * set, otherwise Target. The position goes through the main camera into the parent canvas's local
 * space, and Offset is added.
 */
using UnityEngine;

public class FloatingObjectFollower : MonoBehaviour
{
	public bool FollowPlayer;
	public GameObject Target;
	public Vector2 Offset;

	// ui
	private RectTransform _rttr;
	protected RectTransform _rttrCanvas;
	//----------------------------------------------
	// Unity Methods
	//----------------------------------------------
	private void Awake()
	{
		_rttr = (transform as RectTransform);

		var canvas = _rttr.GetComponentInParent<Canvas>();
		_rttrCanvas = (canvas.transform as RectTransform);
	}

	private void LateUpdate()
	{
		Vector3 targetPos = Vector3.zero;
		// FollowPlayer takes priority over Target; with neither, the element stays where it is.
		if (FollowPlayer)
		{
			targetPos = GameManager.Instance.GetVehiclePosition();
		}
		else if (Target != null)
		{
			targetPos = Target.transform.position;
		}
		else
		{
			return;
		}

		Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, targetPos);
		Vector2 localPoint = Vector2.zero;

		// UI Canvas에 맞도록 스크린 좌표 변환
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttrCanvas, screenPoint, null, out localPoint))
		{
			return;
		}

		_rttr.localPosition = localPoint + Offset;
    }
}
