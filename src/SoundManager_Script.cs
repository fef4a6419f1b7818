/*
 * Holds three audio sources: music that can be paused and resumed, a result sound that is started
 * and stopped, and effects played as one-shots over what is already playing. Awake publishes the
 * instance through the static _instance field and marks the object to survive scene loads. A later
 * instance's Awake replaces _instance.
 */
using UnityEngine;

/// <summary>
/// Plays the music and the sound effects. The main menu makes it once, and it lives across scenes.
/// </summary>
public class SoundManager_Script : MonoBehaviour {
    public static SoundManager_Script _instance;

    public AudioSource musicSource;

    public AudioSource effectsSource;

    public AudioSource resultSource;

    public AudioClip gpSound_2;

    public AudioClip levelFail;

    public AudioClip levelComplete;

    public AudioClip buttonClick;

    public AudioClip countDown;

    public AudioClip engineStart;

    public AudioClip cashAddup;

    void Awake() {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void playMusic_Sound(AudioClip clip) {
        musicSource.clip = clip;
        musicSource.Play();
    }

    public void gp_Sound_Stop() {
        musicSource.Pause();
    }

    public void gp_Sound_Resume() {
        musicSource.UnPause();
    }

    public void levelFail_Or_CompleteSound(AudioClip clip) {
        resultSource.clip = clip;
        resultSource.Play();
    }

    public void Stop_levelFail_Or_CompleteSound() {
        resultSource.Stop();
    }

    public void buttonClickSound() {
        effectsSource.PlayOneShot(buttonClick);
    }

    public void CountDownEffect() {
        effectsSource.PlayOneShot(countDown);
    }

    public void StartEngineSound() {
        effectsSource.PlayOneShot(engineStart);
    }

    public void cashAddupSound() {
        effectsSource.PlayOneShot(cashAddup);
    }
}
