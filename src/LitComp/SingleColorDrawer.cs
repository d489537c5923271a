/*
 * Hands out pooled ray lines for a single-colour light, each with its own copy of one lazily built
 * lit material, tinted with the light's colour. A free line is the first cache key missing from
 * usedLineIds. Otherwise a new line is created, keyed by the cache count and marked used. After
 * parenting, the end caps of all the light's children are reset so that only the last child ends
 * in a point.
 */
using UnityEngine;
using LitEngine;
namespace VLabGeneralAbility.LitComp
{
    public class SingleColorDrawer : BaseDrawerManager
    {
        protected Material SingleColorMat
        {
            get
            {
                if (mSingleColorMat == null)
                {
                    mSingleColorMat = new Material(ResourceHelper.LoadShader("LitComp/Lit"));
                    if (string.IsNullOrEmpty(singleLit.litTexPath))
                        singleLit.litTexPath = "Textures/Arrow&Line/LitTex";
                    // An empty path is replaced by the default and written back into the light. A
                    // texture that fails to load is only logged and leaves mainTexture null.
                    Texture2D tex = ResourceHelper.Load<Texture2D>(singleLit.litTexPath);
                    if (tex == null)
                        Debug.Log("纹理路径不存在，使用默认值");
                    mSingleColorMat.mainTexture = tex;
                }
                return mSingleColorMat;
            }
        }

        private Material mSingleColorMat;

        private SingleColorLit singleLit;
        
        public SingleColorDrawer(BaseLit _lit) 
        {
            singleLit = _lit as SingleColorLit;
            objLayer = singleLit.gameObject.layer;
            SetParent(singleLit.transform);
        }

        /// <summary>
        /// 获取一个光线对象（入射光线、反射光线、折射光线)
        /// </summary>
        /// <returns></returns>
        public override LineRenderer GetLitLine(LineInfo _lineInfo)
        {
            LineRenderer line = null;
            //字典中查找
            foreach (var obj in linesCache)
            {
                if (!usedLineIds.Contains(obj.Key))
                {
                    obj.Value.gameObject.SetActive(true);
                    usedLineIds.Add(obj.Key);
                    line = obj.Value;
                    break;
                }
            }
            //如果没有则创建新的光线物体
            if (line == null)
            {
                line = new GameObject("SingleLitLine_" + linesCache.Count).AddComponent<LineRenderer>();
                line.gameObject.layer = objLayer;
                line.widthMultiplier = 0.025f; //设置光线线条粗细，装配为全局设计
                line.numCapVertices = 1; //设置光线线尾是否变为接近圆形，0/1
                //添加到缓存中
                int index = linesCache.Count;
                // Keys follow creation order and entries are never removed, so the count is always
                // an unused key.
                linesCache.Add(index, line);
                usedLineIds.Add(index);
            }
            //对新对象初始化显示
            if (line.sharedMaterial == null)
                line.sharedMaterial = new Material(SingleColorMat);
            line.sharedMaterial.color = new Color(singleLit.LitColor.r, singleLit.LitColor.g, singleLit.LitColor.b, singleLit.LitColor.a*_lineInfo.m_Alpha);
            line.transform.SetParent(parent);

            int cnt = parent.childCount;
            // Reads a LineRenderer from every child of the parent. The child last in sibling order
            // gets 0 cap vertices and the rest get 1, and this runs each time a line is handed
            // out.
            for (int i = 0; i < cnt; i++)
            {
                if(i == cnt-1)
                {
                    parent.GetChild(i).GetComponent<LineRenderer>().numCapVertices = 0;//设置最后一个线源轨迹光线尾巴为尖
                }
                else
                {
                    parent.GetChild(i).GetComponent<LineRenderer>().numCapVertices = 1;
                }
            }
            return line;

        }
        
    }
}
