/*
 * Each physics step grows a particle effect's start size in proportion to the time elapsed since
 * Start over lifetime. On the server it also scales the object uniformly.
 */
using UnityEngine;

public class PulseSizeOverLifetime: MonoBehaviour{
	
	public ParticleSystem particleEffect;
	public Transform @object;
	public float lifetime;
	public float startSizeLow;
	public float startSizeHigh;
	public float endSizeLow;
	public float endSizeHigh;
	public float objectEndScale;
	
	private float lifeStart;
	
	// Use this for initialization
	public void Start () {
		lifeStart = Time.time;
	}
	
	public void FixedUpdate () {
		float currentLife = Time.time - lifeStart;
		float startSize = Random.Range(startSizeLow,startSizeHigh);
		float endSize = Random.Range(endSizeLow,endSizeHigh);
		// Both sizes are redrawn every step, so the size jitters; e.g. start 1, end 3 at half
		// lifetime gives 0.5*2+1 = 2.
		float newSize = (currentLife/lifetime)*Mathf.Abs(endSize-startSize)+startSize;
		particleEffect.startSize = newSize;
		if(Network.isServer){
			// Scale the object scale by lerping between 0 and endScale based on lifeTime
			float newScale = (currentLife/lifetime)*objectEndScale;
			@object.transform.localScale = new Vector3(newScale,newScale,newScale);
		}
	}
}
