/*
 * Plays the background clips in a shuffled order, looping back to the start, and keeps one
 * instance alive across scene loads. LevelManager changes the pitch of its audioSource.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {

  /// <summary>
  /// This is a Fisher–Yates shuffle in place: each index from the end swaps with a random index up
  /// to and including itself, since the integer Random.Range excludes its upper bound.
  /// </summary>
  public static void ShuffleArray<T>(T[] arr) {
    for (int i = arr.Length - 1; i > 0; i--) {
      int r = Random.Range(0, i + 1);
      T tmp = arr[i];
      arr[i] = arr[r];
      arr[r] = tmp;
    }
  }

  public AudioSource audioSource;
  public AudioClip[] audioClips;

  private int currentClip;

  void Start() {
    ShuffleArray<AudioClip>(audioClips);
  }

  void Update() {
    // A new clip starts only once the previous one has stopped, and currentClip wraps to 0 after
    // the last clip.
    if (!audioSource.isPlaying) {
      if (currentClip == audioClips.Length) {
        currentClip = 0;
      }
      audioSource.clip = audioClips[currentClip];
      audioSource.Play();
      currentClip++;
    }
  }

  private static MusicManager _instance;

  public static MusicManager instance {
    get {
      if (_instance == null) {
        _instance = GameObject.FindObjectOfType<MusicManager>();
        DontDestroyOnLoad(_instance.gameObject);
      }

      return _instance;
    }
  }

  /// <summary>
  /// The first instance persists across scene loads, and any later copy destroys its own
  /// GameObject.
  /// </summary>
  void Awake() {
    if (_instance == null) {
      _instance = this;
      DontDestroyOnLoad(this);
    } else {
      if (this != _instance)
        Destroy(this.gameObject);
    }
  }
}
