using System;
using Boo.Lang.Runtime;
using UnityEngine;

/// <summary>
/// Picks a clip from ThirdPersonController state each frame. It sends each clip name through
/// SyncAnimation so another component can replicate it.
/// </summary>
[Serializable]
[AddComponentMenu("Third Person Player/Third Person Player Animation")]
public class AuthServerPersonAnimation : MonoBehaviour
{
	public float runSpeedScale=1f;

	public float walkSpeedScale=1f;

	private Transform torso;

	/// <summary>
	/// Every clip loops except jump. Jump holds its last frame until a fall or landing clip fades
	/// over it.
	/// </summary>
	public virtual void Awake()
	{
		((Component)this).animation.wrapMode = WrapMode.Loop;
		((Component)this).animation["jump"].wrapMode = WrapMode.ClampForever;
		((Component)this).animation.Stop();
		((Component)this).animation.Play("idle");
	}

	public virtual void Update()
	{
		ThirdPersonController personController = (ThirdPersonController)((Component)this).GetComponent(typeof(ThirdPersonController));
		float speed = personController.GetSpeed();
		// Above walkSpeed plays run, above 0.1 plays walk, otherwise idle. With walkSpeed 3, speed
		// 4 runs and speed 2 walks.
		if ( speed > personController.walkSpeed )
		{
			((Component)this).animation.CrossFade("run");
			((Component)this).animation.Blend("jumpland", (float)0);
			((Component)this).SendMessage("SyncAnimation", "run");
		}
		else
		{
			if ( speed > 0.1f )
			{
				((Component)this).animation.CrossFade("walk");
				((Component)this).animation.Blend("jumpland", (float)0);
				((Component)this).SendMessage("SyncAnimation", "walk");
			}
			else
			{
				((Component)this).animation.CrossFade("idle");
				((Component)this).SendMessage("SyncAnimation", "idle");
			}
		}
		((Component)this).animation["run"].normalizedSpeed = runSpeedScale;
		((Component)this).animation["walk"].normalizedSpeed = walkSpeedScale;
		// Airborne clips are cross-faded after the ground clip, so they take over while jumping.
		if ( personController.IsJumping() )
		{
			if ( personController.IsCapeFlying() )
			{
				((Component)this).animation.CrossFade("jumpcapefly", 0.2f);
				((Component)this).SendMessage("SyncAnimation", "jumpcapefly");
				return;
			}
			if ( personController.HasJumpReachedApex() )
			{
				((Component)this).animation.CrossFade("jumpfall", 0.2f);
				((Component)this).SendMessage("SyncAnimation", "jumpfall");
				return;
			}
			((Component)this).animation.CrossFade("jump", 0.2f);
			((Component)this).SendMessage("SyncAnimation", "jump");
		}
		else
		{
			// Off the ground plays ledgefall; once grounded, ledgefall's weight fades to zero over
			// 0.2 s.
			if ( !personController.IsGroundedWithTimeout() )
			{
				((Component)this).animation.CrossFade("ledgefall", 0.2f);
				((Component)this).SendMessage("SyncAnimation", "ledgefall");
			}
			else
			{
				((Component)this).animation.Blend("ledgefall", (float)0, 0.2f);
				return;
			}
		}
	}

	public virtual void DidLand()
	{
		((Component)this).animation.Play("jumpland");
		((Component)this).SendMessage("SyncAnimation", "jumpland");
	}

	/// <summary>
	/// Unlike the other handlers, this sends no SyncAnimation.
	/// </summary>
	public virtual void DidPunch()
	{
		((Component)this).animation.CrossFadeQueued("punch", 0.3f, QueueMode.PlayNow);
	}

	/// <summary>
	/// The queued jumpland plays once buttstomp finishes.
	/// </summary>
	public virtual void DidButtStomp()
	{
		((Component)this).animation.CrossFade("buttstomp", 0.1f);
		((Component)this).SendMessage("SyncAnimation", "buttstomp");
		((Component)this).animation.CrossFadeQueued("jumpland", 0.2f);
	}

	public virtual void ApplyDamage()
	{
		((Component)this).animation.CrossFade("gothit", 0.1f);
		((Component)this).SendMessage("SyncAnimation", "gothit");
	}

	public virtual void DidWallJump()
	{
		((Component)this).animation.Play("walljump");
		((Component)this).SendMessage("SyncAnimation", "walljump");
	}
}
