/*
 * Stores separate waypoint lists for team 1 and team 2, which GetWaypoints and SetWaypoints select
 * by team number; any other team reads null and writes nothing. In the editor, each list is drawn
 * as a chain of lines, green for team 1 and yellow for team 2.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class SectorWayPoints : MonoBehaviour
{
    public ArrayList team1WayPoints;
    public ArrayList team2WayPoints;

    public SectorWayPoints()
    {
    }

    public ArrayList GetWaypoints(int team)
    {
        ArrayList wp = null;

        if (team == 1)
            wp = this.team1WayPoints;
        else if (team == 2)
            wp = this.team2WayPoints;

        return wp;
    }

    public void SetWaypoints(ArrayList wp, int team)
    {
        if (team == 1)
            this.team1WayPoints = wp;
        else if (team == 2)
            this.team2WayPoints = wp;
    }

    public void OnDrawGizmos()
    {
        this.DrawTeamWaypoints(team1WayPoints, Color.green);
        this.DrawTeamWaypoints(team2WayPoints, Color.yellow);
    }

    public void DrawTeamWaypoints(ArrayList wps, Color col)
    {
        Gizmos.color = col;
        Waypoint previous = null;
        if (wps == null)
            return;

        // Each item is linked to the one before it, so n waypoints give n - 1 segments.
        foreach (object item in wps)
        {
            Waypoint current = item as Waypoint;
            if (previous != null)
                Gizmos.DrawLine(previous.location, current.location);

            previous = current;
        }
    }

    public void Main()
    {
    }

}
