/*
 * Shows a countdown badge that floats above the player's vehicle while an arrest is in progress.
 * Arrest events turn it on with a three-second timer. Cancel, arrest or a completed return to the
 * lobby hide it again. Each frame, Update counts the timer down into the label, and LateUpdate
 * then moves the badge to the vehicle's projected position on the 3D canvas. Both per-frame
 * methods do nothing while the _activated flag is false.
 */
using UnityEngine;

public class GUIArrestIndicator : MonoBehaviour
{
    //===============================================================
    // Constants
    //===============================================================
    #region Constants

    readonly Vector2 _kOffset = new Vector2(0.0f, 100.0f);

    #endregion Constants

    //===============================================================
    // Fields
    //===============================================================
    #region Private Fields

    private RectTransform _rttr;

    private GameObject _indicator;
    private TMPro.TextMeshProUGUI _txtCounter;

    private bool _activated;
    private float _arrestTimer;

    #endregion Private Fields

    //===============================================================
    // Unity
    //===============================================================
    #region Unity Has

    private void Awake()
    {
        // The cast yields null when this object has no RectTransform, and LateUpdate then never
        // moves the badge.
        this._rttr = this.transform as RectTransform;

        Transform tr_indicator = transform.FindChild("Indicator");
        if (tr_indicator != null)
        {
            this._indicator = tr_indicator.gameObject;
        }
        // The counter is found by its path under Indicator; if it is missing, Update returns
        // before the timer is ever decremented.
        Transform tr_counter = transform.FindChild("Indicator/Counter");
        if (tr_counter != null)
        {
            this._txtCounter = tr_counter.GetComponent<TMPro.TextMeshProUGUI>();
        }

        EventManager.Instance.AddListener<EvntGameArresting>(OnEvent);
        EventManager.Instance.AddListener<EvntGameReturnToLobbyProcess>(OnEvent);
    }

    private void Start()
    {
        if (this._indicator != null)
        {
            // The badge starts hidden, and only the Start phase of an arrest event shows it.
            this._indicator.SetActive(false);
        }
    }

    private void Update()
    {
        if (this._activated == false)
        {
            return;
        }

        if (this._txtCounter == null)
        {
            return;
        }

        // Scaled time is used, so the countdown halts while Time.timeScale is zero.
        this._arrestTimer -= Time.deltaTime;
        // Below one second the value is shown with one decimal (0.4 reads "0.4") and clamped so it
        // never drops under 0; at one second or more it is rounded up, so 2.3 reads "3".
        if (this._arrestTimer < 1.0f)
        {
            float count = Mathf.Max(0.0f, this._arrestTimer);
            this._txtCounter.SetText("{0:1}", count);
        }
        else
        {
            int count = Mathf.Max(0, Mathf.CeilToInt(this._arrestTimer));
            this._txtCounter.SetText(count.ToString());
        }
    }

    private void LateUpdate()
    {
        if (this._activated == false)
        {
            return;
        }
        if (this._rttr == null)
        {
            return;
        }

        RectTransform rttr_canvas = UIManager.Instance.RttrCanvas3D;
        if (rttr_canvas == null)
        {
            return;
        }

        Vector3 world_position = GameManager.Instance.GetVehiclePosition();
        // The vehicle's world position is projected with the main camera and then mapped into the
        // canvas rectangle's local space; passing a null camera is the form used for a
        // screen-space overlay canvas.
        Vector2 view_pos = RectTransformUtility.WorldToScreenPoint(Camera.main, world_position);
        
        Vector2 local_position;
        // When the point cannot be mapped onto the canvas plane, the badge keeps its last
        // position.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rttr_canvas, view_pos, null, out local_position) == false)
        {
            return;
        }

        // The constant offset lifts the badge 100 units above the projected vehicle point.
        this._rttr.localPosition = local_position + this._kOffset;
    }

    #endregion Unity Has

    //===============================================================
    // Events
    //===============================================================
    #region Events

    // 도주중 이벤트
    private void OnEvent(EvntGameArresting e)
    {
        switch (e.Phase)
        {
            case EvntGameArresting.PhaseType.Start:
                {
                    this._activated = true;
                    // Each Start restarts the countdown at three seconds, while Cancel and
                    // Arrested only hide the badge and leave the timer wherever it stopped.
                    this._arrestTimer = 3.0f;
                    
                    if (this._indicator != null)
                    {
                        this._indicator.SetActive(true);
                    }
                }
                break;
            case EvntGameArresting.PhaseType.Cancel:
                {
                    this._activated = false;
                    
                    if (this._indicator != null)
                    {
                        this._indicator.SetActive(false);
                    }
                }
                break;
            case EvntGameArresting.PhaseType.Arrested:
                {
                    this._activated = false;

                    if (this._indicator != null)
                    {
                        this._indicator.SetActive(false);
                    }
                }
                break;
        }
    }
    
    private void OnEvent(EvntGameReturnToLobbyProcess e)
    {
        // Only the Done phase hides the badge; earlier phases of the lobby return leave it as it
        // is.
        if (e.Phase == EvntGameReturnToLobbyProcess.PhaseType.Done)
        {
            this._activated = false;

            if (this._indicator != null)
            {
                this._indicator.SetActive(false);
            }
        }
    }

    #endregion Events
}
