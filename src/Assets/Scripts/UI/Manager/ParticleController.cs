/*
 * A pooled effect that restarts all of its child particle systems each time it is taken from the
 * pool. It returns itself either after Duration through AssignLifespan, or once none of its
 * systems is still playing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 풀에서 꺼낸 이펙트: 파티클을 재생하고, 재생이 끝나면(OnEndPlay) 또는 Duration 뒤에(FixedDuration) 풀로 돌아간다.
/// </summary>
public class ParticleController : ObjectPoolEntry
{
    public enum EDestroyType
    {
        OnEndPlay,
        FixedDuration
    }

    public EDestroyType DestroyType = EDestroyType.OnEndPlay;
    public float Duration;

    private ParticleSystem[] _particles;

    protected override void Awake()
    {
        base.Awake();

        // Inactive children are included, so systems switched off in the prefab are still played
        // and watched.
        _particles = GetComponentsInChildren<ParticleSystem>(true);
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        for (int i = 0; i < _particles.Length; ++i)
        {
            _particles[i].Play();
        }

        // Stops any watcher left from a previous use before choosing a mode, so a reused object
        // never runs two at once.
        StopCoroutine("EndPlayProcess");
        if (DestroyType == EDestroyType.FixedDuration)
        {
            AssignLifespan(Duration);
        }
        else
        {
            StartCoroutine("EndPlayProcess");
        }
    }

    private IEnumerator EndPlayProcess()
    {
        // Yields once before the first check, then polls every frame until no system is playing.
        yield return null;

        while (IsPlaying())
        {
            yield return null;
        }

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }

    private bool IsPlaying()
    {
        for (int i = 0; i < _particles.Length; ++i)
        {
            // Destroyed systems are skipped, and an empty array counts as finished, so such an
            // effect returns after one frame.
            if (_particles[i] != null && _particles[i].isPlaying)
            {
                return true;
            }
        }
        return false;
    }
}
