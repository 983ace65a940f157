/*
 * Plays a kart's item-box and eel sounds, stops the source when time is frozen, and follows the
 * parent KartEffects' AudioActive flag each frame; item-box sounds go hit, then a looping wait,
 * then a finishing one-shot that stops the loop.
 */
using UnityEngine;

public class KartSounds : MonoBehaviour {

    private AudioSource _source;

    public AudioClip itemBoxHit;
    public AudioClip itemBoxLoop;
    public AudioClip itemBoxDone;
    public AudioClip electric;

	// Use this for initialization
	void Start () {
        _source = GetComponent<AudioSource>();
        // Volume falls 0.07 per human player, e.g. two players give 0.67 - 0.14 = 0.53.
        _source.volume = 0.67f - GameController.humanPlayers* 0.07f;
	}

    void Update() {

        if (Time.timeScale == 0) _source.Stop();

        _source.enabled = GetComponentInParent<KartEffects>().AudioActive;
    }
	
	public void ItemBoxHit(){
        if (!_source.enabled) return;
        _source.PlayOneShot(itemBoxHit);
    }

    public void ItemBoxLoop() {
        if ( !_source.enabled ) return;

        _source.loop = true;
        _source.clip = itemBoxLoop;
        _source.Play();


    }

    public void ItemBoxGet() {
        if (!_source.enabled) return;

        _source.Stop();
        _source.PlayOneShot(itemBoxDone);

    }

    public void UseEel() {

        // Plays on the track camera's source instead of this kart's, so a disabled kart source
        // does not silence it.
        GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>().PlayOneShot(electric, 0.34f);


    }
}
