/*
 * Simulates foam on a water surface as a fixed ring of particles and rebuilds one flat mesh of
 * quads from them every frame. The trigger collider feeds it: OnTriggerStay finds a rigidbody on
 * the touching object or its parents and spawns particles scaled by its speed and bounds.
 * AddFoamParticles overwrites slots in turn. Update fades, moves and grows each live particle,
 * then writes vertices, colours, UVs and triangles to the MeshFilter mesh. Start must run first,
 * because it allocates the particle array.
 */
using System;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Random = UnityEngine.Random;


[Serializable]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class WaterSpume : MonoBehaviour
{
	/// <summary>
	/// Size of the ring buffer. Once it is full, new particles overwrite the oldest slots.
	/// </summary>
	public int maxParticles;
	/// <summary>
	/// Seconds a particle at intensity 1 takes to fade to zero. Particles that start weaker vanish
	/// sooner.
	/// </summary>
	public float maxLife;
	
	/// <summary>
	/// Next slot to write in foam, wrapping around at maxParticles.
	/// </summary>
	int index;
	public FoamParticle[] foam;
		
	public WaterSpume ()  {
		maxParticles = 1024;
		maxLife = 16.0f;
	}
	
	public virtual void Start ()
	    {
	        // Trigger mode lets objects pass through the collider while still firing
	        // OnTriggerStay.
	        collider.isTrigger = true;
	        foam = new FoamParticle[maxParticles];
	        for (int i = 0; i < maxParticles; i++) 
	            foam[i] = new FoamParticle();
	        
	        // An empty mesh is created when none is present, so Update always has one to fill.
	        if (((MeshFilter)GetComponent(typeof(MeshFilter))).mesh == null) 
	            ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh = new Mesh();
	    }
	
	public virtual void AddFoamParticles (Vector3 pos, Vector3 ext, float intensity)
	    {
	        // Makes the position relative to this object and flattens both the position and the
	        // extents onto the water plane.
	        pos = pos - transform.position;
	        pos.y = 0;
	        ext.y = 0;
	        intensity = Mathf.Clamp01(intensity);
	        
	        // Square root of the footprint size. Objects smaller than 1 also have their intensity
	        // cut: an extents magnitude of 0.25 gives mag 0.5 and half the intensity.
	        float mag = Mathf.Sqrt(ext.magnitude);
	        if (mag < 1) intensity *= mag;
	        
	        // Expected spawn count for this frame. The fraction becomes one extra particle with
	        // matching probability: for v = 2.3, three particles spawn about 30% of the time and
	        // two otherwise.
	        float v = intensity * mag * Time.deltaTime * 50;
	        int n = (int)Mathf.Floor(v);
	        n += (v - n > Random.value ? 1 : 0);
	        for (; n > 0; n--) 
	        {
	            Vector3 v3 = Random.insideUnitSphere;
	            v3.y = 0;
	            // Scatters the particle inside the object's footprint and sets it drifting along
	            // the same direction, faster for higher intensity.
	            foam[index].pos = pos + Vector3.Scale (v3, ext);
	            foam[index].velo = v3 * intensity;
	            foam[index].intensity = Random.value * intensity;
	            foam[index].startIntensity = foam[index].intensity;
	            // The half-size is a random direction times 1 to 2.5 times mag. Zeroing y
	            // afterwards can shorten it.
	            foam[index].ext = Random.onUnitSphere * (1 + 1.5f * Random.value) * mag;
	            foam[index].ext.y = 0;
	            
	            index = (index + 1) % maxParticles;
	        }
	    }
	
	public virtual void Update ()
    {
	    int n = 0;
        for (int i = 0; i < maxParticles; i++) {
            // Fading is linear, and particles at or below zero stay in the array but are skipped.
            foam[i].intensity = foam[i].intensity - Time.deltaTime / maxLife;
            if (foam[i].intensity > 0) {
                foam[i].pos = foam[i].pos + foam[i].velo * Time.deltaTime;
                var m = foam[i].ext.magnitude;
                // Scaling by 1 + dt*0.5/m adds dt*0.5 to the length, so every quad grows by 0.5
                // units per second.
                foam[i].ext = foam[i].ext * (1 + Time.deltaTime * .5f / m);
                n += 1;
            }
        }
        
        // Sized from the live count of the first pass, so the second pass fills every slot
        // exactly.
        Vector3[] vertices = new Vector3[n * 4];		
        Color[] colors = new Color[n * 4];				
        Vector2[] uvs = new Vector2[n * 4];
        int[] tris = new int[n * 6];				
        
        n = 0;
        for (int i = 0; i < maxParticles; i++) 
            if (foam[i].intensity > 0) {
                // build vertices, colors, uvs and triangles		
                Vector3 v1 = foam[i].ext;
                // v2 is v1 turned 90 degrees in the horizontal plane, so the four corners form a
                // square aligned with ext.
                Vector3 v2 = new Vector3(v1.z, 0, -v1.x);
                vertices[n * 4 + 0] = foam[i].pos + v1;
                vertices[n * 4 + 1] = foam[i].pos + v2;
                vertices[n * 4 + 2] = foam[i].pos - v1;
                vertices[n * 4 + 3] = foam[i].pos - v2;
                float v = foam[i].intensity;
                // A particle fades in over its first 0.03 of lost intensity: brightness starts at
                // zero at spawn and then follows intensity.
                if (foam[i].startIntensity - v < 0.03f)
                    v *= (foam[i].startIntensity - v) / 0.03f;
                // Multiplying the whole Color halves alpha as well, so every vertex has alpha 0.5.
                colors[n * 4 + 0] = .5f * new Color(v, v, v, 1);
                colors[n * 4 + 1] = .5f * new Color(v, v, v, 1);
                colors[n * 4 + 2] = .5f * new Color(v, v, v, 1);
                colors[n * 4 + 3] = .5f * new Color(v, v, v, 1);
                uvs[n * 4 + 0] = new Vector2(0, 0);
                uvs[n * 4 + 1] = new Vector2(1, 0);
                uvs[n * 4 + 2] = new Vector2(1, 1);
                uvs[n * 4 + 3] = new Vector2(0, 1);
                // Two triangles, 0-1-2 and 2-3-0, wound the same way, cover the quad.
                tris[n * 6 + 0] = n * 4 + 0;
                tris[n * 6 + 1] = n * 4 + 1;
                tris[n * 6 + 2] = n * 4 + 2;
                tris[n * 6 + 3] = n * 4 + 2;
                tris[n * 6 + 4] = n * 4 + 3;
                tris[n * 6 + 5] = n * 4 + 0;
                n += 1;
            }
    
        Mesh mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
        // Clearing first keeps the old triangle indexes from clashing with a new, shorter vertex
        // array.
        mesh.Clear ();
        mesh.vertices = vertices;
        mesh.triangles = tris;
        mesh.colors = colors;
        mesh.uv = uvs;
    }
	
	public virtual Rigidbody GetComponentRigidBody (object cmp)
	    {
	        // Looks up the rigidbody and transform properties by name and climbs the transform
	        // parents until a rigidbody is found. It returns null if none exists up to the root.
	        return (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(cmp, "rigidbody"), null) ? 
	            (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(cmp, "transform"), "parent"), null) ? null : GetComponentRigidBody(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(cmp, "transform"), "parent"))) : 
	            (Rigidbody)UnityRuntimeServices.GetProperty(cmp, "rigidbody"));
	    }
	
	public virtual void OnTriggerStay (object other)
	    {
	        Rigidbody rigidBody = GetComponentRigidBody(other);
	        if (rigidBody != null) {
	            Vector3 pos = (Vector3)UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(other, "transform"), "position");
	            Vector3 extents = (Vector3)UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(other, "bounds"), "extents");
	            // Intensity rises with speed. At 20 units per second it reaches 1, the value
	            // AddFoamParticles clamps to.
	            AddFoamParticles(pos, extents, rigidBody.velocity.magnitude * 0.05f);
	        }
	    }
}
