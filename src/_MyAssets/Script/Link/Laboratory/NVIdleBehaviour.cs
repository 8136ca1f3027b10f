/*
 * On entering its state, sets the animator's "Idle Index" to a random 0, 1 or 2, because the
 * integer maximum is exclusive.
 */
using UnityEngine;

public class NVIdleBehaviour : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator != null)
        {
            animator.SetInteger("Idle Index", Random.Range(0, 3));
        }
    }
}
