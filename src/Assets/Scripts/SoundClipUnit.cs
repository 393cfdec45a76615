/*
 * Plays its AudioSource when it starts and destroys its GameObject once the source stops playing;
 * StartPlayingClip restarts playback and turns the same check back on.
 */
using UnityEngine;

public class SoundClipUnit : MonoBehaviour {
    AudioSource audioSource;
    public bool readyToDisappear;
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.Play();
        readyToDisappear = true;
    }
    void Update()
    {
        if (readyToDisappear) {
            UpdateComplete();
        }
    }
    void UpdateComplete() {
        if (audioSource.isPlaying == false) {
            Destroy(gameObject);
        }
    }
    public void StartPlayingClip() {
        audioSource.Play();
        readyToDisappear = true;
    }
}
