/*
 * Spins its object about its own axes at rotationSpeedX/Y/Z degrees per second, 90 on X by
 * default, scaled by frame time.
 */
using System;
using UnityEngine;

[Serializable]
public class Ast_rotateThis : MonoBehaviour
{	
    public float rotationSpeedX;
    public float rotationSpeedY;
    public float rotationSpeedZ;
    public Vector3 rotationVector;
	
    public Ast_rotateThis()
	{
		rotationSpeedX = 90.0f;
		rotationVector = new Vector3(rotationSpeedX,rotationSpeedY,rotationSpeedZ);
	}
	
	public virtual void Update()
    {
        transform.Rotate(new Vector3(rotationSpeedX, rotationSpeedY, rotationSpeedZ) * Time.deltaTime, Space.Self);
	}

    public virtual void Main() { }
}
