/*
 * Plays ScoreMusic on the shared AudioController as music when the component starts.
 */
using UnityEngine;

public class ScoreControl : MonoBehaviour
{

    public AudioClip ScoreMusic;

    private void Start()
    {
        AudioController.Instance.Play(ScoreMusic, AudioController.SoundType.Music);
    }
}
