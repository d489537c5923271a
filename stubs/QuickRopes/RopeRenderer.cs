// Stand-in for QuickRopes' RopeRenderer: keeps the tube settings that SetRenderer gives. It draws nothing.
using UnityEngine;

namespace PicoGames.QuickRopes
{
    public class RopeRenderer : MonoBehaviour
    {
        public Material material;
        public Vector2 uvTile;
        public int edgeCount;
        public int edgeDetail;
        public int edgeIndent;
        public float radius;
        public int strandCount;
        public float strandOffset;
        public float strandTwist;
        public string layerName;

        public void SetRenderer(Material mat, Vector2 uvTile, int edgeCount, int edgeDetail, int edgeIndent, float radius, int strandCount, float strandOffset, float strandTwist, string layerName)
        {
            material = mat;
            this.uvTile = uvTile;
            this.edgeCount = edgeCount;
            this.edgeDetail = edgeDetail;
            this.edgeIndent = edgeIndent;
            this.radius = radius;
            this.strandCount = strandCount;
            this.strandOffset = strandOffset;
            this.strandTwist = strandTwist;
            this.layerName = layerName;
        }
    }
}
