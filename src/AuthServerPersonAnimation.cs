/*
 * Chooses the character's animation clips each frame from the ThirdPersonController's state and
 * passes each chosen clip name to other components on the same GameObject through
 * SendMessage("SyncAnimation", ...). Update first picks a locomotion clip by speed, then lets the
 * jump, cape-fly or ledge-fall state override it. Other components trigger one-off clips by
 * sending messages such as DidLand or DidWallJump.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
[AddComponentMenu("Third Person Player/Third Person Player Animation")]
public class AuthServerPersonAnimation : MonoBehaviour
{
	public float runSpeedScale=1f;

	public float walkSpeedScale=1f;

	private Transform torso;

	public virtual void Awake()
	{
		// Every clip loops by default. Only jump is set to ClampForever, so it holds its last
		// frame until another clip cross-fades in.
		animation.wrapMode = WrapMode.Loop;
		animation["jump"].wrapMode = WrapMode.ClampForever;
		animation.Stop();
		animation.Play("idle");
	}

	public virtual void Update()
	{
		ThirdPersonController personController = (ThirdPersonController)GetComponent(typeof(ThirdPersonController));
		float speed = personController.GetSpeed();
		// A speed above walkSpeed runs, a speed above 0.1 walks, and anything else idles; with
		// walkSpeed 4, a speed of 2 picks walk.
		if ( speed > personController.walkSpeed )
		{
			animation.CrossFade("run");
			animation.Blend("jumpland", 0);
			SendMessage("SyncAnimation", "run");
		}
		else
		{
			if ( speed > 0.1f )
			{
				animation.CrossFade("walk");
				animation.Blend("jumpland", 0);
				SendMessage("SyncAnimation", "walk");
			}
			else
			{
				animation.CrossFade("idle");
				SendMessage("SyncAnimation", "idle");
			}
		}
		animation["run"].normalizedSpeed = runSpeedScale;
		animation["walk"].normalizedSpeed = walkSpeedScale;
		// A second SyncAnimation can follow in the same frame, so the airborne clip name is the
		// last one sent.
		if ( personController.IsJumping() )
		{
			if ( personController.IsCapeFlying() )
			{
				animation.CrossFade("jumpcapefly", 0.2f);
				SendMessage("SyncAnimation", "jumpcapefly");
				return;
			}
			if ( personController.HasJumpReachedApex() )
			{
				animation.CrossFade("jumpfall", 0.2f);
				SendMessage("SyncAnimation", "jumpfall");
				return;
			}
			animation.CrossFade("jump", 0.2f);
			SendMessage("SyncAnimation", "jump");
		}
		else
		{
			if ( !personController.IsGroundedWithTimeout() )
			{
				animation.CrossFade("ledgefall", 0.2f);
				SendMessage("SyncAnimation", "ledgefall");
			}
			else
			{
				// On solid ground the ledgefall weight fades to zero over 0.2 seconds, leaving the
				// locomotion clip chosen above.
				animation.Blend("ledgefall", 0, 0.2f);
				return;
			}
		}
	}

	public virtual void DidLand()
	{
		animation.Play("jumpland");
		SendMessage("SyncAnimation", "jumpland");
	}

	public virtual void DidPunch()
	{
		animation.CrossFadeQueued("punch", 0.3f, QueueMode.PlayNow);
	}

	public virtual void DidButtStomp()
	{
		animation.CrossFade("buttstomp", 0.1f);
		SendMessage("SyncAnimation", "buttstomp");
		// Queued, so jumpland starts after buttstomp finishes instead of cutting it off.
		animation.CrossFadeQueued("jumpland", 0.2f);
	}

	public virtual void ApplyDamage()
	{
		animation.CrossFade("gothit", 0.1f);
		SendMessage("SyncAnimation", "gothit");
	}

	public virtual void DidWallJump()
	{
		animation.Play("walljump");
		SendMessage("SyncAnimation", "walljump");
	}
}
