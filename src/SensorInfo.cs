/*
 * Float sensor settings; Serializable lets Unity save and edit them inline.
 */
using UnityEngine;

[System.Serializable]
public class SensorInfo {
	public float FrontLength;
	public float FrontOffset;
	public float FrontSideDistance;
	public float FrontAngle;
	public float SideLength;
	public float AvoidSensitivity;
}
