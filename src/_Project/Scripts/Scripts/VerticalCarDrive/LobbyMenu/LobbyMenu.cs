/*
 * Abstract base for lobby menus, each reporting its menu type and handling entry and exit.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public abstract class LobbyMenu : MonoBehaviour
{
	public abstract Common.LobbyMenuType GetMenuType();
	public abstract void OnEnter();
	public abstract void OnExit();
}
