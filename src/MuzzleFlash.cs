/*
 * Shows a brief muzzle flash: the Flash RPC sets the tint alpha to 1 and spins the sprite by a
 * random angle, and Update lowers alpha by 0.02/0.2 = 0.1 per frame, so it fades over ten frames.
 */
using UnityEngine;

[System.Serializable]
public class MuzzleFlash : MonoBehaviour {
	public Renderer myRenderer;

	private float flashLength = 0.2f;
	private float lastFlash;
	private float fadeRate;

	private Color muzzleColor;

	public virtual void Start() {
		fadeRate = 0.02f/flashLength;
		muzzleColor = myRenderer.material.GetColor("_TintColor");
	}

	public virtual void Update() {
		if (muzzleColor.a>0) {
			muzzleColor.a-=fadeRate;
			myRenderer.material.SetColor("_TintColor", muzzleColor);
		}
	}

	[RPC]
	public virtual void Flash() {
		muzzleColor.a = 1;
		int rand = UnityEngine.Random.Range(0,360);
		myRenderer.transform.RotateAroundLocal(Vector3.forward, rand);
	}
}
