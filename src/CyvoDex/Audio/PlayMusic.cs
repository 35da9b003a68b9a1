/*
 * Starts a chosen song, or fades music out when NONE is chosen, after an optional delay, either on
 * enable or when PlayMusicNow is called.
 */
using System.Collections;
using UnityEngine;

namespace CyvoDex.Audio
{
	public class PlayMusic : MonoBehaviour
	{
		[SerializeField] bool OnEnablePlayMusic = true;
		public MusicType musicToPlay;
		public bool loop;
		public bool unMute = true;
		public float timeToDelay;

		private void OnEnable()
		{
			if (!OnEnablePlayMusic)
				return;

			PlayMusicNow();
		}

		public void PlayMusicNow()
		{
			StartCoroutine(DelayCoroutine());
		}

		IEnumerator DelayCoroutine()
		{
			// The delay uses scaled time, and the coroutine ends if the GameObject is deactivated
			// first, so no music change happens then.
			yield return new WaitForSeconds(timeToDelay);

			if (unMute)
				AudioManager.Instance.UpdateSound(SoundEvent.UnmuteMusic);

			if (this.musicToPlay == MusicType.NONE)
			{
				AudioManager.Instance.UpdateSound(SoundEvent.FadeMusic);
			}
			else
			{
				AudioManager.Instance.UpdateMusic(this.musicToPlay);
			}
		}
	}
}
