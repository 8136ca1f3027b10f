using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;


/// <summary>
/// Drives one grinder back and forth between two edges 7 units either side of its default local x.
/// It pauses StayTime at each edge and spins the whole time. It does nothing until Activate gets
/// non-null data.
/// </summary>
public class JYGrinderChildController : MonoBehaviour
{
    float _kMoveSpeed = 0;
    float _kAcceleration = 0;
    float _kStayTime = 0;

    Transform   _grinder = null;
    Vector3[]   _edge = null; // -7 ~ 7 , [0] : -7 , [1] : 7
    private Vector3 _defaultGrinderPosition;

    bool        _activated = false;

    bool        _moving = false; // 움직이는 상황인지 

    int         _targetIndex = 0; // 0 : -7 , 1 : 7
    float       _currentAcceleration = 0;
    float       _stayTimer = 0;
    readonly float   _kRotationSpeed = 10;
    readonly float _KMinimumRotationSpeed = 180;

    void Awake()
    {
        _grinder = transform.FindChild("Grinder");
        _edge = new Vector3[2];

        // RandomizeGrinderPosition()에서 위치를 새로 설정하므로 
        // 랜덤화 전에 초기 위치를 저장해 놓는다.
        _defaultGrinderPosition = _grinder.localPosition;
    }
	
	void Update()
    {
        if(!_activated)
        {
            return;
        }

        if(_moving)
        {
            // 이동 중인 상황이면 마지막 edge에서 목표 edge로 이동
            MoveToEdge();
        }
        else
        {
            // 이동 중이 아니라면 목표 edge에서 머문다.
            StayCurrentEdge();
        }

        // 항상 회전한다.
        // Acneleration은 이동할 때에만 사용한다. (Move Only)
        RotateGrinder();
    }

    /// <summary>
    /// Child Grinder 를 활성화시킨다.
    /// </summary>
    /// <param name="data"></param>
    public void Activate(GameDataEditor.GDETrapData data)
    {
        // With null data the grinder stays inactive, or keeps its previous settings if it was
        // already active.
        if(data == null)
        {
            return;
        }

        _kMoveSpeed = data.float_1;
        _kAcceleration = data.float_2;
        _kStayTime = data.float_3;

        _activated = true;
        _moving = true;
        _targetIndex = 0;
        _currentAcceleration = 0;
        _stayTimer = 0;

        // 랜덤 값에 따라 위치와 회전방향을 정한다.
        RandomizeGrinderPosition();
    }

    void RotateGrinder()
    {
        float rotation = (_kMoveSpeed + _currentAcceleration) * _kRotationSpeed;
        // Spin has a floor of 180 degrees per second. With move speed 5 and no acceleration, 5 *
        // 10 = 50 is raised to 180. Speed 20 gives 200.
        rotation = Mathf.Max(rotation, _KMinimumRotationSpeed);

        // Spin direction follows the target edge, so it reverses each time the grinder turns
        // around.
        if(_targetIndex == 1)
        {
            rotation *= -1;
        }

        Vector3 localRotation = _grinder.localEulerAngles;
        localRotation.z += rotation * Time.deltaTime;

        _grinder.localEulerAngles = localRotation;
    }

    void MoveToEdge()
    {
        Vector3 currentPosition = _grinder.localPosition;
        Vector3 targetPosition = _edge[_targetIndex];

        // Acceleration builds linearly only while moving. For example, acceleration 2 over 1.5 s
        // adds 3 to the move speed.
        _currentAcceleration += _kAcceleration * Time.deltaTime;
        float frameMoveDist = Time.deltaTime * (_kMoveSpeed + _currentAcceleration);

        _grinder.localPosition = Vector3.MoveTowards(currentPosition, targetPosition, frameMoveDist);

        // edge에 도달했다면 이동 상황을 끄고 가속을 초기화
        if((_grinder.localPosition - targetPosition).sqrMagnitude < 0.05f)
        {
            // Arrival means being within sqrt(0.05), about 0.22 units. MoveTowards never
            // overshoots the target, so a positive step always gets there.
            _moving = false;
            _currentAcceleration = 0;
            _stayTimer = 0;
        }
    }

    void StayCurrentEdge()
    {
        // 머무는 상황
        _stayTimer += Time.deltaTime;
        // The comparison is strict, so even a StayTime of 0 waits one frame at the edge.
        if(_stayTimer > _kStayTime)
        {
            _moving = true;
            _stayTimer = 0;
            _currentAcceleration = 0; // 이 부분에서 가속을 0으로 시작.

            // targetEdge 를 변경 (point B -> point A)
            ShiftTargetEdge();
        }
    }

    void ShiftTargetEdge()
    {
        _targetIndex = (_targetIndex == 0) ? 1 : 0;
    }

    void RandomizeGrinderPosition()
    {
        if(_grinder == null)
        {
            return;
        }

        if(_edge == null || _edge.Length < 2)
        {
            return;
        }

        // Grinder 를 디폴트 위치로 되돌린다.
        _grinder.localPosition = _defaultGrinderPosition;

        // random 위치는 항상 같은 결과가 보장되므로,
        // grider 위치 기준을 돌리고 다시 실행한다.
        _edge[0] = _grinder.localPosition + new Vector3(-7, 0, 0);
        // Edges are rebuilt from the default position stored in Awake, not the current one.
        // Repeated activations therefore never shift the edges.
        _edge[1] = _grinder.localPosition + new Vector3(7, 0, 0);

        Vector3 randomPos = Vector3.Lerp(_edge[0], _edge[1], UnityEngine.Random.value);
        // The start point is uniform between the edges, with y kept from the default. The random
        // start index set next replaces the 0 assigned in Activate and also picks the first spin
        // direction.
        _grinder.localPosition = new Vector3(randomPos.x, _grinder.localPosition.y, randomPos.z);

        // 회전방향 결정은 트리거 위치가 확정되었으므로 시작 인덱스 값을 random 으로 설정한다.
        _targetIndex = UnityEngine.Random.Range(0, 2);
    }
}
