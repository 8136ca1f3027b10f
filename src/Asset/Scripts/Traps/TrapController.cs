/*
 * Base trap component that loads its record from DataKey once in Awake; subclasses read _trapData
 * slots in OnUsed.
 */
using UnityEngine;
using GameDataEditor;

/// <summary>
/// 트랩 데이터를 캐싱하는 스크립트
/// </summary>
public class TrapController : ObjectPoolEntry 
{
    public string DataKey;

    protected GDETrapData _trapData;
    
    // ------------------------------------------------------------------------------------------ //
    
    protected override void Awake()
    {
        base.Awake();

        _trapData = new GDETrapData(DataKey);
    }
}
