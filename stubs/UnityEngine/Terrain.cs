// Stand-in for Unity's Terrain: the first enabled one on an active GameObject is activeTerrain; it
// keeps the heightmap pixel error it is given (nothing is drawn).
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public float heightmapPixelError { get; set; } = 5f;

        public static Terrain activeTerrain
        {
            get
            {
                foreach (GameObject g in GameObject.scene)
                {
                    if (!g.activeInHierarchy) continue;
                    Terrain t = g.GetComponent<Terrain>();
                    if (t != null && t.enabled) return t;
                }
                return null;
            }
        }
    }
}
