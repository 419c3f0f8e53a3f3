// Stand-in for the Detonator explosion asset: an explosion effect that goes off when it starts and
// removes its object once its duration is over. Nothing is drawn.
using UnityEngine;

public class Detonator : MonoBehaviour
{
    public float duration = 3f;
    public bool exploded;

    protected virtual void Start() { Explode(); }

    public void Explode()
    {
        exploded = true;
        if (duration > 0f) Destroy(gameObject, duration);
    }
}
