/*
 * Runs a vehicle's skill from a GDEBasicWeaponData record chosen by DataKey. Activate applies each
 * effect the record enables: a drift, a timed speed ratio sent through the vehicle's own
 * EventController, a global heal event, and a coroutine that fires every listed projectile in
 * volleys. Deactivate stops the volleys. LoadData caches the record and reloads it whenever
 * DataKey changes, and the Shield and SpeedModifier properties also read through it.
 */
using System.Collections;
using GameDataEditor;
using UnityEngine;

/// <summary>
/// 플레이어 차량의 스킬(기본 무기). 발동되면 GDEBasicWeaponData(DataKey) 대로
/// 투사체 발사(string_list_1, int_1 회, float_1 간격, float_2 속도, bool_1 후방), 드리프트(bool_2),
/// 가속(float_3 배율), 회복(int_2), 보호막(bool_3)을 한다.
/// </summary>
public class PlayerVehicleWeapon : MonoBehaviour
{
    public string DataKey;

    private GDEBasicWeaponData _data;
    private Transform _transform;
    private Transform _fireHole;
    private EventController _ec;
    private PlayerVehicleController _pvc;
    private bool _activated;

    public bool Shield
    {
        // False when no record loads.
        get { return LoadData() && _data.bool_3; }
    }

    public float SpeedModifier
    {
        // 0 when no record loads; otherwise the record's float_3 ratio.
        get { return LoadData() ? _data.float_3 : 0f; }
    }

    void Awake()
    {
        _transform = transform;
        // Projectiles start at the child named Weapon if there is one, otherwise at the vehicle
        // itself.
        _fireHole = _transform.FindChild("Weapon");
        _ec = GetComponent<EventController>();
        _pvc = GetComponent<PlayerVehicleController>();
    }

    public void Activate(float duration)
    {
        // Stops any earlier volley first, so a reactivation restarts firing instead of running two
        // coroutines.
        StopAllCoroutines();
        // Set before the data check, so the flag stays on even when no record loads, until
        // Deactivate clears it.
        _activated = true;

        if (!LoadData())
        {
            return;
        }

        if (_data.bool_2 && _pvc != null)
        {
            _pvc.ActivateDrift(duration);
        }

        if (_data.float_3 > 0f)
        {
            // The same duration bounds the speed change, through the Time disappear type.
            SendSpeedModificationEvent(duration, _data.float_3);
        }

        if (_data.int_2 > 0)
        {
            EvntPlayerHeal e = EventManager.Instance.GetEvent<EvntPlayerHeal>();
            e.Amount = _data.int_2;
            EventManager.Instance.QueueEvent(e);
        }

        // Volleys start only when the record lists at least one projectile key.
        if (_data.string_list_1 != null && _data.string_list_1.Count > 0)
        {
            StartCoroutine(FireProcess());
        }
    }

    public void Deactivate()
    {
        _activated = false;
        StopAllCoroutines();
    }

    bool LoadData()
    {
        if (string.IsNullOrEmpty(DataKey))
        {
            return false;
        }

        // Reloads when nothing is cached yet or DataKey no longer matches the cached record.
        if (_data == null || _data.Key != DataKey)
        {
            _data = new GDEBasicWeaponData(DataKey);
        }

        // A record whose Key is empty counts as not loaded.
        return !string.IsNullOrEmpty(_data.Key);
    }

    IEnumerator FireProcess()
    {
        // There is at least one volley even if int_1 is zero or negative. With int_1 3 and float_1
        // 0.5, volleys go out at 0, 0.5 and 1.0 s.
        int count = Mathf.Max(1, _data.int_1);
        // _activated ends the loop early once Deactivate clears it.
        for (int i = 0; i < count && _activated; ++i)
        {
            for (int k = 0; k < _data.string_list_1.Count; ++k)
            {
                Fire(_data.string_list_1[k]);
            }

            yield return new WaitForSeconds(_data.float_1);
        }
    }

    // 한 발이 split_count 갈래로, split_angle 간격의 부채꼴로 나간다.
    void Fire(string projectile_key)
    {
        GDEProjectileData prj_data = new GDEProjectileData(projectile_key);
        if (string.IsNullOrEmpty(prj_data.prefab_name))
        {
            return;
        }

        // bool_1 fires away from the vehicle's back instead of its front.
        Vector3 direction = _data.bool_1 ? -_transform.forward : _transform.forward;
        int split = Mathf.Max(1, prj_data.split_count);
        for (int i = 0; i < split; ++i)
        {
            // Offsets are centred on the facing. With split_count 3 and split_angle 15, i = 0, 1,
            // 2 give -15, 0 and +15 degrees; with 2 they give -7.5 and +7.5.
            float angle = (i - (split - 1) * 0.5f) * prj_data.split_angle;
            Fire(prj_data, Quaternion.Euler(0f, angle, 0f) * direction);
        }
    }

    void Fire(GDEProjectileData prj_data, Vector3 direction)
    {
        GameObject obj = ObjectPoolManager.Instance.GetGameObject(prj_data.prefab_name);
        if (obj == null)
        {
            return;
        }

        ProjectileController projectile = obj.GetComponent<ProjectileController>();
        if (projectile == null)
        {
            // An object without a ProjectileController goes straight back to the pool.
            ObjectPoolManager.Instance.ReturnGameObject(obj);
            return;
        }

        Transform origin = (_fireHole != null) ? _fireHole : _transform;
        obj.transform.position = origin.position;
        obj.transform.rotation = Quaternion.LookRotation(direction);

        // Assigned before OnUsed, so HCMissile and HCStrayBullet keep this record, since they load
        // their own DataKey only when PrjData is null.
        projectile.PrjData = prj_data;
        projectile.Owner = gameObject;
        // The direction has unit length, because rotation keeps the length of the forward vector,
        // so float_2 is the speed.
        projectile.Velocity = direction * _data.float_2;
        projectile.OnUsed(GameManager.Instance.ParentProjectiles);
    }

    void SendSpeedModificationEvent(float duration, float ratio)
    {
        // Without an EventController the speed change is skipped.
        if (_ec == null)
        {
            return;
        }

        Common.VehicleModInfo info = new Common.VehicleModInfo();
        info.DisappearType = Common.VehicleModInfo.EDisappearType.Time;
        info.Duration = duration;
        info.SpeedType = Common.VehicleModInfo.ModificationType.Ratio;
        info.SpeedValue = ratio;

        // Goes through this vehicle's EventController rather than the global EventManager.
        EvntInternalModifyVehicleSpeed e = _ec.GetEvent<EvntInternalModifyVehicleSpeed>();
        e.Info = info;
        _ec.Raise(e);
    }
}
