/*
 * UI button that requests the player's basic weapon and mirrors its state. A pointer press queues
 * an input event unless the weapon is already active; activation and deactivation events set the
 * active flag and fire animator triggers, and a vehicle selection swaps the icon for that
 * vehicle's skill icon. Listeners are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BasicWeaponButton : MonoBehaviour, IPointerDownHandler
{
    private Image _icon = null;
    private Animator _animator = null;

    private bool _activated = false;

    void Awake()
    {
        // Child paths are fixed; if either is missing its field stays null and the matching
        // updates are skipped.
        Transform animator_tr = transform.FindChild("Button");
        if (animator_tr != null)
        {
            _animator = animator_tr.GetComponent<Animator>();
        }
        Transform icon_tr = transform.FindChild("Button/Icon");
        if (icon_tr != null)
        {
            _icon = icon_tr.GetComponent<Image>();
        }
    }

    void Start()
    {
        _activated = false;

        EventManager.Instance.AddListener<EvntGameSelectVehicle>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerActivateBasicWeapon>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerDeactivateBasicWeapon>(OnEvent);
    }

    void OnDestroy()
    {
        // The manager can already be gone during teardown, so removal runs only when it exists.
        EventManager em = EventManager.Instance;
        if (em != null)
        {
            em.RemoveListener<EvntGameSelectVehicle>(OnEvent);
            em.RemoveListener<EvntPlayerActivateBasicWeapon>(OnEvent);
            em.RemoveListener<EvntPlayerDeactivateBasicWeapon>(OnEvent);
        }
    }

    void Update()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The flag changes only through the player events, not on press, so several presses before
        // a reply each queue a request.
        if (!_activated)
        {
            ActivateWeapon();
        }
    }

    void ActivateWeapon()
    {
        EvntInputBasciWeapon basic_weapon_evnt = EventManager.Instance.GetEvent<EvntInputBasciWeapon>();
        if (basic_weapon_evnt != null)
        {
            EventManager.Instance.QueueEvent(basic_weapon_evnt);
        }
    }

    void OnEvent(EvntGameSelectVehicle e)
    {
        if (e.Vehicle == null)
        {
            return;
        }

        if (_icon == null)
        {
            return;
        }

        PlayerVehicleController pvc = e.Vehicle.GetComponent<PlayerVehicleController>();
        if (pvc == null)
        {
            return;
        }

        int sprite_key = pvc.VehicleData.skill_icon_index;
        _icon.sprite = ResourceManager.Instance.GetVehicleSkillIcon(sprite_key);
        
    }

    void OnEvent(EvntPlayerActivateBasicWeapon e)
    {
        // A failed activation leaves the flag false, so the button accepts another press.
        _activated = e.Success;

        if (_animator != null)
        {
            if (e.Success)
            {
                _animator.SetTrigger("Success Activate");
            }
            else
            {
                _animator.SetTrigger("Failure Activate");
            }
        }
    }

    void OnEvent(EvntPlayerDeactivateBasicWeapon e)
    {
        _activated = false;

        if (_animator != null)
        {
            _animator.SetTrigger("Deactivate");
        }
    }
}
