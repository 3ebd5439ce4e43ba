/*
 * Speech-bubble presenter. At Start it collects every localization term whose name begins with
 * "Bubble Text" and initializes the view. Show passes text to the view, and the static ShowBubble
 * reaches the scene instance through a lazy FindObjectOfType lookup. The temporary coroutine waits
 * 50 s, plays a sound, shows the translation of a random collected term, and starts itself again.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

namespace Belvovia
{
	public class BubblePresenter : MonoBehaviour
	{
		public BubbleView view;
		private FSM FSM { get { return FSM.Instance; } }
		private UniRx.CompositeDisposable disposables;

		public AudioClip BubbleShow;

		private static BubblePresenter instance;
		public static BubblePresenter Instance
		{
			get
			{
				if (!instance)
					instance = FindObjectOfType<BubblePresenter>();
				return instance;
			}
		}

		/// <summary>
		/// Term keys, not translated text; each is translated at the moment it is shown.
		/// </summary>
		public List<string> randomize = new List<string>();
		#region Initialize

		private void OnEnable()
		{
			this.disposables = new UniRx.CompositeDisposable();
		}
		private void OnDisable()
		{
			if (!this.disposables.IsDisposed)
			{
				this.disposables.Dispose();
			}
		}
		#endregion
		#region Functions


		private void Start()
		{
			var terms = I2.Loc.LocalizationManager.GetTermsList().ToArray();
			for (int i = 0; i < terms.Length; i++)
			{
				// The length check stops Substring(0, 11) from throwing on terms shorter than the
				// 11-character prefix.
				if (terms[i].Length >= 11)
				{
					if (terms[i].Substring(0, 11) == "Bubble Text")
					{
						randomize.Add(terms[i]);
					}
				}
			}

			view.Initialize();
		}

		public static void ShowBubble(string text)
		{
			Instance.Show(text);
		}

		public void Show(string text)
		{
			view.Show(text);
		}
		IEnumerator<float> temporary()
		{
			yield return Timing.WaitForSeconds(50f);
			SoundEffect.Instance.PlaySound(BubbleShow);
			this.Show(I2.Loc.LocalizationManager.GetTermTranslation(randomize[Random.Range(0, randomize.Count)]));
			Timing.RunCoroutine(temporary());
		}
		#endregion
	}
}
