/*
 * Pooled delivery reward that animates through phases. Activate sets it slowly spinning and
 * bobbing. Pick spins it faster and starts coroutines that raise it 2 units and grow it by 0.5 on
 * each axis. Consume paints every material slot with the picked-reward material, then sinks it to
 * local height 0 while rotating it upright and shrinking it back to scale 1. OnUsed restores the
 * materials captured in Awake, and OnAppear is true from Pick until the rise ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeliveryReward : ObjectPoolEntry
{
    protected enum Phase
    {
        None,
        Activated,
        Picked,
    }

    private bool _appear;

    protected Renderer[] _renderers;
    /// <summary>
    /// Holds one material array per renderer, in the same order as _renderers, so OnUsed can undo
    /// Consume's material swap.
    /// </summary>
    protected List<Material[]> _originalMaterials;

    protected Phase _phase;

	private Vector3 _originalScale;

    private readonly float _kActivatedRotationSpeed = 20.0f;
    private readonly float _kPickedRotationSpeed = 60.0f;
	protected readonly float _kRewardRecoverRotationSpeed = 180.0f;

    public bool OnAppear
    {
        get
        {
            return _appear;
        }
    }
    
    protected override void Awake()
    {
        base.Awake();

        _originalMaterials = new List<Material[]>();

        // Without a "Mesh" child, _renderers stays null and every material step is skipped.
        Transform meshTransform = _transform.FindChild("Mesh");
        if (meshTransform != null)
        {
            _renderers = meshTransform.GetComponentsInChildren<Renderer>();

            int count = _renderers.Length;
            for (int i = 0; i < count; ++i)
                _originalMaterials.Add(_renderers[i].materials);
        }
    }

    protected virtual void Update()
    {
        if (_transform == null)
            return;

        switch (_phase)
        {
            case Phase.Activated:
                float val = Time.deltaTime * _kActivatedRotationSpeed;
                _transform.RotateAround(_transform.position, _transform.up, val);
                Vector3 pos = _transform.localPosition;
                // PingPong sets local y directly, moving between 0 and 0.8 at 0.2 units per
                // second: 4 s up, 4 s down.
                pos.y = Mathf.PingPong(Time.time * 0.2f, 0.8f);
                _transform.localPosition = pos;
                break;

            case Phase.Picked:
                float val2 = Time.deltaTime * _kPickedRotationSpeed;
                _transform.RotateAround(_transform.position, _transform.up, val2);
                break;
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // 1. Reset Material
        if (_renderers != null && _originalMaterials != null)
        {
            for (int i = 0; i < _renderers.Length; ++i)
            {
                // Note] NormalDelivery 등에서 _renderers.Length보다 _orignalMaterials.Count가 적었다.
                if (_originalMaterials.Count <= i)
                        break;

                _renderers[i].materials = _originalMaterials[i];
            }
        }

        _appear = false;
    }

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        _phase = Phase.None;
    }
    
    // External Call
    public void Activate()
    {
        _phase = Phase.Activated;
    }

    public void Pick()
    {
        _phase = Phase.Picked;
        _appear = true;

        // Stops the sink and shrink coroutines so opposite movements never run together.
        StopAllCoroutines();
        StartCoroutine(FloatingProcess());
        StartCoroutine(ScaleUpProcess());
    }

    public void Consume()
    {
        _phase = Phase.None;

        if (_renderers == null)
            return;

        for (int i = 0; i < _renderers.Length; ++i)
        {
            Material[] mats = _renderers[i].materials;
            for (int j = 0; j < mats.Length; ++j)
                mats[j] = ResourceManager.Instance.PickedRewardMaterial;

            _renderers[i].materials = mats;
        }

        StopAllCoroutines();
        StartCoroutine(SinkProcess());
        StartCoroutine(RecoverScaleProcess());
    }

    // Actions
    // Note] 코루틴끼리 서로 서로 배타적이라 가정. "Floating과 Sinking이 같이 실행되지 않는다."
    private IEnumerator FloatingProcess()
    {
        if (_transform == null)
            yield break;

        float remainDistance = 2.0f;
        while (remainDistance > 0.0f)
        {
            float amount = 2.0f * Time.deltaTime;
            float prevRemainDistance = remainDistance;
            remainDistance -= amount;
            // Clamps the last step so the total rise is exactly 2 units: with 0.01 left and a
            // 0.033 step, it moves only 0.01.
            amount = Mathf.Min(prevRemainDistance, amount);

            _transform.localPosition += new Vector3(0.0f, amount, 0.0f); // 2 unit/sec

            yield return null;
        }

        _appear = false;
    }

    protected virtual IEnumerator SinkProcess()
    {
        if (_transform == null)
            yield break;

        float destination = 0.0f;

        // 회전 연출로 인해 transform.position.y를 추측하기 쉽지 않다. transform.localPosition을 사용하자.
        Vector3 pos = _transform.localPosition;
        // Falls at 8 units per second, never below 0 because of the Max clamp, then snaps exactly
        // to 0 once within 0.05.
        while (Mathf.Abs(_transform.localPosition.y - destination) > 0.05f)
        {
            pos = _transform.localPosition;
            float amount = 8.0f * Time.deltaTime;
            float y = Mathf.Max(pos.y - amount, destination);
            _transform.localPosition = new Vector3(pos.x, y, pos.z);

            // Rotate To Identity
            Quaternion fr = _transform.localRotation;
            Quaternion tr = Quaternion.identity;
            float ramount = _kRewardRecoverRotationSpeed * Time.deltaTime;
            _transform.localRotation = Quaternion.RotateTowards(fr, tr, ramount);

            yield return null;
        }

        _transform.localPosition = new Vector3(pos.x, destination, pos.z);
        _transform.localRotation = Quaternion.identity;
    }

    private IEnumerator ScaleUpProcess()
    {
        if (_transform == null)
            yield break;

        // Adds 0.5 to each axis at 1 unit per second, about half a second, e.g. scale 1 becomes
        // 1.5, with the final step clamped.
        float remainScale = 0.5f;
        while (remainScale > 0.0f)
        {
            float amount = 1.0f * Time.deltaTime;
            float prevScale = remainScale;
            remainScale -= amount;
            amount = Mathf.Min(prevScale, amount);
            _transform.localScale += new Vector3(amount, amount, amount);

            yield return null;
        }
    }

    protected virtual IEnumerator RecoverScaleProcess()
    {
        if (_transform == null)
            yield break;

        // Note] 진행 방향이 다르다! ScaleUpProcess 참조
		float finalScale = 1.0f;

        Vector3 scale = _transform.localScale;
        // Shrinks at 2 units per second toward 1, never below it. A scale already under 1 jumps
        // straight to 1 on the first frame.
        while (Mathf.Abs(scale.x - finalScale) > 0.05f)
        {
            scale = _transform.localScale;
            float amount = 2.0f * Time.deltaTime;
            float x = Mathf.Max(scale.x - amount, finalScale);
            float y = Mathf.Max(scale.y - amount, finalScale);
            float z = Mathf.Max(scale.z - amount, finalScale);

            _transform.localScale = new Vector3(x, y, z);

            yield return null;
        }

        _transform.localScale = new Vector3(finalScale, finalScale, finalScale);
    }
}
