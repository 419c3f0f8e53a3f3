// Stand-in for the Edelweiss decal system asset and its DS_Decals component: decals objects with
// their UV rectangles, projectors keeping the values they were made with, a decals mesh holding its
// projectors and the meshes added for them, and a cutter. No geometry is built; each step records
// what it did on the projectors it touched.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public class UVRectangle
    {
        public Vector2 lowerLeftUV, upperRightUV = Vector2.one;
    }

    public abstract class GenericDecalsBase : MonoBehaviour
    {
        public UVRectangle[] uvRectangles = new UVRectangle[0];
        public Transform CachedTransform { get { return transform; } }
    }

    public abstract class GenericDecals<D, P, M> : GenericDecalsBase
        where D : GenericDecals<D, P, M> where P : DecalProjectorBase where M : GenericDecalsMesh<D, P, M>
    {
        // The decals meshes pushed to this decals object, each once.
        public readonly List<M> decalsMeshes = new List<M>();
        public void UpdateDecalsMeshes(M decalsMesh) { if (!decalsMeshes.Contains(decalsMesh)) decalsMeshes.Add(decalsMesh); }
    }

    public class Decals : GenericDecals<Decals, DecalProjectorBase, DecalsMesh> { }

    public abstract class DecalProjectorBase
    {
        // The meshes added while this projector was the active one, and the later steps done on it.
        public readonly List<Mesh> targetMeshes = new List<Mesh>();
        public bool IsCut, IsOffset;
    }

    public class DecalProjector : DecalProjectorBase
    {
        public Vector3 Position, Scale;
        public Quaternion Rotation;
        public float CullingAngle, MeshOffset;
        public int UV1RectangleIndex, UV2RectangleIndex;

        public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex)
        {
            Position = position; Rotation = rotation; Scale = scale; CullingAngle = cullingAngle; MeshOffset = meshOffset;
            UV1RectangleIndex = uv1RectangleIndex; UV2RectangleIndex = uv2RectangleIndex;
        }
    }

    public abstract class GenericDecalsMesh<D, P, M>
        where D : GenericDecals<D, P, M> where P : DecalProjectorBase where M : GenericDecalsMesh<D, P, M>
    {
        public readonly D decals;
        public readonly List<P> projectors = new List<P>();
        protected GenericDecalsMesh(D decals) { this.decals = decals; }

        // The projector added last, which meshes are added for.
        public P ActiveProjector { get { return projectors.Count > 0 ? projectors[projectors.Count - 1] : null; } }
        public void AddProjector(P projector) { projectors.Add(projector); }
        public void RemoveProjector(P projector) { projectors.Remove(projector); }
        public void OffsetActiveProjectorVertices() { if (ActiveProjector != null) ActiveProjector.IsOffset = true; }
    }

    public class DecalsMesh : GenericDecalsMesh<Decals, DecalProjectorBase, DecalsMesh>
    {
        public DecalsMesh(Decals decals) : base(decals) { }

        public void Add(Mesh mesh, Matrix4x4 worldToMeshMatrix, Matrix4x4 meshToWorldMatrix)
        {
            if (ActiveProjector != null) ActiveProjector.targetMeshes.Add(mesh);
        }
    }

    public abstract class GenericDecalsMeshCutter<D, P, M>
        where D : GenericDecals<D, P, M> where P : DecalProjectorBase where M : GenericDecalsMesh<D, P, M>
    {
        public void CutDecalsPlanes(M decalsMesh) { if (decalsMesh.ActiveProjector != null) decalsMesh.ActiveProjector.IsCut = true; }
    }

    public class DecalsMeshCutter : GenericDecalsMeshCutter<Decals, DecalProjectorBase, DecalsMesh> { }
}

// The decals component that the game's decals prefab carries.
public class DS_Decals : Edelweiss.DecalSystem.Decals { }
