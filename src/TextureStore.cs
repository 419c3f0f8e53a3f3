using UnityEngine;

[System.Serializable]
public class TextureStore : MonoBehaviour
{
	//stores the materials for neutral, team and fleet objects
	public Material neutralMat;
	public Material team1Mat;
	public Material team2Mat;
	public Material team1FleetMat;
	public Material team2FleetMat;
}
