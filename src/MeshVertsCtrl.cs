/*
 * Edits the vertices of one GameObject's mesh. Init caches the mesh from the object's MeshFilter,
 * GetMeshVertices hands out a copy of its vertex array, and SetMeshVertices writes an array back
 * and rebuilds normals and bounds. Init must succeed first; until then reads return null and
 * writes only log an error.
 */
using UnityEngine;
using NdGui;

namespace VLabGeneralAbility
{
    public class MeshVertsCtrl: MonoBehaviour
    {
        Mesh _meshObj;
        public void Init(GameObject obj)
        {
            if (obj == null)
            {
                Debug.LogError("The Mesh Obj is null");
            }
            else
            {
                // MeshFilter.mesh gives this filter its own mesh instance, so vertex edits made
                // through this class do not change a mesh asset shared with other objects. An
                // object with no MeshFilter makes this line throw.
                _meshObj = obj.GetComponent<MeshFilter>().mesh;
            }

        }
        /// <summary>
        /// 获取顶点数组的副本
        /// </summary>
        public Vector3[] GetMeshVertices()
        {
            if (_meshObj!=null)
            {
                return _meshObj.vertices.Clone() as Vector3[];
            }
            else
                return null;
        }
        /// <summary>
        /// 设置顶点，并重新计算法线和包围盒
        /// </summary>
        /// <param name="verts"></param>
        public void SetMeshVertices(Vector3[] verts)
        {
            if (_meshObj!=null && verts!=null)
            {
                _meshObj.vertices = verts;
                // Normals and bounds are rebuilt after the new positions are set, so lighting and
                // culling follow the moved vertices.
                _meshObj.RecalculateNormals();
                _meshObj.RecalculateBounds();
            }
            else
            {
                Debug.LogError("The Mesh obj is null");
            }
        }
    }

}
