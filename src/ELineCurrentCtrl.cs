/*
 * Shows current flowing along a wire by scrolling the main texture of a MeshRenderer's material. A
 * shader float "_Switch" turns the effect on only when the global "XianShiDaoXianDianLiu" setting
 * is on and Speed is nonzero. InitPath picks the target transform, reads that setting and
 * subscribes once to its changes. SetCurrentDir, SetMatTilling and UpdateCurrentStatus then update
 * the speed, the tiling and the switch. While ONOFF is true, Update adds Speed times frame time to
 * the texture's x offset; InitPath must run first, since the other methods read _tran without a
 * check.
 */
using RalvoRo.LabFramework;
using UnityEngine;
using Autofac;
using UnityEngine.Events;
namespace VLabGeneralAbility
{
    /// <summary>
    /// 导线动画控制脚本
    /// </summary>
    public class ELineCurrentCtrl : MonoBehaviour
    {
        
        /// <summary>
        /// This is the target renderer's instance material: Unity's .material gives each renderer
        /// its own copy, so changes here affect only this wire.
        /// </summary>
        Material _mat;
        //动画控制物体
        Transform _tran;
        //基础贴图平铺值
        float _defaultTilling=3.0f;
        //初始偏移量
        float _xOffset = 0;
        //流动基础速度
        float _speed = 0;

        bool _onoff = false;

        /// <summary>
        /// Guards InitSwitchListener so that repeated InitPath calls register the settings listener
        /// only once.
        /// </summary>
        bool _listenerAdded = false;

        float _scale=1;
        public float Speed {
            get {
                return _speed;
            }
            set
            {
                _speed = value;
            }
            }

        public bool ONOFF 
        {
            get
            { return _onoff; }
            set
            {
                _onoff = value;
            }
        }
        public float Scale
        { 
            get {
                return _scale;
            }
            set {
                _scale = value;
            }
                 
        }

