using System;
using System.Collections;

using UnityEngine;

namespace CoreFramework
{
	public static class AnimatorExtension
	{
		/// <summary>
		/// Plays the state at once and calls back when it has played through once.
		/// </summary>
		public static Coroutine PlayAnimation(this Animator animator, string state, Action onComplete)
		{
			return GlobalDirector.ExecuteCoroutine(PlayAnimationInternal(animator, state, onComplete));
		}

		/// <summary>
		/// Length in seconds of the controller's clip with that name, or 0 when it has none.
		/// </summary>
		public static float GetAnimationLength(this Animator animator, string clip)
		{
			foreach(AnimationClip animationClip in animator.runtimeAnimatorController.animationClips)
			{
				if(animationClip.name == clip)
				{
					return animationClip.length;
				}
			}
			return 0f;
		}

		private static IEnumerator PlayAnimationInternal(Animator animator, string state, Action onComplete)
		{
			animator.Play(state);

			// The state info reflects Play from the next frame on.
			yield return null;

			while(animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}

			onComplete.SafeInvoke();
		}
	}
}
