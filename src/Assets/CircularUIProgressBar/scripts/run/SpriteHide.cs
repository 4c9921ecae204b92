/*
 * Animator state behaviour that logs, then deactivates the animated GameObject as soon as its
 * state is entered.
 */
using UnityEngine;

public class SpriteHide : StateMachineBehaviour
{
	public SpriteHide()
	{
	}

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Global.Log ("OnStateEnter Name:" + animator.name + " Hide");
		animator.gameObject.SetActive (false);
	}
}
