using UnityEngine;

/// <summary>
/// 로비 차량 모델의 스킬 연출 효과. 연출이 시작되면 자기 파티클들을 켜고, 끝나면 끈다.
/// </summary>
public class LobbyModelEffect : MonoBehaviour
{
    private ParticleSystem[] _particles;

    void Awake()
    {
        _particles = GetComponentsInChildren<ParticleSystem>(true);
    }

    public void StartCalculation()
    {
        for (int i = 0; i < _particles.Length; ++i)
        {
            _particles[i].Play();
        }
    }

    public void StopCalculation()
    {
        for (int i = 0; i < _particles.Length; ++i)
        {
            _particles[i].Stop();
        }
    }
}
