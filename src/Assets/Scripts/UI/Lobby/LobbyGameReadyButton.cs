/*
 * Switches the Button on the same GameObject between clickable and not, through Lock and Unlock.
 */
using UnityEngine;
using UnityEngine.UI;
public class LobbyGameReadyButton : MonoBehaviour {
	private Button _btnGameStart;

	private void Awake () {
		_btnGameStart = GetComponent<Button> ();
	}

	public void Lock () {
		// Null if Awake found no Button or hasn't run yet; the call then does nothing.
		if (_btnGameStart != null) {
			_btnGameStart.interactable = false;
		}
	}

	public void Unlock () {
		if (_btnGameStart != null) {
			_btnGameStart.interactable = true;
		}
	}

}
