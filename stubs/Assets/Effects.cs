// Stand-ins for small third-party assets: USpeaker (a voice chat speaker: talking and muted),
// LightningBolt (a bolt effect aimed at a target), SU_SpaceSceneCamera (the space backdrop camera
// that turns with its parent camera) and ThirdPersonController (the sample character controller's
// movement state, set by whoever moves the character or, when controllable, by the player's keys).
using UnityEngine;

public class USpeaker : MonoBehaviour
{
    public bool IsTalking { get; set; }
    public bool Mute { get; set; }
}

public class LightningBolt : MonoBehaviour
{
    public Transform target;
}

public class SU_SpaceSceneCamera : MonoBehaviour
{
    public Camera parentCamera;

    // null detaches the backdrop camera, which then keeps its last rotation.
    public void SetParentCamera(Camera cam) { parentCamera = cam; }

    protected virtual void LateUpdate()
    {
        if (parentCamera != null) transform.rotation = parentCamera.transform.rotation;
    }
}

public class ThirdPersonController : MonoBehaviour
{
    public float walkSpeed = 2f, runSpeed = 6f;
    public float speed;
    public bool jumping, groundedWithTimeout = true, jumpReachedApex, capeFlying;
    public bool isControllable;

    // A controllable character is moved by the player: the Vertical axis sets its speed up to
    // runSpeed, a held Space makes it jump.
    void Update()
    {
        if (!isControllable) return;
        speed = Mathf.Abs(Input.GetAxis("Vertical")) * runSpeed;
        jumping = Input.GetKey(KeyCode.Space);
    }

    public float GetSpeed() { return speed; }
    public bool IsJumping() { return jumping; }
    public bool IsGroundedWithTimeout() { return groundedWithTimeout; }
    public bool HasJumpReachedApex() { return jumpReachedApex; }
    public bool IsCapeFlying() { return capeFlying; }
}
