/*
 * Shows a sector's capture progress on a mesh whose material takes the value as _Cutoff, and sets
 * colours at a fixed alpha plus a name label.
 */
using UnityEngine;

[System.Serializable]
public class SectorCapturebar : MonoBehaviour {
	public MeshRenderer barRenderer;
	Material barMaterial;
	public UILabel sectorLabel;
	float alpha;
	
	public SectorCapturebar ()
	{
		alpha = 1;
	}
	
	public virtual void Init ()
	{
		// Init must run before the setters because they use barMaterial; ToggleVis(true) runs it
		// again on every show.
		barMaterial = barRenderer.materials [0];
	}
	
	public virtual void SetBarColor (Color val)
	{
		Color cachedColor = val;
		cachedColor.a = alpha;
		// The alpha of the given colour is replaced by the alpha field, which is 1.
		barMaterial.SetColor ("_Color", cachedColor);
	}
	
	public virtual void SetLabelColor (Color val)
	{
		Color cachedColor = val;
		cachedColor.a = alpha;
		sectorLabel.color = cachedColor;
	}
	
	public virtual void SetValue (float val)
	{
		barMaterial.SetFloat ("_Cutoff", val);
	}
	
	public virtual void ToggleVis (bool visible)
	{
		gameObject.SetActive (visible);
		if (visible) {
			Init ();
		}
	}
	
	public virtual void SetSectorLabel (string name)
	{
		sectorLabel.text = name;
	}
	
	public virtual bool GetVis ()
	{
		return gameObject.activeSelf;
	}
	
	public virtual void Main ()
	{
	}
}
