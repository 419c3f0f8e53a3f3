/*
 * Makes a light drift between random intensities: every pollTime seconds it picks a target between
 * min and max, and SmoothDamp eases toward it each frame.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomIntensity : MonoBehaviour
{
    public Light myLight;
    public float min;
    public float max;
    float vel;
    float smoothTime;
    public float pollTime;
    float lastPoll;
    float nextIntensity;

    public RandomIntensity() {
        smoothTime = 0.5f;
        pollTime = 4;
    }

    public virtual void Start(){
        lastPoll = Time.time;
        nextIntensity = min;
    }

    public virtual void Update (){	 
	    if(Time.time-lastPoll>pollTime)
	    {
            // With min 1 and max 3, a random value of 0.25 gives a target of 1.5.
            nextIntensity = min + UnityEngine.Random.value*(max-min);            
            lastPoll = Time.time;
	    }
	    myLight.intensity = Mathf.SmoothDamp(myLight.intensity , nextIntensity, ref vel, smoothTime);
    }

    public virtual void Main(){}
}
