/*
 * Fades the current music out when this object starts.
 */
using UnityEngine;

namespace CyvoDex.Audio
{
    public class FadeMusicOut : MonoBehaviour
    {

        void Start()
        {
            AudioManager.Instance.UpdateSound(SoundEvent.FadeMusic);
        }
    }
}
