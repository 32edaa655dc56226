// Stand-in for the Unity engine, not the engine itself: meshes, renderers and materials hold what
// the scripts give them. Nothing is rendered and there is no physics.
namespace UnityEngine
{
    public class Mesh
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public int[] triangles { get; set; } = new int[0];

        public void Optimize() { }

        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        Mesh made;

        public Mesh mesh { get => made ?? (made = new Mesh()); set => made = value; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh { get; set; }

        public bool convex { get; set; }
    }

    public class Texture { }

    public class Material
    {
        public Texture mainTexture { get; set; }

        public void SetTexture(string name, Texture value) { }
    }
}
