/*
 * Drives a bonus car across the screen and hands control back to a caller when the trip ends.
 * Initialize must run before Begin, because Begin's animation call uses the skeleton fetched
 * there. Begin places the car at x -45.46 moving right; at x 33 Update turns it left, and it ends
 * on passing -45.46 again. OnClick stops movement while the box launches, then resumes it 0.9
 * seconds later. End hides the car and runs the callback saved by Begin.
 */
using Belvovia.Achievements;
using MovementEffects;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Belvovia.Bonus
{
	public class BonusCarView : MonoBehaviour
	{
		bool isMoving, isOpeningBox, isOpenedBox;
		float speed;
		SkeletonAnimation anim;
		public Button button;
		System.Action callback;
		[Header("Audio Clip")]
		public AudioClip BoxDropped;
		public AudioClip appearCar;


		public void Initialize()
		{
			this.gameObject.SetActive(false);
			anim = GetComponent<SkeletonAnimation>();
		}

		public void Begin(System.Action callback, BonusType type)
		{
			SoundEffect.Instance.PlaySound(appearCar);
			isMoving = true;
			isOpeningBox = isOpenedBox = false;
			gameObject.SetActive(true);
			transform.localPosition = new Vector3(-45.46f, transform.localPosition.y, transform.localPosition.z);
			anim.state.SetAnimation(0, "move", true);
			speed = 1;
			transform.localScale = Vector3.one;
			this.callback = callback;
		}

		public void End()
		{
			isMoving = isOpeningBox = isOpenedBox = false;
			gameObject.SetActive(false);
			if(callback != null) callback();
		}

		void Update()
		{
			if (isMoving && !isOpeningBox)
			{
				transform.Translate(speed * Time.deltaTime, 0, 0);
				// If the box was opened before the car reached x 33, passing 33 ends the trip
				// instead of turning it around.
				if (transform.localPosition.x > (33f) && !isOpenedBox)
				{
					TurnLeft();
				}
				else if (transform.localPosition.x < (-45.46f) || (transform.localPosition.x > (33f) && isOpenedBox))
				{
					End();
				}
			}
		}

		void TurnLeft()
		{
			speed = -1;
			// Mirrors the sprite so it faces its new direction.
			transform.localScale = new Vector3(-1, 1, 1);
		}

		public void OnClick(System.Action callback)
		{
			AchievementPresenter.Instance.AddPoint(AchievementTypes.BONUSCAR_CLAIM, 1);
			isOpeningBox = true;
			isOpenedBox = true;
			anim.state.SetAnimation(0, "launch", false);
			// The coroutine clears isOpeningBox after 0.9 seconds, which lets Update move the car
			// again.
			Timing.RunCoroutine(DoneLauncing(callback));
			// Queued behind "launch" with zero delay, so it loops once the launch animation
			// finishes.
			anim.state.AddAnimation(0, "move w/o box", true, 0);
		}

		public IEnumerator<float> DoneLauncing(System.Action callback)
		{
			yield return Timing.WaitForSeconds(0.9f);
			SoundEffect.Instance.PlaySound(BoxDropped);
			isOpeningBox = false;
			if(callback != null) callback();
		}
	}
}
