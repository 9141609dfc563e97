/*
 * Deactivates the animated GameObject whenever the animator leaves the state this behaviour is
 * attached to.
 */
using UnityEngine;

public class AnimatorTestScript : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SetActive(false);
    }
}
