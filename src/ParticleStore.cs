/*
 * Holds particle and explosion prefab references that are assigned in the Inspector. PickSmoke
 * maps a ShipClass to its smoke Transform. The ClientExplosion RPC maps an integer code to a
 * Detonator prefab and instantiates it at the given position and rotation, so a remote caller only
 * needs to send the code, a point and a rotation.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class ParticleStore : MonoBehaviour
{
	public Transform fighterSmoke;

	public Transform corvSmoke;

	public Transform frigSmoke;

	public Transform capSmoke;

	public Transform motherSmoke;

	public Detonator fighterExplosion;

	public Detonator fighterSubExplosion;

	public Detonator corvetteExplosion;

	public Detonator corvetteSubExplosion;

	public Detonator frigateExplosion;

	public Detonator frigateSubExplosion;

	public Detonator capitalExplosion;

	public Detonator capitalSubExplosion;

	public Detonator mothershipExplosion;

	public Detonator mothershipSubExplosion;

	public Detonator bulletExplosion;

	public Detonator lightMissileExplosion;

	public Detonator heavyMissileExplosion;

	public Detonator mediumBulletHit;

	public Detonator heavyBulletHit;

	public Detonator superBulletHit;

	public Detonator trackingMineHit;

	public Detonator proxyMineHit;

	public Transform flareEffect;

	public ParticleSystem hyperInhibitor;

	public ParticleSystem sensorJammer;

	public ParticleSystem sensorOvercharge;

	public ParticleSystem weaponReloader;

	public ParticleSystem disruptorEffectFighter;

	public ParticleSystem disruptorEffectCorvette;

	public ParticleSystem disruptorEffectFrigate;

	public ParticleSystem disruptorEffectCapital;

	/// <summary>
	/// Returns null for any ShipClass other than the five matched below.
	/// </summary>
	public virtual Transform PickSmoke( ShipClass shipClass )
	{
		Transform smoke = null;
		if ( shipClass == ShipClass.FIGHTER )
		{
			smoke = fighterSmoke;
		}
		else if ( shipClass == ShipClass.CORVETTE )
		{
			smoke = corvSmoke;
		}
		else if ( shipClass == ShipClass.FRIGATE )
		{
			smoke = frigSmoke;
		}
		else if ( shipClass == ShipClass.CAPITAL )
		{
			smoke = capSmoke;
		}
		else if ( shipClass == ShipClass.MOTHER )
		{
			smoke = motherSmoke;
		}
		return smoke;
	}

	/// <summary>
	/// The RPC attribute lets this method be invoked on peers through a NetworkView.
	/// </summary>
	[RPC]
	public virtual void ClientExplosion( int type, Vector3 pos, Quaternion rot )
	{
		Detonator detonator = null;
		// Codes 0–4 are ship explosions from fighter up to mothership, 5–7 are the bullet and
		// missile explosions, 8–12 are the matching ship sub-explosions, and 13–17 are the bullet
		// and mine hits; for example, code 9 spawns corvetteSubExplosion.
		switch ( type )
		{
		case 0:
			detonator = fighterExplosion;
			break;
		case 1:
			detonator = corvetteExplosion;
			break;
		case 2:
			detonator = frigateExplosion;
			break;
		case 3:
			detonator = capitalExplosion;
			break;
		case 4:
			detonator = mothershipExplosion;
			break;
		case 5:
			detonator = bulletExplosion;
			break;
		case 6:
			detonator = lightMissileExplosion;
			break;
		case 7:
			detonator = heavyMissileExplosion;
			break;
		case 8:
			detonator = fighterSubExplosion;
			break;
		case 9:
			detonator = corvetteSubExplosion;
			break;
		case 10:
			detonator = frigateSubExplosion;
			break;
		case 11:
			detonator = capitalSubExplosion;
			break;
		case 12:
			detonator = mothershipSubExplosion;
			break;
		case 13:
			detonator = mediumBulletHit;
			break;
		case 14:
			detonator = heavyBulletHit;
			break;
		case 15:
			detonator = superBulletHit;
			break;
		case 16:
			detonator = trackingMineHit;
			break;
		case 17:
			detonator = proxyMineHit;
			break;
		}
		UnityEngine.Object.Instantiate(detonator, pos, rot);
	}
}
