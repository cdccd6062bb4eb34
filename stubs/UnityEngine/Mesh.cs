// Stand-in for Unity's meshes: Mesh (vertices and triangles), MeshFilter, MeshRenderer,
// SkinnedMeshRenderer and StaticBatchingUtility. Nothing is drawn: the renderers keep what is set
// and report it; Combine marks the mesh renderers under its root as statically batched.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];

        // Copies in and out, as Unity's arrays are.
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }

        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Renderer
    {
        public bool isPartOfStaticBatch { get; internal set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] boneList = new Transform[0];

        public Transform[] bones { get { return (Transform[])boneList.Clone(); } set { boneList = (Transform[])value.Clone(); } }
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
            foreach (MeshRenderer r in staticBatchRoot.GetComponentsInChildren<MeshRenderer>())
                if (r.GetComponent<MeshFilter>() != null) r.isPartOfStaticBatch = true;
        }
    }
}
