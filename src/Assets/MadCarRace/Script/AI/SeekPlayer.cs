/*
 * Behavior-tree action that asks the pathfinding Seeker for a path from this vehicle to the
 * player. The result is handed to the AI controller's OnPathComplete. One request starts when the
 * task starts. Another starts when the accumulated frame time exceeds 0.3 seconds, and at that
 * point the task succeeds. OnEnd resets the timer.
 */
using UnityEngine;
using Assets.BehaviorDesigner.Samples.AI.Common;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;
using System.Collections;

public class SeekPlayer : Action
{
    private Transform _transform = null;
    private Seeker _seeker = null;
    private AIVehicleController _ac = null;

    private float _seekTimer = 0;

    public SeekPlayer()
    {

    }

    public override void OnAwake()
    {
        _transform = transform;
        _seeker = GetComponent<Seeker>();
        _ac = GetComponent<AIVehicleController>();
    }

    public override void OnStart()
    {
        StartCoroutine(SearchPath());
    }

    public override TaskStatus OnUpdate()
    {
        _seekTimer += Time.deltaTime;

        if(_seekTimer > 0.3f)
        {
            _seekTimer = 0;

            StartCoroutine(SearchPath());
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        _seekTimer = 0;
    }

    IEnumerator SearchPath()
    {
        Vector3 vp = GameManager.Instance.GetVehiclePosition();
        Path path = _seeker.StartPath(_transform.position, vp, _ac.OnPathComplete);
        // This only holds the coroutine until the path is computed. The path itself reaches the
        // controller through the callback passed above.
        yield return StartCoroutine(path.WaitForPath());
    }
}
