/*
 * Plays a character evolution sequence on a UI overlay. StartEvolve shows the overlay, plays the
 * sound and the Spine effect, and builds canvas copies of the old and new characters under two
 * anchors. It then starts the animator's "evolve" state. FinishEvolve destroys both copies, runs
 * the stored callback and hides the overlay, so it must come after a StartEvolve.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using UnityEngine;
using Belvovia;

namespace Belvovia{
	public class EvolveView : MonoBehaviour {
		public Animator anim;
		Action callback;
		public Transform prevCharacter;
		public Transform nextCharacter;
		public Transform prevCharacterObject;
		public Transform nextCharacterObject;

		public SkeletonAnimation EvolveEffect;
		public SkeletonGraphic evolveEffect;

		public AudioClip evolveSound;
		/// <summary>
		/// Keeps the overlay hidden until StartEvolve activates it.
		/// </summary>
		public void Initialize(){
			this.gameObject.SetActive (false);
		}
		public void StartEvolve(Action callback,TalentsModel prevModel,TalentsModel nextModel){
			this.gameObject.SetActive (true);
			SoundEffect.Instance.PlaySound (evolveSound);
			evolveEffect.gameObject.SetActive (true);
			evolveEffect.AnimationState.SetAnimation (0, "evolving",false);
			// Queues "common evolve" on track 0 to follow "evolving" once it ends, with no extra
			// delay.
			evolveEffect.AnimationState.AddAnimation (0, "common evolve", false, 0);


			prevCharacterObject = Utility.InstantiateCharacterCanvas (prevModel).transform;
			nextCharacterObject = Utility.InstantiateCharacterCanvas (nextModel).transform;

			prevCharacterObject.SetParent (prevCharacter);
			nextCharacterObject.SetParent (nextCharacter);


			// Both copies are scaled by 2.2 in x and y, keep z at 1, and sit centred on their
			// anchors.
			prevCharacterObject.transform.localScale = new Vector3 (2.2f, 2.2f, 1);
			nextCharacterObject.transform.localScale = new Vector3 (2.2f, 2.2f, 1);
			prevCharacterObject.localPosition = Vector3.zero;
			nextCharacterObject.localPosition = Vector3.zero;

			anim.Play ("evolve", 0, 0);

			// Read by FinishEvolve. A second StartEvolve before FinishEvolve replaces the callback
			// and both character references.
			this.callback = callback;
		}
		/// <summary>
		/// Both character references are used without a null check, so StartEvolve must have set
		/// them first.
		/// </summary>
		public void FinishEvolve(){
			ObjectPoolController.Destroy (prevCharacterObject.gameObject);
			ObjectPoolController.Destroy (nextCharacterObject.gameObject);
			// The callback runs before the overlay is deactivated, while the view is still active.
			if (callback != null) {
				callback ();
			}
			this.gameObject.SetActive (false);
		}
	}

}
