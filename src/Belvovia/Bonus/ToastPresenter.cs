using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

namespace Belvovia.Bonus
{
	// Toast of the bonus car: a reward message shown for a few seconds, or a timed skill (tap bonus, TV-show
	// accelerator) counting down on TimeManager's ticks, in step with BonusPresenter's own timers.
	public class ToastPresenter : MonoBehaviour
	{
		public ToastItemView view;
		public float showDuration = 3f;

		string skillId, skillTitle, skillMessage;
		Sprite skillIcon;
		float skillProgress, skillDuration;
		bool showing;

		static ToastPresenter instance;
		public static ToastPresenter Instance
		{
			get
			{
				if (!instance)
					instance = FindObjectOfType<ToastPresenter>();
				return instance;
			}
		}

		public void Show(string title, string message, string iconPath)
		{
			view.Open(title, message, Utility.GetIcon(iconPath), false);
			showing = true;
			Timing.KillCoroutines("toast");
			Timing.RunCoroutine(hide(), "toast");
		}

		public void ShowSkill(string title, string message, float progress, float duration, string iconPath, string skillId)
		{
			Timing.KillCoroutines("toast");
			showing = false;
			this.skillId = skillId;
			skillTitle = title;
			skillMessage = message;
			skillIcon = Utility.GetIcon(iconPath);
			skillProgress = progress;
			skillDuration = duration;
			TimeManager.onTickE -= SkillTick;
			TimeManager.onTickE += SkillTick;
			OpenSkill();
		}

		void OpenSkill()
		{
			view.Open(skillTitle, skillMessage, skillIcon, true);
			view.SetTimer(skillProgress, skillDuration);
		}

		void SkillTick(float deltaTime)
		{
			skillProgress += deltaTime;
			if (skillProgress < skillDuration)
			{
				view.SetTimer(skillProgress, skillDuration);
				return;
			}
			TimeManager.onTickE -= SkillTick;
			skillId = null;
			if (!showing)
				view.Close();
		}

		// a message over a running skill gives the toast back to the skill
		IEnumerator<float> hide()
		{
			yield return Timing.WaitForSeconds(showDuration);
			showing = false;
			if (skillId != null)
				OpenSkill();
			else
				view.Close();
		}

		void OnDestroy()
		{
			TimeManager.onTickE -= SkillTick;
		}
	}
}
