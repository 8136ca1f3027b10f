/*
 * Drives the look of one studio equipment piece on top of the DeliveryReward behaviour it extends.
 * OnUsed loads the equipment record named by DataKey and applies that record's scale and yaw. The
 * highlight, pick and sink/scale routines all read that cached record and do nothing until it
 * exists. Highlight and StopHighlight toggle a rarity-coloured flashing effect through the
 * Highlighter added in Awake, and the shared _highlighting flag makes a pick skip its own glow
 * while flashing is on. OnStudioEquipped swaps every renderer material for 0.6 seconds and then
 * restores the stored originals.
 */
using UnityEngine;
using System.Collections;
using GameDataEditor;

/// <summary>
/// Asset/Scripts/Game 안 DeliveryReward.cs 상속 후 수정
/// StudioEquipment 본체
/// </summary>

public class StudioEquipment : DeliveryReward
{
    [HideInInspector]
    public string DataKey;

    private Animator        _animator;          // 애니메이터 컴포넌트 캐시
    private HighlightingSystem.Highlighter _highlighter;   // 반짝거림 효과 컴포넌트 캐시

    private GDEStudioEquipmentData _seqData;    // 게임 데이터 에디터 스튜디오 장비 데이터 캐시
    
    private bool _highlighting;                 // StudioEquipmentPickingMode에서 반짝이는 중?
    
    // ------------------------------------------------------------------------------------------ //
    
    protected override void Awake()
    {
        base.Awake();

        // Only a direct child named Mesh is searched; without it _animator stays null and
        // OnStudioPreview just skips its Enter trigger.
        Transform tf = transform.FindChild("Mesh");
        if (tf != null)
        {
            _animator = tf.GetComponent<Animator>();
        }

        _highlighter = gameObject.AddComponent<HighlightingSystem.Highlighter>();
    }

    // ------------------------------------------------------------------------------------------ //
    
