/*
 * Scene-wide effect player, found lazily through Instance. One-shot clips play through source, and
 * a single replaceable looping clip plays through loopedSource.
 */
using UnityEngine;

namespace Belvovia
{
	public class SoundEffect : MonoBehaviour
	{

		public AudioSource source;
		public AudioSource loopedSource;

		private static SoundEffect instance;

		public static SoundEffect Instance {
			get {
				if (!instance)
					instance = FindObjectOfType<SoundEffect> ();
				return instance;
			}
		}


		public void Init ()
		{
			source.enabled = true;
			if (source.clip != null) {
				source.Play ();			
			}
		}

		/// <summary>
		/// While source is disabled the clip is stored instead of played, so Init later enables the
		/// source and plays the most recently stored clip.
		/// </summary>
		public void PlaySound (AudioClip clip)
		{
			if (source.enabled) {
				source.PlayOneShot (clip);
			}else{
				source.clip = clip;
			}
		}

		public void PlayLoopSound (AudioClip clip)
		{
			loopedSource.clip = clip;
			loopedSource.Play ();
		}

		public void StopLoopSound ()
		{
			loopedSource.Stop ();
		}

	}
}
