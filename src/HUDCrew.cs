/*
 * Positions the crew panel from the screen size and fills up to six seat labels with player names
 * and seat markers. SetLabels writes a name or marker for each seat, marks the camera seat with an
 * arrow and blanks the rest. The two-argument overload reuses the camera seat from the previous
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class HUDCrew : MonoBehaviour
{
    public UILabel[] crewLabels;
    public PlayerManager pManager;
    private int currentCam;
    
    public HUDCrew ()  {
    }
    
    public virtual void Awake ()
    {
        // Converts a quarter of the screen width plus 20 pixels into a 1080-high layout. At
        // 1920x1080: 480 + 20 = 500, the scale is 1, so x is -500.
        float Screen_Scale = 1080.0f/Screen.height;
        int xBound = ((int)((Screen.width*0.25f)+20));
        float xPos = xBound * -1 * Screen_Scale;
        
        Vector3 localPos = transform.localPosition;
        localPos.x = xPos;
        transform.localPosition = localPos;
        
    }
    
    
    public virtual void SetLabels (Dictionary<int, int> players, int seats)
    {
        // currentCam is 0 until the three-argument overload has been called once.
        SetLabels (players, seats, currentCam);
    }
    
    public virtual void SetLabels (Dictionary<int, int> players, int seats, int camSeat)
    {
        currentCam = camSeat;
        int i = 0;
        for(i=0;i<seats;i++)
        {
            string tSeat = ("-" + (i+1));
            if(i == camSeat)
                tSeat = ("->" + (i+1));
            string name = string.Empty;
            if(players.ContainsKey(i))
            {
                PlayerData player = pManager.LookupPlayerWithoutTeam(players[i]);
                // The local player's label has no dash-or-arrow seat marker. A single seat shows
                // the name and a dash, and otherwise the seat number is shown in brackets. Other
                // players get the name followed by the dash or arrow marker.
                if(players[i] == pManager.GetLocalId())
                    if(seats == 1)
                        name = player.name + "-";
                    else
                        name = player.name + "-[" + (i+1) + "]";    
                else
                    name = player.name + tSeat;
            }
            else
                name = tSeat;
                
            crewLabels[i].text = name;
            
        }
        // Blanks the labels after the last seat. This loop indexes crewLabels up to 5, so the
        // array must hold at least six entries.
        for(;i<6;i++)
        {
            crewLabels[i].text = string.Empty;
        }
    }
}
