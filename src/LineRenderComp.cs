/*
 * Wraps the LineRenderer on this GameObject behind ILineRenderComp. InitLine must run first: it
 * reuses or adds the renderer, gives it a new material, sets the colors to red, applies the widths
 * and chooses world or local space. Every other method returns without doing anything while
 * mLineRenderer is unset, so calls made before InitLine are silently ignored.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class LineRenderComp : MonoBehaviour, ILineRenderComp
    {
        private LineRenderer mLineRenderer;

        public void InitLine(float startWidth ,float endWidth, bool isWorld)
        {
            // Reuses an existing LineRenderer so that calling InitLine again does not add a second
            // one.
            mLineRenderer = gameObject.GetComponent<LineRenderer>();
            if (mLineRenderer == null) {
                mLineRenderer = gameObject.AddComponent<LineRenderer>();
            }
            // Each call creates a new Material instance for this renderer.
            mLineRenderer.material = new Material(Shader.Find("Particles/Alpha Blended"));
            mLineRenderer.material.SetColor("_TintColor", new Color(1, 1, 1, 1));
            // These calls succeed only because mLineRenderer was assigned just above.
            SetColors(Color.red, Color.red);
            SetWidth(startWidth, endWidth);
            // A later SetProperties call can override this.
            mLineRenderer.useWorldSpace = isWorld;
        }

        public void SetWidth(float _start,float _end)
        {
            if (mLineRenderer == null) return;
            mLineRenderer.startWidth = _start;
            mLineRenderer.endWidth = _end;
        }

        /// 设置组件的属性
        public void SetProperties(bool _useWorld,bool _loop, LineAlignment _alignment,LineTextureMode _mode,int _cornerVerts =0, int _endCapVerts =0,int _sortOrder = 0)
        {
            if (mLineRenderer == null) return;
            mLineRenderer.useWorldSpace = _useWorld;
            mLineRenderer.loop = _loop;
            mLineRenderer.alignment = _alignment;
            mLineRenderer.textureMode = _mode;
            mLineRenderer.numCornerVertices = _cornerVerts;
            mLineRenderer.numCapVertices = _endCapVerts;
            mLineRenderer.sortingOrder = _sortOrder;
        }

        // 设置颜色
        public void SetColors(Color _start, Color _end)
        {
            if (mLineRenderer == null) return;
            mLineRenderer.startColor = _start;
            mLineRenderer.endColor = _end;
        }

        // 设置端点
        public void SetPosition(int _index, Vector3 _pos)
        {
            if (mLineRenderer == null) return;
            // Ignores an index outside the current point count. Set the count first with
            // SetPositionCount or SetPositions.
            if (_index < 0 || _index >= mLineRenderer.positionCount) return;
            mLineRenderer.SetPosition(_index, _pos);
        }

        // 设置连线点
        public void SetPositions(Vector3[] vec)
        {
            if (mLineRenderer == null) {
                return;
            }
            // Resizes the line to the array's length so that SetPositions fills every point and
            // leaves no stale ones.
            mLineRenderer.SetVertexCount(vec.Length);
            mLineRenderer.SetPositions(vec);
        }

        public void SetPositionCount(int count)
        {
            if (mLineRenderer == null) return;
            // Growing the count adds points that the renderer fills itself. Set them with
            // SetPosition afterwards.
            mLineRenderer.positionCount = count;
        }
    }
}
