/*
 * When its animator state exits, finds the nearest LobbyModel on the animator's object or one of
 * its parents and calls OnSkillAnimationEnd. It does nothing if there is none.
 */
using UnityEngine;

public class VehicleModelBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject go = animator.gameObject;
        if (go == null)
            return;

        LobbyModel lm = go.GetComponentInParent<LobbyModel>();
        if (lm == null)
            return;

        lm.OnSkillAnimationEnd();
    }
}
