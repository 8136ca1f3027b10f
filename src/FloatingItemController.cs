/*
 * Runs a map pickup. It spins in place and announces its creation when the object pool hands it
 * out. On a trigger contact it announces that it was obtained, plays a pickup sound and returns
 * itself to the pool. Both announcements are queued through EventManager and carry Identifier and
 * ItemType.
 */
using UnityEngine;

public class FloatingItemController : ObjectPoolEntry
{
    public GameDataEditor.GDEMapItemData MapItemData;
    public Common.ItemType ItemType;
    [HideInInspector] public int Identifier;

    void Update()
    {
        // Spins 60 degrees per second about its own up axis, scaled by Time.deltaTime so the speed
        // holds at any frame rate.
        _transform.RotateAround(_transform.position, _transform.up, Time.deltaTime * 60.0f);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (_transform == null)
            return;

        // The obtain event is queued before the object goes back to the pool, so its position is
        // read from the live transform.
        SendObtainEvent();

        // Sound.
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("GUI_Ingame_MapItem_Obtaining");

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }

	public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        SendCreationEvent();
    }

    void SendCreationEvent()
    {
        if (_transform == null)
            return;

        EvntGameCreatedMapItem evnt = EventManager.Instance.GetEvent<EvntGameCreatedMapItem>();
        if (evnt == null)
            return;

        evnt.Identifier = Identifier;
        evnt.Type = ItemType;
        evnt.Position = _transform.position;
        EventManager.Instance.QueueEvent(evnt);
    }

    protected virtual void SendObtainEvent()
    {
        EvntGameGetMapItem evnt = EventManager.Instance.GetEvent<EvntGameGetMapItem>();
        // When GetEvent yields null nothing is queued, but OnTriggerEnter still plays the sound
        // and returns the pickup.
        if (evnt == null)
            return;

        evnt.Identifier = Identifier;
        evnt.Type = ItemType;
        evnt.Data = MapItemData;
        evnt.Position = _transform.position;
        EventManager.Instance.QueueEvent(evnt);
    }
}
