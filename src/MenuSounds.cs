using UnityEngine;

// The menu's sounds, each played once on the game controller's AudioSource (none while muted), and
// the music GameController.ChangeScene loops in the main menu and trophy scenes.
public class MenuSounds : MonoBehaviour
{
    public AudioClip confirm, change, cancel, invalid;
    public AudioClip menuMusic, elevatorMusic;

    public void Confirm() { Play(confirm); }
    public void Change() { Play(change); }
    public void Cancel() { Play(cancel); }
    public void Invalid() { Play(invalid); }

    void Play(AudioClip clip)
    {
        if (GameController.mute) return;
        GetComponent<AudioSource>().PlayOneShot(clip);
    }
}
