/*
 * Shows the saved server settings in whichever labels are assigned and skips the rest. Defaults
 * such as 32 players, 5 sectors and 8 starting resources are used when nothing is stored.
 */
using UnityEngine;

public class LoadServerPrefs : MonoBehaviour {
	
	public UILabel descLabel;
	public UILabel playersLabel;
	public UILabel sectorsLabel;
	public UILabel asteroidsLabel;
	public UILabel cloudsLabel;
	public UILabel resourcesLabel;
	public UILabel gravWellsLabel;

	public virtual void Awake () {
		if(descLabel)
			descLabel.text = PlayerPrefs.GetString("ServerDesc", "Game Description");
		if(playersLabel)
			playersLabel.text = PlayerPrefs.GetInt("ServerPlayers", 32).ToString();
		if(sectorsLabel)
			sectorsLabel.text = PlayerPrefs.GetInt("ServerSectors", 5).ToString();
		if(asteroidsLabel)
			asteroidsLabel.text = PlayerPrefs.GetInt("ServerAsteroids", 25).ToString();
		if(cloudsLabel)
			cloudsLabel.text = PlayerPrefs.GetInt("ServerClouds", 25).ToString();
		if(resourcesLabel)
			resourcesLabel.text = PlayerPrefs.GetInt("ServerStartingRes", 8).ToString();
		if(gravWellsLabel)
			gravWellsLabel.text = PlayerPrefs.GetInt("ServerGravWells", 25).ToString();
	}
}
