/*
 * Raises a bulge in a mesh whose size follows a pressure value. InitYaQiangJi must run first: it
 * keeps the mesh's starting vertices, and Calculate derives from them the largest distance from
 * the mesh origin and the largest y. SetPress rebuilds every vertex from those starting positions,
 * so repeated calls do not accumulate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace VLabGeneralAbility
{
    public class YaQiangJiCtrl : MonoBehaviour
    {
        private MeshFilter filer = null;
        private Vector3[] vertices;
        private float maxDictance = 0.0f;
        private float maxY = 0.0f;
        List<Vector3> newVertices = new List<Vector3>();

        List<float> dict = new List<float>();//点到原点的距离集合
        System.Collections.Generic.List<System.Collections.Generic.List<int>> points = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();//点到原点的距离的索引集合的集合

        public void InitYaQiangJi()
        {
            filer = gameObject.GetComponent<MeshFilter>();
            vertices = filer.mesh.vertices;
            Calculate(vertices);
        }

        public void SetPress(float press)
        {
            newVertices.Clear();
            // Press scales both the bulge radius and its peak; press 0 gives radius 0, so no
            // vertex passes the strict less-than test and the mesh returns to its starting shape.
            float maxDictanceTemp = maxDictance * press;
            float maxYTemp = maxY * press;
            for (int i = 0; i < vertices.Length; i++)
            {
                if (vertices[i].magnitude < maxDictanceTemp)
                {
                    float newX = vertices[i].x;
                    // Lift falls linearly from maxYTemp at the origin to zero at the radius; with
                    // radius 2 and height 1, a vertex at distance 0.5 rises by (2 - 0.5) / 2 * 1 =
                    // 0.75, and x and z stay fixed.
                    float newY = vertices[i].y + (maxDictanceTemp - vertices[i].magnitude) / maxDictanceTemp * maxYTemp;
                    float newZ = vertices[i].z;
                    newVertices.Add(new Vector3(newX, newY, newZ));
                }
                else
                {
                    newVertices.Add(vertices[i]);
                }
            }
            filer.mesh.vertices = newVertices.ToArray();

            filer.mesh.RecalculateNormals();
            filer.mesh.RecalculateBounds();
        }

        /// <summary>
        /// Also fills dict with distances in ascending order, merging any distance within 0.0001 of
        /// an existing entry, and points holds, at the same position, the vertex indices sharing
        /// that distance. maxY starts at 0, so it stays 0 if no vertex has positive y.
        /// </summary>
        private void Calculate(Vector3[] pos)
        {
            float med = 0.0f;
            for (int i = 0; i < pos.Length; i++)
            {
                med = pos[i].magnitude;//pos[i].magnitude指点到原点的距离
                maxDictance = med > maxDictance ? med : maxDictance;//pos[i].magnitude指点到原点的距离
                maxY = pos[i].y > maxY ? pos[i].y : maxY;
                if (dict.Count == 0)
                {
                    dict.Add(med);//med点到原点的距离
                    points.Add(new List<int>() { i });//i为点云的索引
                }
                else
                {
                    float valueEqual = float.MinValue;
                    //先取出值相等的值
                    foreach (var value in dict)
                    {
                        if (Mathf.Abs(value - med) < 0.0001f)
                        {
                            valueEqual = value;
                            break;
                        }
                    }
                    if (valueEqual != float.MinValue)
                    {
                        if (dict.Contains(valueEqual))
                        {
                            int index = dict.IndexOf(valueEqual);
                            points[index].Add(i);
                        }
                    }
                    //值不相等的情况下,直接插入
                    else
                    {
                        // Inserting before the first larger distance keeps dict ascending; when no
                        // entry is larger, the distance is appended at the end.
                        for (int j = 0; j < dict.Count; j++)
                        {
                            if (med < dict[j])
                            {
                                dict.Insert(j, med);
                                points.Insert(j, new List<int>() { i });
                                break;
                            }
                            else if (j == dict.Count - 1)
                            {
                                dict.Add(med);
                                points.Add(new List<int>() { i });
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
