/*
 * Moves its object along its own axes at the translationSpeed values in units per second, scaled
 * by deltaTime so frame rate does not change the speed.
 */
using System;
using UnityEngine;

[Serializable]
public class Ast_moveThis : MonoBehaviour
{
    public float translationSpeedX;
    public float translationSpeedY;
    public float translationSpeedZ;

    public Ast_moveThis()
    {
        translationSpeedY = 1.0f;
    }    

    public virtual void Update() {        
        transform.Translate(new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime);
	}

    public virtual void Main(){}
}