    /// <summary>
    /// 스튜디오 인테리어 미리보기 상태일 때 연출
    /// </summary>
    public void OnStudioPreview()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("Enter");
        }

        // Highlight returns early until OnUsed has loaded _seqData, so a preview before OnUsed
        // only plays the animation.
        Highlight();
    }
    
    // ------------------------------------------------------------------------------------------ //

    /// <summary>
    /// 스튜디오 인테리어 배치 상태일 때 연출
    /// </summary>
    public void OnStudioEquipped()
    {
        StartCoroutine(StudioEquippedProcess());
    }
    
    // ------------------------------------------------------------------------------------------ //

    /// <summary>
    /// 스튜디오 인테리어 장비가 들어 올려진 경우 실행
    /// </summary>
    public void OnPicked()
    {
        StartCoroutine(StudioPickedProcess());
    }
    
    // ------------------------------------------------------------------------------------------ //
    
    /// <summary>
    /// 반짝거리기 시작
    /// </summary>
    public void Highlight()
    {
        if (_highlighting) return;
        if (_highlighter == null) return;
        if (_seqData == null) return;

        _highlighting = true;
        Common.StudioEquipmentType type = GameLogicUtility.ConvertToSEQType(_seqData.category);
        Common.Rarity rarity = GameLogicUtility.ConvertToRarity(_seqData.rarity);

        Common.FlashingInfo info;
        // Rarity picks the two flashing colours and the frequency; with no entry for the rarity no
        // flashing starts.
        if (!UIManager.Instance.GetFlashingInfo(rarity, out info)) return;
        
        Color flashingColor1 = info.FlashingColor1;
        Color flashingColor2 = info.FlashingColor2;
        float flashingFrequency = info.FlashingFrequency;

        _highlighter.FlashingOn(flashingColor1, flashingColor2, flashingFrequency);
        _highlighter.occluder = false;
        // Desks get seeThrough off and every other category gets it on; occluder is off while
        // flashing and back on after StopHighlight.
        _highlighter.seeThrough = (type.Equals(Common.StudioEquipmentType.Desk)) ? false : true;
    }
    
    // ------------------------------------------------------------------------------------------ //
    
    /// <summary>
    /// 반짝거리기 중지
    /// </summary>
    public void StopHighlight()
    {
        if (_highlighter == null) return;
        if (_seqData == null) return;

        _highlighting = false;
        Common.StudioEquipmentType type = GameLogicUtility.ConvertToSEQType(_seqData.category);

        _highlighter.FlashingOff();
        _highlighter.occluder = true;
        _highlighter.seeThrough = (type.Equals(Common.StudioEquipmentType.Desk)) ? false : true;
    }
    
    // ------------------------------------------------------------------------------------------ //
    
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // A fresh record is built from DataKey on every reuse, so a changed key takes effect here.
        _seqData = new GDEStudioEquipmentData(DataKey);
        
        // Scale is uniform on all three axes and rotation is a yaw in degrees about the up axis;
        // SinkProcess and RecoverScaleProcess ease back toward these same values.
        _transform.localScale = new Vector3(_seqData.scale, _seqData.scale, _seqData.scale);
        _transform.localRotation = Quaternion.AngleAxis(_seqData.rotation, Vector3.up);
        
        StopHighlight();
    }

    // ------------------------------------------------------------------------------------------ //
    
    protected override IEnumerator SinkProcess()
    {
        if (_transform == null) yield break;
        // Without a loaded record there is no target rotation, so the sink is skipped entirely.
        if (_seqData == null || string.IsNullOrEmpty(_seqData.Key)) yield break;

        // 목적지 = L_Anchor에서의 높이;
        float destination = 0.0f;    
        Vector3 pos = _transform.localPosition;

        // Lowers y by 8 units per second, clamped at 0 by Mathf.Max, while turning toward the
        // stored yaw. Example: from y = 2 at 60 frames per second each step is about 0.133, so it
        // settles in about 15 frames; a start below 0 snaps straight up to 0.
        while (Mathf.Abs(_transform.localPosition.y - destination) > 0.05f)
        {
            pos = _transform.localPosition;

            float amount = 8.0f * Time.deltaTime;
            float y = Mathf.Max(pos.y - amount, destination);
            _transform.localPosition = new Vector3(pos.x, y, pos.z);

            Quaternion fr = _transform.localRotation;
            Quaternion tr = Quaternion.AngleAxis(_seqData.rotation, Vector3.up);
            float ramount = _kRewardRecoverRotationSpeed * Time.deltaTime;
            _transform.localRotation = Quaternion.RotateTowards(fr, tr, ramount);

            yield return null;
        }

        // The loop can stop up to 0.05 away, so the exact height and yaw are written afterwards.
        _transform.localPosition = new Vector3(pos.x, destination, pos.z);
        _transform.localRotation = Quaternion.AngleAxis(_seqData.rotation, Vector3.up);
    }

    // ------------------------------------------------------------------------------------------ //
    
    protected override IEnumerator RecoverScaleProcess()
    {
        if (_transform == null) yield break;
        if (_seqData == null || string.IsNullOrEmpty(_seqData.Key)) yield break;

        float finalScale = _seqData.scale;
        Vector3 scale = _transform.localScale;

        // Only the x component is tested, so the loop ends when x is within 0.05 of the record
        // scale. Each axis drops by 2 per second toward it; for example, going from 1.5 to 1.0
        // takes 0.25 seconds.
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

    // ------------------------------------------------------------------------------------------ //
    
    /// <summary>
    /// 스튜디오 장비가 에디트 모드에서 들려진 경우 연출
    /// </summary>
    private IEnumerator StudioPickedProcess()
    {
        // A pick while the rarity flash is on shows nothing extra and leaves that flashing
        // untouched.
        if (_highlighting) yield break;
        if (_highlighter == null) yield break;
        if (_seqData == null) yield break;

        _highlighter.occluder = true;
        _highlighter.seeThrough = true;
        // Shows a steady glow in the picking colour from UIManager, holds it for 0.3 seconds, then
        // turns it off and restores the Desk-dependent seeThrough.
        _highlighter.ConstantOn(UIManager.Instance.StudioPickingColor, 0.15f);

        yield return new WaitForSeconds(0.3f);

        _highlighter.ConstantOff(0.1f);
        
        Common.StudioEquipmentType category = GameLogicUtility.ConvertToSEQType(_seqData.category);
        _highlighter.seeThrough = (category.Equals(Common.StudioEquipmentType.Desk)) ? false : true;
    }
    
    // ------------------------------------------------------------------------------------------ //
    
    /// <summary>
    /// 스튜디오 장비가 아파트 안에 배치된 경우 연출
    /// </summary>
    private IEnumerator StudioEquippedProcess()
    {
        if (_renderers == null)         yield break;
        if (_originalMaterials == null) yield break;

        for (int rid = 0; rid < _renderers.Length; ++rid)
        {
            // Renderer.materials hands back an array copy, so the slots are filled in that copy
            // and the array is assigned back for the swap to show.
            Material[] materials = _renderers[rid].materials;
            for (int mid = 0; mid < materials.Length; ++mid)
            {
                materials[mid] = ResourceManager.Instance.StudioEquippedMaterial;
            }
            _renderers[rid].materials = materials;
        }

        yield return new WaitForSeconds(0.6f);

        for (int rid = 0; rid < _renderers.Length; ++rid)
        {
            // Restoring goes by renderer index and stops at the first renderer with no stored
            // material set, leaving later renderers on the swapped material.
            if (_originalMaterials.Count <= rid) break;
            _renderers[rid].materials = _originalMaterials[rid];
        }
    }
}
