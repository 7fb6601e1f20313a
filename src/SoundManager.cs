/*
 * Plays one-shot effects: Awake makes this instance the shared it, and PlaySFX loads each clip by
 * its resource name.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager it;

    [SerializeField] private AudioSource sfx_source;

    void Awake()
    {
        it = this;
    }

    public void PlaySFX(string name)
    {
        sfx_source.PlayOneShot(Resources.Load<AudioClip>(name));
    }
}
