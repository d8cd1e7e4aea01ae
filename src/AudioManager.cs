/*
 * Plays the place and tap clips through one AudioSource. Awake sets the static Main, so PlayPlace
 * and PlayTap reach the instance once it has woken.
 */
using UnityEngine;

namespace Cores
{
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager Main;

        [SerializeField]
        private AudioSource source;

        [SerializeField]
        private AudioClip placeClip;

        [SerializeField]
        private AudioClip tapClip;

        private void Awake()
        {
            Main = this;
        }

        public void PlayPlace()
        {
            source.PlayOneShot(placeClip);
        }

        public void PlayTap()
        {
            source.PlayOneShot(tapClip);
        }
    }
}
