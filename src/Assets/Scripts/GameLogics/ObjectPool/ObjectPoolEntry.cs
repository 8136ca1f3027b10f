using UnityEngine;
using System.Collections;

/// <summary>
/// ObjectPoolManager 가 재사용하는 오브젝트의 기반.
/// </summary>
public class ObjectPoolEntry : MonoBehaviour
{
    protected EventController _ec;
    protected Transform _transform;

    protected virtual void Awake()
    {
        _ec = GetComponent<EventController>();
        _transform = transform;
    }

    /// <summary>
    /// 풀에서 꺼내져 parent 아래에 놓일 때
    /// </summary>
    public virtual void OnUsed(Transform parent)
    {
        if (parent != null)
        {
            transform.SetParent(parent);
        }

        if (_ec != null)
        {
            _ec.Raise(_ec.GetEvent<EvntInternalOnUsed>());
        }
    }

    /// <summary>
    /// 풀로 돌아갈 때
    /// </summary>
    public virtual void OnReturnToObjectPool()
    {
        StopCoroutine("LifespanProcess");

        if (_ec != null)
        {
            _ec.Raise(_ec.GetEvent<EvntInternalOnReturnToObjectPool>());
        }
    }

    /// <summary>
    /// lifespan 초 뒤에 풀로 돌려 보낸다.
    /// </summary>
    protected void AssignLifespan(float lifespan)
    {
        StopCoroutine("LifespanProcess");
        StartCoroutine("LifespanProcess", lifespan);
    }

    private IEnumerator LifespanProcess(float lifespan)
    {
        yield return new WaitForSeconds(lifespan);

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }
}
