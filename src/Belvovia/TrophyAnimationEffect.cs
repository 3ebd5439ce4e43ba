/*
 * Plays a one-shot unlock or upgrade celebration on a trophy slot. It sets a localized caption,
 * starts an Animator state and a Spine animation with a matching skin, then hides both objects
 * once the assigned clip's length has passed.
 */
namespace Belvovia
{
	using UnityEngine;
	using DG.Tweening;
	using UnityEngine.UI;
	using Spine.Unity;
	using System.Collections;
	using System.Collections.Generic;
	public class TrophyAnimationEffect : MonoBehaviour {
		public SkeletonAnimation spineEffect;
		public Animator anim;
		public AnimationClip animClip;
		public Text effectText;

		/// <summary>
		/// Waits for the length of animClip rather than the Spine animation, so both objects are
		/// hidden together when that clip ends.
		/// </summary>
		IEnumerator DisableWaitforSeconds()
		{
			yield return new WaitForSeconds(animClip.length);
			anim.gameObject.SetActive(false);
			spineEffect.gameObject.SetActive(false);
	    }
		public void unlockAnim()
		{
			effectText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/UNLOCK");
			anim.gameObject.SetActive(true);
			anim.Play("talent_level_up");
			spineEffect.gameObject.SetActive(true);
			spineEffect.skeleton.SetSkin("unlocked");
			spineEffect.state.SetAnimation(0, "animation", false);
			StartCoroutine (DisableWaitforSeconds ());

		}
		/// <summary>
		/// Unlike unlockAnim, this leaves the Animator's GameObject as it is and activates only the
		/// Spine effect's object.
		/// </summary>
		public void upgradeAnim()
		{
			effectText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/UPGRADE");
			anim.Play("talent_level_up");
			spineEffect.gameObject.SetActive(true);
			spineEffect.skeleton.SetSkin("upgrade");
			spineEffect.state.SetAnimation(0, "animation", false);
			StartCoroutine (DisableWaitforSeconds ());
		}
	}
}
