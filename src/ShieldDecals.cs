/*
 * Projects decals onto a hit mesh with the Edelweiss decal system. Start instantiates the decals
 * prefab and builds a decals mesh and a cutter from its DS_Decals component. DrawDecal then adds a
 * projector, adds and cuts the target mesh, and pushes the result to DS_Decals for display,
 * keeping at most 50 projectors and cycling through the prefab's UV rectangles. DrawDecal uses the
 * objects that Start creates, so it must run after Start.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class ShieldDecals : MonoBehaviour
{
	public GameObject decalsPrefab;

	private DS_Decals m_Decals;

	private Matrix4x4 m_WorldToDecalsMatrix;

	/// <summary>
	/// Kept oldest first, so index 0 is the projector evicted when the cap is reached.
	/// </summary>
	private System.Collections.Generic.List<Edelweiss.DecalSystem.DecalProjector> m_DecalProjectors=new System.Collections.Generic.List<Edelweiss.DecalSystem.DecalProjector>();

	private Edelweiss.DecalSystem.DecalsMesh m_DecalsMesh;

	private Edelweiss.DecalSystem.DecalsMeshCutter m_DecalsMeshCutter;

	public float decalProjectorOffset=0.5f;

	public Vector3 decalScale=new Vector3(0.2f, 2f, 0.2f);

	public float cullingAngle=90f;

	public float meshOffset=0.001f;

	private int m_UVRectangleIndex;

	/// <summary>
	/// Steps through uvRectangles and wraps back to 0; with 4 rectangles the index runs 0, 1, 2, 3,
	/// 0.
	/// </summary>
	private void NextUVRectangleIndex()
	{
		m_UVRectangleIndex++;
		if ( m_UVRectangleIndex >= m_Decals.uvRectangles.Length )
		{
			m_UVRectangleIndex = 0;
		}
	}

	public virtual void Start()
	{
		GameObject decalsObject = (GameObject)UnityEngine.Object.Instantiate(decalsPrefab);
		m_Decals = (DS_Decals)decalsObject.GetComponentInChildren(typeof(DS_Decals));
		if ( m_Decals == null )
		{
			Debug.LogError("The \'decalsPrefab\' does not contain a \'DS_Decals\' instance!");
			return;
		}
		m_DecalsMesh = new Edelweiss.DecalSystem.DecalsMesh(m_Decals);
		m_DecalsMeshCutter = new Edelweiss.DecalSystem.DecalsMeshCutter();
		m_WorldToDecalsMatrix = m_Decals.CachedTransform.worldToLocalMatrix;
	}

	public virtual void DrawDecal( Vector3 position, Quaternion rotation, MeshRenderer meshR )
	{
		Edelweiss.DecalSystem.DecalProjector decalProjector;
		// Evicts the oldest projector before a new one is added, so the list never exceeds 50. The
		// eviction happens even when the mesh below turns out to be null.
		if ( m_DecalProjectors.Count >= 50 )
		{
			decalProjector = m_DecalProjectors[0];
			m_DecalProjectors.RemoveAt(0);
			m_DecalsMesh.RemoveProjector(decalProjector);
		}
		Mesh mesh = ((MeshFilter)meshR.transform.GetComponent(typeof(MeshFilter))).mesh;
		if ( !( mesh == null ) )
		{
			// Each new decal takes the current UV rectangle index, which advances only after the
			// decal has been added.
			Edelweiss.DecalSystem.DecalProjector newDecalProjector = new Edelweiss.DecalSystem.DecalProjector(position, rotation, decalScale, cullingAngle, meshOffset, m_UVRectangleIndex, m_UVRectangleIndex);
			m_DecalProjectors.Add(newDecalProjector);
			m_DecalsMesh.AddProjector(newDecalProjector);
			Matrix4x4 meshWorldToLocalMatrix = meshR.worldToLocalMatrix;
			Matrix4x4 meshLocalToWorldMatrix = meshR.localToWorldMatrix;
			m_DecalsMesh.Add(mesh, meshWorldToLocalMatrix, meshLocalToWorldMatrix);
			m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
			m_DecalsMesh.OffsetActiveProjectorVertices();
			m_Decals.UpdateDecalsMeshes(m_DecalsMesh);
			NextUVRectangleIndex();
		}
	}
}
