/*
 * Animates one gem flying from the claim button to the gem counter and credits the gems when it
 * arrives. The coroutine puts the gem under the button at a random horizontal offset and shows it.
 * After 0.1 s it moves the gem under the container and tweens it to a point half the container's
 * width left of the container's origin. On arrival it adds the amount through PlayerPersistence,
 * returns the gem to its previous parent, pulses the container and hides the gem.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using MovementEffects;
using Belvovia;

namespace Belvovia.Achievements {
	public class AchievementGem : MonoBehaviour {

		private AchievementPresenter achievePres { get {return AchievementPresenter.Instance;} }
		[Header("Gem Asset")]
		public Transform myParent;


		Tween tween;
		public void AnimateGem(double amount, Transform gemButton, Transform gemContainer,string id){
			Timing.RunCoroutine (animateGem (amount, gemButton, gemContainer,id));
		}

		/// <summary>
		/// The original parent is read again on every run, so the gem can be restored after each
		/// flight.
		/// </summary>
		IEnumerator<float> animateGem(double amount, Transform gemButton,Transform gemContainer,string id){
			myParent = transform.parent;
			transform.localScale = new Vector3 (1.8f, 1.8f, 1.8f);
			transform.SetParent (gemButton, true);
			transform.localPosition = new Vector2 (Random.Range (-100, 100), 0);
			
			gameObject.SetActive (true);
			yield return Timing.WaitForSeconds (0.1f);
			transform.SetParent (gemContainer);

			float gap = gemContainer.GetComponent<RectTransform>().sizeDelta.x/2;

			transform.DOLocalMove (new Vector2 (-gap, 0), Random.Range (0.8f, 1.3f), false).OnComplete(()=>{
				PlayerPersistence.Instance.AddGem (amount, ItemTypes.ACHIEVEMENT, I2.Loc.LocalizationManager.GetTermTranslation("Achievement Name/"+id));
				transform.SetParent (myParent,true);

              
				// Overlapping gem arrivals stop the previous pulse so that scale tweens do not
				// stack; the new pulse starts from wherever the old one stopped.
				if(tween != null){ tween.Kill(false); }
				tween = gemContainer.DOScale (new Vector3 (1.25f, 1.25f, 1.25f), 0.3f).OnComplete(()=>{
					tween = gemContainer.DOScale(Vector3.one, 0.3f);
				});
               
                gameObject.SetActive(false);

			});
		}
	}
}
