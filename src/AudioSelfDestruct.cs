using UnityEngine;

/* Audio self destructs when clip is finished */

[System.Serializable]
public class AudioSelfDestruct : MonoBehaviour {
	public AudioSource source;

	public void Update() {
		// The object is removed the first frame the source is not playing, so the source must
		// already be playing when this starts.
		if(!source.isPlaying) Destroy(gameObject);
	}
}
