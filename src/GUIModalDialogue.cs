/*
 * Shows one modal question at a time over a background image that fades in, either with Yes/No
 * buttons or with a single OK button. The UI parts are found by child path in Awake. A show
 * request made while a dialogue is already visible is queued. CloseDialogue, which each of the
 * three buttons runs after the caller's action, hides the dialogue and then either shows the
 * oldest queued request or, when the queue is empty, hides the background.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIModalDialogue : MonoBehaviour
{
    private GameObject _background = null;
    private GameObject _dialogue = null;
    
    private GameObject _yesnoPanel = null;
    private GameObject _okPanel = null;
    private Image _imgBackground = null;

    private Button _btnYes = null;
    private Button _btnNo = null;
    private Button _btnOK = null;

    private TextMeshProUGUI _txtQuestion = null;

    private List<DialogueInfo> _dialogueQueue = null;
    
    /// <summary>
    /// Holds one queued request; IsOK picks which ShowDialogue overload replays it, and the yes/no
    /// path leaves it at its default false.
    /// </summary>
    private struct DialogueInfo
    {
        public string Message;
        public UnityAction YesAction;
        public UnityAction NoAction;
        public UnityAction OKAction;
        public bool IsOK;
    }

    #region Public Methods

    public GUIModalDialogue() { }

    #endregion   
    
    #region Private Methods

    private void Awake()
    {
        Transform background_tr = this.transform.FindChild("Background");
        if (background_tr != null)
        {
            this._background = background_tr.gameObject;
            this._imgBackground = this._background.GetComponent<Image>();            
        }

        this.InitializeDialogue();
    }

    public void ShowDialogue(string question, UnityAction yes_action, UnityAction no_action)
    {
        // A dialogue already on screen is not replaced: the request is stored and shown when the
        // current one closes. If _dialogue was never found, nothing is queued and the call goes
        // straight to display.
        if(this._dialogue != null && this._dialogue.activeSelf)
        {
            DialogueInfo info = new DialogueInfo()
            {
                Message = question,
                YesAction = yes_action,
                NoAction = no_action,
                OKAction = null
            };

            if(this._dialogueQueue != null)
            {
                this._dialogueQueue.Add(info);
            }

            return;            
        }        

        if (this._background != null)
        {
            this._background.SetActive(true);            
        }

        if(this._imgBackground != null)
        {
            // The background starts fully transparent and fades to opaque over 0.1 seconds of
            // scaled time, since ignoreTimeScale is false.
            this._imgBackground.canvasRenderer.SetAlpha(0f);
            this._imgBackground.CrossFadeAlpha(1f, 0.1f, false);
        }

        if (this._dialogue != null)
        {
            this._dialogue.SetActive(true);
        }

        if (this._okPanel != null)
        {
            this._okPanel.SetActive(false);
        }

        if (this._yesnoPanel != null)
        {
            this._yesnoPanel.SetActive(true);
        }

        if (this._btnYes != null)
        {
            // Old listeners are cleared so a reused button fires only this dialogue's action. The
            // caller's action is added before CloseDialogue, so it runs while the dialogue is
            // still active: a ShowDialogue made from inside the action is queued and then shown by
            // the close that follows.
            this._btnYes.onClick.RemoveAllListeners();
            this._btnYes.onClick.AddListener(yes_action);
            this._btnYes.onClick.AddListener(this.CloseDialogue);
        }

        if (this._btnNo != null)
        {
            this._btnNo.onClick.RemoveAllListeners();
            this._btnNo.onClick.AddListener(no_action);
            this._btnNo.onClick.AddListener(this.CloseDialogue);
        }

        if (this._txtQuestion != null)
        {
            this._txtQuestion.SetText(question);
        }

    }

    public void ShowDialogue(string question, UnityAction ok_action)
    {
        if (this._dialogue != null && this._dialogue.activeSelf)
        {
            DialogueInfo info = new DialogueInfo()
            {
                Message = question,
                YesAction = null,
                NoAction = null,
                OKAction = ok_action,
                IsOK = true
            };

            if (this._dialogueQueue != null)
            {
                this._dialogueQueue.Add(info);
            }

            return;
        }

        if (this._background != null)
        {
            this._background.SetActive(true);
        }

        if (this._imgBackground != null)
        {
            this._imgBackground.canvasRenderer.SetAlpha(0f);
            this._imgBackground.CrossFadeAlpha(1f, 0.1f, false);
        }

        if (this._dialogue != null)
        {
            this._dialogue.SetActive(true);
        }

        if (this._yesnoPanel != null)
        {
            this._yesnoPanel.SetActive(false);
        }

        if (this._okPanel != null)
        {
            this._okPanel.SetActive(true);
        }

        // Same listener order as the yes/no buttons: the OK action runs first, then the close.
        if (this._btnOK != null)
        {
            this._btnOK.onClick.RemoveAllListeners();
            this._btnOK.onClick.AddListener(ok_action);            
            this._btnOK.onClick.AddListener(this.CloseDialogue);
        }

        if (this._txtQuestion != null)
        {
            this._txtQuestion.SetText(question);
        }

    }

    public void CloseDialogue()
    {        
        // The dialogue is hidden before the queue is read, so the ShowDialogue call below sees it
        // inactive and displays the next request instead of queuing it again.
        if (this._dialogue != null)
        {
            this._dialogue.SetActive(false);
        }
        
        if(this._dialogueQueue != null && this._dialogueQueue.Count > 0)
        {
            // Requests leave in arrival order: with A shown and B, C queued, closing A shows B and
            // leaves C waiting.
            DialogueInfo info = this._dialogueQueue[0];
            this._dialogueQueue.RemoveAt(0);

            if(info.IsOK)
            {
                this.ShowDialogue(info.Message, info.OKAction);
            }
            else
            {
                this.ShowDialogue(info.Message, info.YesAction, info.NoAction);
            }
        }
        else
        {
            // The background stays up between queued dialogues and is hidden only when the queue
            // is empty.
            if (this._background != null)
            {
                this._background.SetActive(false);
            }
        }        
    }

    /// <summary>
    /// True only while the dialogue object exists and is active in itself; whether its parents are
    /// active is not checked.
    /// </summary>
    public bool IsOpenedDialogue()
    {
        return (this._dialogue != null && this._dialogue.activeSelf);
    }

    private void InitializeDialogue()
    {
        // 대화창 큐 준비하기
        this._dialogueQueue = new List<DialogueInfo>();

        // 대화창 UI 오브젝트 찾기
        Transform dlg_tr = this.transform.FindChild("Dialogue");
        if(dlg_tr != null)
        {
            this._dialogue = dlg_tr.gameObject;
        }

        // Children are looked up by path under this object; any that is missing leaves its field
        // null, and the show and close methods skip null parts.
        Transform yesno_panel_tr = this.transform.FindChild("Dialogue/YesNo Panel");
        if(yesno_panel_tr != null)
        {
            this._yesnoPanel = yesno_panel_tr.gameObject;
        }

        Transform btn_yes_tr = this.transform.FindChild("Dialogue/YesNo Panel/YES");
        if (btn_yes_tr != null)
        {
            this._btnYes = btn_yes_tr.GetComponent<Button>();
        }

        Transform btn_no_tr = this.transform.FindChild("Dialogue/YesNo Panel/NO");
        if (btn_no_tr != null)
        {
            this._btnNo = btn_no_tr.GetComponent<Button>();
        }

        Transform ok_panel_tr = this.transform.FindChild("Dialogue/OK Panel");
        if (ok_panel_tr != null)
        {
            this._okPanel = ok_panel_tr.gameObject;
        }

        Transform btn_ok_tr = this.transform.FindChild("Dialogue/OK Panel/OK");
        if (btn_ok_tr != null)
        {
            this._btnOK = btn_ok_tr.GetComponent<Button>();
        }

        Transform question_tr = this.transform.FindChild("Dialogue/Question");
        if(question_tr != null)
        {
            this._txtQuestion = question_tr.GetComponent<TextMeshProUGUI>();
        }
    }


    #endregion
}
