/*
 * Shows off-screen indicators for Like and Star map items. Each item-created event takes a
 * "Navigation_Entry" object from the pool, fills in the target's identifier, type and world
 * position, and tracks it in a list. The entry's callback removes it from that list when it goes
 * back to the pool. On game over, every tracked entry is returned and the list is emptied.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base In-Game Navigation Class.
/// </summary>
public class InGameNavigation : MonoBehaviour
{
    #region In-Game Navigation's properties

    /// <summary>
    /// The collection of indicators which invisible map objects have.
    /// </summary>
    private List<GameObject> _indicators;

    #endregion

    #region Monobehavior methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        _indicators = new List<GameObject>();

        // Add event listener.

        EventManager.Instance.AddListener<EvntGameCreatedMapItem>(OnEvent);
        // Each registration binds to the OnEvent overload that matches its event type.
        EventManager.Instance.AddListener<EvntGameOver>(OnEvent);
    }

    #endregion

    #region Off-Screen Indicator's methods

    /// <summary>
    /// Creates the indicator.
    /// </summary>
    /// <param name="identifier">Identifier.</param>
    /// <param name="type">Type.</param>
    /// <param name="position">Position.</param>
    private void CreateIndicator(int identifier, Common.OffScreenIndicatorType type, Vector3 position)
    {
        if (_indicators == null)
        {
            return;
        }

        // Caps tracking at five indicators: with five held, Count 5 > 4, so the new item gets
        // none.
        if (_indicators.Count > 4)
        {
            return;
        }

        GameObject go = ObjectPoolManager.Instance.GetGameObject("Navigation_Entry");

        if (go == null)
        {
            return;
        }

        RectTransform rttr = go.transform as RectTransform;
        InGameNavigationEntry entry = go.GetComponent<InGameNavigationEntry>();

        if (rttr == null || entry == null)
        {
            Destroy(go);

            return;
        }

        entry.TargetID = identifier;
        entry.Type = type;
        entry.TargetPosition = position;
        // The entry runs this callback from OnReturnToObjectPool, so a picked-up item leaves the
        // list and frees a slot under the cap.
        entry.OnDestroyCallback = delegate { _indicators.Remove(go); };

        // Type must be set before this call, because OnUsed uses it to decide whether to listen
        // for pickup events.
        entry.OnUsed(transform);

        rttr.localScale = Vector3.one;

        if (_indicators != null)
        {
            _indicators.Add(go);
        }
    }

    #endregion

    #region Receive In Game Map Object's event methods

    /// <summary>
    /// Raises the event event.
    /// </summary>
    /// <param name="e">The e.</param>
    private void OnEvent(EvntGameCreatedMapItem e)
    {
        // Item types other than Like and Star get no indicator.
        switch (e.Type)
        {
            case Common.ItemType.Like:
                {
                    CreateIndicator(e.Identifier, Common.OffScreenIndicatorType.Like, e.Position);

                    break;
                }

            case Common.ItemType.Star:
                {
                    CreateIndicator(e.Identifier, Common.OffScreenIndicatorType.Star, e.Position);

                    break;
                }
        }
    }

    /// <summary>
    /// Raises the event event.
    /// </summary>
    /// <param name="e">The e.</param>
    private void OnEvent(EvntGameOver e)
    {
        if (_indicators == null)
        {
            return;
        }

        // Walking backwards keeps indices valid if the removal callback shrinks the list during
        // the loop. Clear then drops anything left, such as null slots.
        for (int i = _indicators.Count - 1; i >= 0; --i)
        {
            if (_indicators[i] != null)
            {
                ObjectPoolManager.Instance.ReturnGameObject(_indicators[i]);
            }
        }

        _indicators.Clear();
    }

    #endregion
}