        /// <summary>
        /// 显示/不显示导线电流方向的设置监听
        /// </summary>
        private void InitSwitchListener()
        {
            if (_listenerAdded)
            {
                return;
            }
            IGlobalSetting globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
            globalSetting.AddListener("XianShiDaoXianDianLiu", XSDXDLSystemSettingListener);
            _listenerAdded = true;
        }
        /// <summary>
        /// 设置显示/不显示导线电流方向
        /// </summary>
        /// <param name="obj"></param>
        private  void XSDXDLSystemSettingListener(object obj)
        {
            // Unity's overloaded equality treats a destroyed component as null, so a callback that
            // arrives after destruction returns before it touches _tran.
            if (this == null)
            {
                return;
            }
            //获取主开关状态
            bool val = (bool)obj;
            // The setting value is cast straight to bool, and ONOFF also gates the texture
            // scrolling in Update.
            ONOFF = val;
            _mat = _tran.GetComponent<MeshRenderer>().material;
            if (null == _mat)
            {
                // 找不到导线材质
                Debug.LogError(string.Format(" ERROR : 找不到导线材质"));
            }
            else
            {
                // _Switch is 1 only when the setting is on and Speed is nonzero. For example, with
                // the setting on and Speed 0 it is 0, so a wire with no current shows no flow.
                if (val)
                {
                    if (Speed != 0)
                    {
                        _mat.SetFloat("_Switch", 1);
                       
                    }
                    else
                    {
                        _mat.SetFloat("_Switch", 0);
                    }
                }
                else
                {
                    _mat.SetFloat("_Switch",0);
                   
                }
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="path">要控制流动的物体的引用路径</param>
        public void InitPath(string path) {
            // A null path targets this object itself; any other path is looked up as a child of
            // this object.
            if (path == null)
            {
                _tran = transform;
            }
            else
            {
                _tran = FindUtility.FindChild(transform, path);
            }

            if (_tran != null)
            {
                _mat = _tran.GetComponent<MeshRenderer>().material;
                if (null == _mat)
                {
                     //找不到目标路径的材质           
                    Debug.LogError(string.Format("InitPath ERROR : 找不到目标路径的材质"));
                    return;
                }              
            }
            else
            {
               // 找不到目标路径                   
                Debug.LogError(string.Format("InitPath ERROR : 找不到目标路径"));
                return;
            }
            // Reading the current setting here lets a wire created after the setting changed start
            // in the right state; later changes come through the listener.
            IGlobalSetting globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
            ONOFF = (bool)globalSetting.GetValue("XianShiDaoXianDianLiu");
            if (ONOFF)
            {
                if (Speed != 0)
                {
                    _mat.SetFloat("_Switch", 1);
                }
                else
                {
                    _mat.SetFloat("_Switch", 0);
                }
            }
            else
            {
                _mat.SetFloat("_Switch", 0);
            }
            _mat.SetFloat("_FlashSpeedX", 0);
            InitSwitchListener();
        }


		/// <summary>
        /// 设置电流方向
        /// </summary>
        /// <param name="value"></param>
        public void SetCurrentDir(float value) {
            _mat = _tran.GetComponent<MeshRenderer>().material;
            if (null == _mat)
            {
                // 找不到导线材质
                Debug.LogError(string.Format("SetCurrentDir ERROR : 找不到导线材质"));
                return;
            }
            else
            {
                // The sign of Speed sets the flow direction, because Update adds it to the x
                // offset; zero stops the flow and turns _Switch off.
                Speed = value;
                // The tiling x value is Scale times the base of 3, so Scale 2 gives 6 repeats
                // along the wire.
                _mat.SetTextureScale("_MainTex", new Vector2(Scale* _defaultTilling, 1));
                if (ONOFF)
                {
                    if (Speed != 0)
                    {
                        _mat.SetFloat("_Switch", 1);
                    }
                    else
                    {
                        _mat.SetFloat("_Switch", 0);
                    }
                }
                else
                {
                    _mat.SetFloat("_Switch", 0);
                }
            }
            
        }
        /// <summary>
		/// 设置贴图平铺缩放
		/// </summary>
		/// <param name="_input"></param>
		public void SetMatTilling(float _input){
           // Scale is always stored but is applied only if a material is already cached; otherwise
           // the next SetCurrentDir or UpdateCurrentStatus applies it.
           Scale = _input;
            if (_mat)
            {
                _mat.SetTextureScale("_MainTex", new Vector2((Scale * _defaultTilling), 1));
            }
        }
        /// <summary>
		/// 更新导线状态（实验使用）
		/// </summary>
		public void UpdateCurrentStatus() {
            _mat = _tran.GetComponent<MeshRenderer>().material;
            if (null == _mat)
            {
                // 找不到导线材质
                Debug.LogError(string.Format("SetCurrentDir ERROR : 找不到导线材质"));
                return;
            }
            else
            {
                // _Switch is cleared first and then set again by the same rule as SetCurrentDir,
                // which reapplies tiling and the switch without changing Speed.
                _mat.SetFloat("_Switch", 0);
                _mat.SetTextureScale("_MainTex", new Vector2(Scale * _defaultTilling, 1));
                if (ONOFF)
                {
                    if (Speed != 0)
                    {
                        _mat.SetFloat("_Switch", 1);
                    }
                    else
                    {
                        _mat.SetFloat("_Switch", 0);
                    }
                }
                else
                {
                    _mat.SetFloat("_Switch", 0);
                }
            }
        }
        void Update()
        {
            // ONOFF starts false, so nothing scrolls until InitPath or the listener turns it on.
            if (ONOFF)
            { 
                _mat = _tran.GetComponent<MeshRenderer>().material;
                _xOffset += Speed * Time.deltaTime;
              // The y offset stays at 0.6 and only x moves; a negative Speed scrolls the other
              // way.
              _mat.SetTextureOffset("_MainTex", new Vector2(_xOffset, 0.6f));   
            }
        }
    }
}
