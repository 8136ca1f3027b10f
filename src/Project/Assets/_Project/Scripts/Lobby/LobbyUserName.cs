/*
 * Handles the lobby panel where the player picks and submits an initial user name. The name comes
 * from typed input or from a random key among the DefaultUserName data keys loaded in Awake.
 * RegisterUserID sends the name to CoreManager along with a callback, then runs a coroutine that
 * hides the input panel and shows a waiting circle. The circle stays until the callback sets
 * _receivedResult or ten seconds pass. After that the UI is hidden and the lobby tutorial may
 * start. ShowPanel resets the result flag, so it must run before each registration.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LobbyUserName : MonoBehaviour
{
    #region Private Variables
    private GameObject _panel;
    private GameObject _background;
    private GameObject _waitingCircle;
    private List<string> _defaultUserNames;
    // Input
    private TMP_InputField _inputUserName;
    private string         _name;
    // Internals
    private bool           _receivedResult;
    #endregion

    #region System Methods
    private void Awake()
    {
        Transform panel = this.transform.FindChild("Panel");
        if (panel != null) {
            _panel = panel.gameObject;
        }
        Transform background = this.transform.FindChild("Background");
        if (background != null) {
            _background = background.gameObject;
        }
        // The waiting circle is under Background, so it stays visible while Panel is hidden during
        // registration.
        Transform waitingCircle = this.transform.FindChild("Background/Waiting Circle");
        if (waitingCircle != null) {
            _waitingCircle = waitingCircle.gameObject;
        }
        Transform input = this.transform.FindChild("Panel/Input");
        if (input != null) {
            _inputUserName = input.GetComponent<TMP_InputField>();
            if(_inputUserName != null) {
                _inputUserName.keyboardType = TouchScreenKeyboardType.EmailAddress;
            }
        }
        InitializeDefaultUserName();
    }
    #endregion

    #region Public Methods
    public void OnValueChanged(string str)
    {
        _name = str;
        if (_inputUserName != null) {
            _inputUserName.text = str;
        }
    }
    public void RegisterUserID()
    {
        // A null or empty name sends nothing and leaves the panel open.
        if (string.IsNullOrEmpty(_name)) {
            return;
        }
        // The request goes out before the coroutine starts; if _receivedResult was not reset by
        // ShowPanel, the wait loop ends at once.
        CoreManager.Instance.RegisterInitialUserName(_name, OnEndRegister);
        StartCoroutine(RegisterProcess());
    }
    public void RandomizeUserID()
    {
        if (_defaultUserNames == null) {
            return;
        }
        // The integer overload of Random.Range excludes its upper bound, so with 3 keys the index
        // is 0, 1 or 2.
        string randomKey = _defaultUserNames[Random.Range(0, _defaultUserNames.Count)];
        GameDataEditor.GDEDefaultUserNameData data = new GameDataEditor.GDEDefaultUserNameData(randomKey);
        if (data == null) {
            return;
        }
        _name = data.name;
        if (_inputUserName != null) {
            _inputUserName.text = _name;
        }
    }
    public void ShowPanel()
    {
        if (_panel != null) {
            _panel.SetActive(true);
        }
        if (_background != null) {
            _background.SetActive(true);
        }
        if (_waitingCircle != null) {
            _waitingCircle.SetActive(false);
        }
        _receivedResult = false;
    }
    #endregion

    #region Private Methods
    private void InitializeDefaultUserName()
    {
        _defaultUserNames = new List<string>();
        // The out argument replaces the list created above with the keys the data manager returns
        // for the DefaultUserName schema.
        GameDataEditor.GDEDataManager.GetAllDataKeysBySchema("DefaultUserName", out _defaultUserNames);
    }
    private void HidePanel()
    {
        if (_panel != null) {
            _panel.SetActive(false);
        }
        if (_background != null) {
            _background.SetActive(false);
        }
        if (_waitingCircle != null) {
            _waitingCircle.SetActive(false);
        }
    }
    // DELEGATES
    private void OnEndRegister(string text)
    {
        // Result back.
        _receivedResult = true;
        // Setting _receivedResult above ends the wait loop in RegisterProcess on its next frame.
        CoreManager.Instance.MarkRegisteredUserName();
    }
    // COROUTINES
    private IEnumerator RegisterProcess()
    {
        if (_panel != null) {
            _panel.SetActive(false);
        }
        if (_waitingCircle != null) {
            _waitingCircle.SetActive(true);
        }
        float timeElapsed = 0f;
        // Checks once per frame until the callback arrives or 10 seconds of frame time pass; both
        // outcomes continue the same way below.
        while (_receivedResult == false && timeElapsed < 10f) {
            timeElapsed += Time.deltaTime;
            yield return null;
        }
        HidePanel();
        Common.UserBehaviourCheckType type = Common.UserBehaviourCheckType.Tutorial_Lobby_Ready;
        // The lobby tutorial is shown only while its behaviour check is not yet done.
        if (CoreManager.Instance.IsDoneUserBehaviour(type) == false) {
            UIManager.Instance.ShowTutorial(type, false, 0f);
        }
    }
    #endregion
}
