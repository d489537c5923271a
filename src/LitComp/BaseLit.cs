/*
 * Drives a light beam component on a GameObject. Init builds a LitEngine for tracing and a drawer
 * manager from BaseDrawerManager, and each trace clears the previous lines before asking the
 * engine to start a new ray. Tracing runs from LateUpdate every detectfrequency frames, or from a
 * manual LitDetectMethod call when internal updates are off. It only runs while the component is
 * initialised, switched on and not paused. Line renderers are cached in mLinesDict by line id and
 * rebuilt on every trace, and the engine is disposed when the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility.LitComp
{
    public class BaseLit : MonoBehaviour
    {
        /// <summary>
        /// 光束类型
        /// </summary>
        private BaseDrawerManager.LitType mlitType;

        /// <summary>
        /// 光线计算引擎
        /// </summary>
        protected LitEngine litEngine;

        /// <summary>
        /// 绘制管理器
        /// </summary>
        protected BaseDrawerManager dwManager;

        /// <summary>
        /// 渲染器字典
        /// </summary>
        protected Dictionary<int, LineRenderer> mLinesDict = new Dictionary<int, LineRenderer>();

        /// <summary>
        /// 计数
        /// </summary>
        private int count = 0;

        /// <summary>
        /// 每几帧绘制一次
        /// </summary>
        protected int detectfrequency = 1;

        /// <summary>
        /// 光束类型
        /// </summary>
        public BaseDrawerManager.LitType litType { get { return mlitType; } }
        /// <summary>
        /// Set only by Init. Both update paths refuse to trace until it is true, so Init must run
        /// before switching on leads to any drawing.
        /// </summary>
        private  bool baseInited = false;
        /// <summary>
        /// 标示光功能开关
        /// </summary>
        protected bool b_OnOff = false;

        /// <summary>
        /// 是否使用内部更新，默认LateUpdate更新，为了开放用户手动更新的功能
        /// </summary>
        protected bool b_InternalUpdate = true;

        /// <summary>
        /// 是否暂停光的绘画
        /// </summary>
        protected bool b_Pause = false;
        /// <summary>
        /// 初始设置,_internalUpdate：是否使用内部更新，默认true
        /// </summary>
        /// <returns></returns>
        public virtual bool Init(BaseDrawerManager.LitType _type, LitUtils.LitColorType _color, string _detectLayer = "", bool _internalUpdate = true)
        {
            mlitType = _type;
            dwManager = BaseDrawerManager.CreateDrawLineManager(this);
            // The engine must exist before SetDetectLayer, which calls into it. The return value
            // reports whether both the engine and the drawer manager were created.
            litEngine = new LitEngine(_color, _type);
            SetDetectLayer(_detectLayer);
            baseInited = true;
            b_InternalUpdate = _internalUpdate;
            return litEngine != null && dwManager != null;
        }

        public void SetDetectLayer(string _layer)
        {
            // Requires Init to have created litEngine. A null or empty layer name falls back to
            // "default", and the layer is stored in slot 0 of the engine.
            if (string.IsNullOrEmpty(_layer))
                _layer = "default";
            litEngine.SetDetectLayer(0, _layer);
        }
        public virtual void SetOnOff(bool _b)
        {
            b_OnOff = _b;
            // Switching off clears the drawn lines at once. Switching on draws nothing until the
            // next trace.
            if (!_b)
                if (dwManager != null)
                    dwManager.Reset();
        }

        public virtual void Pause(bool _t)
        {
            b_Pause = _t;
        }

        public virtual void SetLitRay(Vector3 sPos, Vector3 direcion)
        {
            if (litEngine != null)
                litEngine.SetLitRay(sPos, direcion, transform);
        }

        /// <summary>
        /// 设置绘制的频率
        /// </summary>
        /// <param name="_df">频率</param>
        public void SetDetectFrequency(int _df)
        {
            // A value below 1 would make the modulo in LateUpdate divide by zero, so the frequency
            // is held between 1 and 25; for example, 0 becomes 1 and 40 becomes 25.
            detectfrequency = Mathf.Clamp(_df, 1, 25);
        }

        public virtual void LitDetectMethod()
        {
            if (!baseInited
                || b_Pause
                || !b_OnOff || dwManager == null || litEngine == null)
                return;
            // The cache is cleared and the drawer reset before StartRay. Point callbacks raised
            // during this trace therefore request renderers from the drawer again instead of
            // reusing last trace's entries.
            mLinesDict.Clear();
            dwManager.Reset();
            litEngine.StartRay();
        }

        protected virtual void LateUpdate()
        {
            if (!b_InternalUpdate)
                return;
            if (b_Pause)
                return;
            if (!baseInited
                || !b_OnOff || dwManager == null || litEngine == null)
                return;
            // Trace with detectfrequency 3: count 0 draws and is reset to 1, counts 1 and 2 skip,
            // then 3 % 3 is 0 and draws again. A trace therefore happens once every 3 frames.
            if (count++ % detectfrequency != 0) return;
            count = 1;
            LitDetectMethod();
        }

        /// <summary>
        /// Gets a renderer the first time a line id appears in this trace, then copies the line's
        /// points into it. A line with fewer than two points keeps its renderer but receives no
        /// positions.
        /// </summary>
        protected virtual void OnAddPoint(int _lineId, LitEngine.LineInfo _info)
        {
            if (!mLinesDict.ContainsKey(_lineId))
            {
                mLinesDict.Add(_lineId, dwManager.GetLitLine(_info));
            }
            if (_info.m_LinePoints.Count >= 2)
            {
                mLinesDict[_lineId].positionCount = _info.m_LinePoints.Count;
                Vector3[] vs = new Vector3[mLinesDict[_lineId].positionCount];
                _info.m_LinePoints.CopyTo(vs);
                mLinesDict[_lineId].SetPositions(vs);
            }
        }

        private void OnDestroy()
        {
            // Releases the engine's resources, but only if Init created one.
            if (litEngine != null)
                litEngine.EngineDespose();
        }

        private void OnDrawGizmos()
        {
           
        }
    }
}
