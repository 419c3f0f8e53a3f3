/*
 * Gives its object a simple particle-like motion. Start adds a random offset to each force and
 * start speed. Each Update then zeroes tiny speeds, adds force times frame time as acceleration,
 * eases each speed toward itself times dampening, and moves the object in world space. Gravity
 * adds a separate downward speed that keeps growing.
 */
using System;
using UnityEngine;

[Serializable]
public class Ast_moveThisAdvanced : MonoBehaviour
{
    // translations
    public float translationSpeedX;
    public float translationSpeedY;
    public float translationSpeedZ;
    public float translationSpeedXRnd;
    public float translationSpeedYRnd;
    public float translationSpeedZRnd;

    // forces
    public float forceX;
    public float forceY;
    public float forceZ;
    public float forceXRnd;
    public float forceYRnd;
    public float forceZRnd;
    public float gravity;

    // dampening
    public float dampening;
    float dampeningTargetAtNextSecond;
    float dampeningTime;
    public float speedTreshold;

    // gravity
    float gravityAdd;

    public Ast_moveThisAdvanced()
    {
        translationSpeedY = 1.0f;
        gravity = -10.0f;
        // A dampening of 1 makes the lerp target equal the speed, so speeds never decay; values
        // below 1 slow the object.
        dampening = 1f;
        speedTreshold = 0.001f;
    }

    public virtual void Start()
    {
        // set random startVelocity
        forceX += UnityEngine.Random.value*forceXRnd - forceXRnd/2;
        forceY += UnityEngine.Random.value*forceYRnd - forceYRnd/2;
        forceZ += UnityEngine.Random.value*forceZRnd - forceZRnd/2;

        translationSpeedX += translationSpeedXRnd * UnityEngine.Random.value - translationSpeedXRnd / 2;
        translationSpeedY += translationSpeedYRnd * UnityEngine.Random.value - translationSpeedYRnd / 2;
        translationSpeedZ += translationSpeedZRnd * UnityEngine.Random.value - translationSpeedZRnd / 2;
    }

    public virtual void Update()
    {
        // set velocity 0 if < treshold
        if (Mathf.Abs(translationSpeedX) < speedTreshold)
            translationSpeedX = 0;
        if (Mathf.Abs(translationSpeedY) < speedTreshold)
            translationSpeedY = 0;
        if (Mathf.Abs(translationSpeedZ) < speedTreshold)
            translationSpeedZ = 0;
        
        // adding forces
        translationSpeedX += Time.deltaTime*forceX;
        translationSpeedY += Time.deltaTime*forceY;
        translationSpeedZ += Time.deltaTime * forceZ;
        
        // dampening
        // each frame takes its share of the second towards the speed dampened for a whole second
        dampeningTime = Time.deltaTime;
        dampeningTargetAtNextSecond = translationSpeedX * dampening;
        // With dampening 0.5 and deltaTime 0.1, a speed of 10 lerps toward 5 by 0.1 and becomes
        // 9.5; Lerp clamps t at 1.
        translationSpeedX = Mathf.Lerp(translationSpeedX, dampeningTargetAtNextSecond, dampeningTime);
        
        dampeningTargetAtNextSecond = translationSpeedY * dampening;
        translationSpeedY = Mathf.Lerp(translationSpeedY, dampeningTargetAtNextSecond, dampeningTime);

        dampeningTargetAtNextSecond = translationSpeedZ * dampening;
        translationSpeedZ = Mathf.Lerp(translationSpeedZ, dampeningTargetAtNextSecond, dampeningTime);

        
        // move
        transform.Translate(new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime, Space.World);
        // apply gravity
        gravityAdd += gravity * Time.deltaTime;
        transform.Translate(new Vector3(0, gravityAdd, 0) * Time.deltaTime, Space.World);
    }

    public virtual void Main() { }
}
