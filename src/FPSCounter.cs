/*
 * Shows an averaged frames-per-second figure on a label, toggled by the showfps input. A per-frame
 * rate is summed every frame, and the mean is printed once every updateInterval seconds.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class FPSCounter : MonoBehaviour
{
	
	
	public float updateInterval;
	
	float accum;
	
	int frames;
	
	float timeleft;
	
	public UILabel fpsLabel;
	
	bool showFPS;
	
	public FPSCounter ()  {
		updateInterval = 0.5f;
	}
	
	public virtual void Start ()
	    {
	        timeleft = updateInterval;
	    }
	
	public virtual void Update ()
	    {		
	        if(showFPS)
	        {
	            timeleft -= Time.deltaTime;
	            // Adds one instantaneous rate per frame, scaled by timeScale. The label shows
	            // their mean: rates of 60, 58 and 62 over three frames print 60.
	            accum += Time.timeScale / Time.deltaTime;
	            frames += 1;
        
	            if (timeleft <= 0.0f) {
    
	                fpsLabel.text = ("" + Mathf.Round(accum / frames));
		        
		        
		            timeleft = updateInterval;
		            accum = 0.0f;
		            frames = 0;
		        }
	        }
	        
	        // Toggling also hides the label. While it is hidden the counters stop updating and
	        // keep their partial sums.
	        if(cInput.GetKeyDown("showfps"))
	        {
	            showFPS = !showFPS;
	            fpsLabel.enabled = showFPS;
	        }
	    }
}
