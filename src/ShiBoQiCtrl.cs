/*
 * Simulates an oscilloscope in Unity. Dial setters check values in [0,300], convert them through
 * ShiBoQiConverter into focus, brightness, gain, shift, attenuation and sweep settings, and move,
 * scale or fade a focus-dot sprite. PowerClickSwitch(true) starts a poll every INVOKE_REPEAT_TIME
 * seconds. Each poll picks the X and Y arrays from the circuit engine or the audio component,
 * based on the attenuation index, sweep index, input device and connected ports. OnRenderObject
 * then draws those arrays as GL lines in the screen's space, and when both arrays are empty it
 * shows only the dot. InitPath must run first, because it finds the screen and dot and adds the
 * audio component the other methods use.
 */
using Nd.Lab.CircuitSDK;
using Nd.Vlab.AudioSdk;
using UnityEngine;
using UnityEngine.UI;


namespace VLabGeneralAbility
{
    public class ShiBoQiCtrl : MonoBehaviour
    {
        ///<summary>模块自有的音频播放控件</summary>
        AudioComponent AudioCtrl;

        ///<summary>Unity调用方法的间隔时间(回调用于获取仪器数据)</summary>
        const float INVOKE_REPEAT_TIME = 0.1f;

        /// <summary>
        /// Screen transform; OnRenderObject multiplies by its localToWorldMatrix, so trace vertices
        /// are in the screen's local space.
        /// </summary>
        Transform _screen;
        /// <summary>
        /// Focus dot. The shift setters move it, the focus setters scale it, and the shift setters
        /// and each poll turn it on or off; most methods use it without a null check, so InitPath
        /// must have found it.
        /// </summary>
        Transform _focus;
        /// <summary>
        /// Renderer of the focus dot; SetBrigthness rewrites only its alpha.
        /// </summary>
        private SpriteRenderer _DianSR;

        ///<summary>激励设备的枚举</summary>
        public enum EquipInput { Empty, HuaTong, StudentPower };

        /// <summary>x位移左坐标点</summary>
        public const float MIN_XSHIFT = -0.073f;
        /// <summary>左右端点值X</summary>
        public const float MAX_XSHIFT = 0.077f;
        /// <summary>y位移左坐标点</summary>
        public const float MIN_YSHIFT = -0.036f;
        /// <summary>上下端点值Y</summary>
        public const float MAX_YSHIFT = 0.036f;

        /// <summary>
        /// Arrays chosen by the latest poll and read by OnRenderObject. A null array means that
        /// axis has no signal, and both null means no trace and possibly the dot instead.
        /// </summary>
        double[] xData = null, yData = null;

        // 仪器输入设备
        EquipInput _equip = EquipInput.Empty;
        /// <summary>
        /// Set by SetLinkStatus; the poll uses it to choose between audio samples and
        /// circuit-engine arrays.
        /// </summary>
        public EquipInput Equip
        {
            get
            {
                return _equip;
            }
            set
            {
                _equip = value;
            }
        }

        //x端口上是否接入连线
        bool _xInput = false;
        /// <summary>
        /// Set by SetLinkStatus; in external-X mode the poll uses it to decide whether X gets a
        /// signal.
        /// </summary>
        public bool XInput
        {
            get
            {
                return _xInput;
            }
            set
            {
                _xInput = value;
            }
        }

        //y端口上是否接入连线
        bool _yInput = false;
        /// <summary>
        /// Set by SetLinkStatus; decides whether Y gets a signal, mainly in the time-base sweep.
        /// </summary>
        public bool YInput
        {
            get
            {
                return _yInput;
            }
            set
            {
                _yInput = value;
            }
        }

        // 辉度 透明度范围
        float _brigthness = 1;
        public float Brightness
        {
            get
            {
                return _brigthness;
            }
            set
            {
                // Out-of-range input is replaced by 1 (fully opaque), not clamped: both 1.2 and
                // -0.1 become 1.
                if (value < 0 || value > 1)
                    value = 1;
                _brigthness = value;
            }
        }

        /// <summary>
        /// 竖直焦点
        /// </summary>
        float _vfocus = 300F;
        /// <summary>
        /// Main focus dial value; ToFocus always takes both this and vFocusAss, so moving either
        /// dial recomputes the scale from both.
        /// </summary>
        public float vFocus
        {
            get
            {
                return _vfocus;
            }
            set
            {
                _vfocus = value;
            }
        }

        /// <summary>
        /// 竖直辅助焦点
        /// </summary>
        float _vfocusAss = 300F;
        public float vFocusAss
        {
            get
            {
                return _vfocusAss;
            }
            set
            {
                _vfocusAss = value;
            }
        }

        /// <summary>
        /// 横向放大倍率
        /// </summary>
        float _xGain = 1F;
        /// <summary>
        /// Read by DrawLine on every render, so a new gain shows on the next frame without
        /// restarting the poll.
        /// </summary>
        public float xGain
        {
            get
            {
                return _xGain;
            }
            set
            {
                _xGain = value;
            }
        }

        /// <summary>
        /// x轴位移量
        /// </summary>
        float _xShift = 0F;
        /// <summary>
        /// Converted X shift. It offsets the dot, is passed to ConverterX, and is subtracted in the
        /// X-only branch of DrawLine to test for a sign change.
        /// </summary>
        public float xShift
        {
            get
            {
                return _xShift;
            }
            set
            {
                _xShift = value;
            }
        }

        /// <summary>
        /// 纵向放大倍数
        /// </summary>
        float _yGain = 5F;
        /// <summary>
        /// Starts at 5 but InitPath overwrites it through SetToYGain(150).
        /// </summary>
        public float yGain
        {
            get
            {
                return _yGain;
            }
            set
            {
                _yGain = value;
            }
        }

        /// <summary>
        /// 设置y轴位移量
        /// </summary>
        float _yShift = 0F;
        public float yShift
        {
            get
            {
                return _yShift;
            }
            set
            {
                _yShift = value;
            }
        }

        /// <summary>
        /// Raw Y shift dial value in [0,300], kept next to the converted yShift. The dot can only
        /// show while this is in [100,200] and the X dial is in [89,211]; the default 150 lies
        /// inside both.
        /// </summary>
        float _yShiftAngle = 150F;
        public float YShiftAngle
        {
            get { return _yShiftAngle; }
            set { _yShiftAngle = value; }
        }

        /// <summary>
        /// Raw X shift dial value; its default 150 is inside the dot's [89,211] window.
        /// </summary>
        float _xShiftAngle = 150F;
        public float XShiftAngle
        {
            get { return _xShiftAngle; }
            set { _xShiftAngle = value; }
        }

        /// <summary>
        /// 仪器开关
        /// </summary>
        bool on_Off = false;
        /// <summary>
        /// While false, OnRenderObject draws nothing. Setting the property alone does not start or
        /// stop polling; PowerClickSwitch does both.
        /// </summary>
        public bool On_Off
        {
            get
            {
                return on_Off;
            }
            set
            {
                on_Off = value;
            }
        }

        /// <summary>
        /// Attenuation index in 0..4 as accepted by SetReduction. Index 4 sends the poll to its own
        /// branch table, and lower indices share another.
        /// </summary>
        int _reductionIndex = 0;
        public int RreductionIndex
        {
            get { return _reductionIndex; }
            set
            {
                _reductionIndex = value;
            }
        }

        /// <summary>
        /// Factor from ToReduction, passed to ConverterY for every Y sample.
        /// </summary>
        float _yReduction = 1;
        public float YReduction
        {
            get { return _yReduction; }
            set { _yReduction = value; }
        }

        /// <summary>
        /// 扫描范围([0,1]-->Y/T；2-->直流  [3,6]-->外X)
        /// </summary>
        int _saoMiaoFanWeiIndex = 3;
        /// <summary>
        /// 扫描范围([0,1]-->Y/T；2-->直流  [3,6]-->外X)
        /// </summary>
        public int SaoMiaoFanWeiIndex
        {
            get
            {
                return _saoMiaoFanWeiIndex;
            }
            set
            {
                _saoMiaoFanWeiIndex = value;
            }
        }

        /// <summary>
        /// Fine sweep dial in [0,300]; GetScanFreq combines it with the sweep index.
        /// </summary>
        float _saoMiaoWeiTiao = 0;
        public float SaoMiaoWeiTiao
        {
            get { return _saoMiaoWeiTiao; }
            set { _saoMiaoWeiTiao = value; }
        }

        /// <summary>扫描线颜色</summary>
        Color color = Color.green;
        /// <summary>扫描线颜色</summary>
        public Color lineColor
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// 示波器组件ID
        /// </summary>
        string oscilloscopeCompId = string.Empty;
        /// <summary>
        /// Must be set before power-on, because StartGetOsiData looks up the circuit data by this
        /// id.
        /// </summary>
        public string OscilloscopeCompId
        {
            get { return oscilloscopeCompId; }
            set { oscilloscopeCompId = value; }
        }

        /// <summary>
        /// 扫描线开关（终端无输出时关闭） 默认值false
        /// </summary>
        bool _focusSwitch = false;
        /// <summary>
        /// 扫描线开关（终端无输出时关闭） 默认值false
        /// </summary>
        public bool FocusSwitch
        {
            get
            {
                return _focusSwitch;
            }
            set
            {
                _focusSwitch = value;
            }
        }

        /// <summary>
        /// Dot position captured in InitPath. The shift setters add their offset to this reference,
        /// not to the current position, so repeated calls do not add up.
        /// </summary>
        Vector3 _posi = Vector3.zero;

        /// <summary>
        /// 挂载控制脚本的时候调用此方法设置"扫描屏"和"聚焦点"的预制件挂载路径
        /// </summary>
        /// <param name="screen">相对该物体的扫描屏的全路径</param>
        /// <param name="focus">相对该物体的聚焦点的全路径</param>
        public void InitPath(string screen, string focus)
        {
            // Each call adds another AudioComponent and keeps only the newest one. SetLinkStatus
            // and the poll use AudioCtrl without a null check.
            AudioCtrl = gameObject.AddComponent<AudioComponent>();

            // If either child is not found, the method logs and returns early, leaving the
            // power-off and dial defaults below unapplied.
            _screen = FindUtility.FindChild(this.transform, screen);
            if (_screen == null)
            {
                Debug.LogError(string.Format("InitPath ERROR : 无法找到{0}对象", screen));
                return;
            }
            _focus = FindUtility.FindChild(this.transform, focus);
            if (_focus == null)
            {
                Debug.LogError(string.Format("InitPath ERROR : 无法找到{0}对象", focus));
                return;
            }
            _posi = _focus.localPosition;//中间参考坐标
            _DianSR = _focus.GetComponent<SpriteRenderer>();
            // The dot stays hidden until a shift setter or a poll decides it should show.
            _focus.gameObject.SetActive(false);//焦点默认父物体关闭不显示

            // Runs after _focus is found, because the power-off path hides the dot. It also
            // cancels any poll and clears the arrays.
            PowerClickSwitch(false);

            // Dials start at mid-range 150 and focus at 300, and the setters fill the derived
            // fields. SetXShift runs while YShiftAngle still holds its default 150, so its
            // visibility test uses a centred Y dial.
            SetBrigthness(150);
            SetFocus(300);
            SetFuZhuFocus(300);
            SetToXGain(150);
            SetXShift(150);
            SetToYGain(150);
            SetYShift(150);
            SetSaoMiaoWeiTiaoRotate(0F);
            SetReduction(0);
            // Runs after the fine sweep is set to 0 so GetScanFreq sees both values; the returned
            // frequency is discarded.
            SetSaoMiaoFanWeiRotate(3);
        }

        /// <summary>调节焦点大小</summary>
        public void SetFocus(float value)
        {
            // An out-of-range value only logs; the focus value and scale stay unchanged.
            if (value < 0 || value > 300)
            {
                Debug.LogError(string.Format("SetFocus ERROR : 聚焦参数范围错误。正确范围[0,300]"));
                return;
            }

            vFocus = value;
            float convertValue = ShiBoQiConverter.ToFocus(vFocus, vFocusAss);
            if (_focus != null)
            {
                // z stays 1, so only the sprite's width and height follow the focus value.
                _focus.localScale = new Vector3(convertValue, convertValue, 1F);
            }
        }

        /// <summary>调节辅助焦点大小</summary>
        public void SetFuZhuFocus(float value)
        {
            if (value < 0 || value > 300)
            {
                Debug.LogError(string.Format("SetFuZhuFocus ERROR : 辅助聚焦参数范围错误。正确范围[0,300]"));
                return;
            }

            vFocusAss = value;
            // Same calculation as SetFocus, so whichever dial moves last, the scale reflects both.
            float convertValue = ShiBoQiConverter.ToFocus(vFocus, vFocusAss); ;
            if (_focus != null)
            {
                _focus.localScale = new Vector3(convertValue, convertValue, 1F);
            }
        }

        //显示亮度。Brightness取值0-1 （亮度1-0）透明度0-1（越亮越不透明）
        public void SetBrigthness(float value)
        {
            // The dial range is [0,300]; ToBrigthness maps it to the alpha stored in Brightness.
            if (value < 0 || value > 300)
            {
                Debug.LogError(string.Format("SetBrigthness ERROR : 辉度参数范围错误。正确范围[0,300]"));
                return;
            }

            Brightness = ShiBoQiConverter.ToBrigthness(value);

            // Keeps the sprite's RGB and replaces only alpha. DrawLine uses the same Brightness
            // alpha, so the dot and trace fade together.
            Color color = _DianSR.color;
            _DianSR.color = new Color(color.r, color.g, color.b, Brightness);
        }

        /// <summary>开关按钮</summary>
        public void PowerClickSwitch(bool value)
        {
            On_Off = value;
            if (On_Off)
            {
                // StartGetOsiData cancels any running repeat first, so pressing power on twice
                // does not stack polls.
                StartGetOsiData(INVOKE_REPEAT_TIME);
            }
            else
            {
                StopGetOsiData();
                // Clearing the arrays means the stored values stay empty until polling restarts.
                // The dot is hidden whatever the shift dials say.
                xData = null;
                yData = null;
                _focus.gameObject.SetActive(false);
            }
        }

        /// <summary>横向位移</summary>
        public void SetXShift(float value)
        {
            if (value < 0 || value > 300)
            {
                Debug.LogError(string.Format("SetXShift ERROR : x位移参数范围错误。正确范围[0,300]"));
                return;
            }

            // The converted value moves the dot; the raw dial value goes to XShiftAngle for the
            // visibility window.
            xShift = ShiBoQiConverter.ToXShift(value);
            XShiftAngle = value;
            bool isSet = true;

            // Dot shown only when both raw dials are near centre, power is on and the last poll
            // found no signal. With X 150, Y 150, power on and FocusSwitch true it shows; X 250
            // hides it.
            if ((XShiftAngle >= 89f && XShiftAngle <= 211f) && (YShiftAngle >= 100f && YShiftAngle <= 200f))
            {
                if (On_Off && FocusSwitch)
                {
                    _focus.gameObject.SetActive(true);
                }
                else
                {
                    _focus.gameObject.SetActive(false);
                }
            }
            else
            {
                _focus.gameObject.SetActive(false);
            }

            Vector3 localpos = _focus.localPosition;

            // If _posi.x is 0 and xShift is 0.1, newX is 0.1 and is clamped to MAX_XSHIFT 0.077.
            float newX = _posi.x + xShift;

            if (newX < MIN_XSHIFT)
            {
                newX = MIN_XSHIFT;
            }
            else if (newX > MAX_XSHIFT)
            {
                newX = MAX_XSHIFT;
            }

            _focus.localPosition = new Vector3(newX, localpos.y, localpos.z);
        }

        /// <summary>纵向位移</summary>
        public void SetYShift(float value)
        {
            if (value < 0 || value > 300)
            {
                Debug.LogError(string.Format("SetYShift ERROR : y位移参数范围错误。正确范围[0,300]"));
                return;
            }

            yShift = ShiBoQiConverter.ToYShift(value);
            YShiftAngle = value;
            bool isSet = true;

            // Same window test as SetXShift, with the conditions swapped; both setters must stay
            // in step.
            if ((YShiftAngle >= 100f && YShiftAngle <= 200f) && (XShiftAngle >= 89f && XShiftAngle <= 211f))
            {
                if (On_Off && FocusSwitch)
                {
                    _focus.gameObject.SetActive(true);
                }
                else
                {
                    _focus.gameObject.SetActive(false);
                }
            }
            else
            {
                _focus.gameObject.SetActive(false);
            }

            Vector3 localpos = _focus.localPosition;

            // The Y offset is scaled by 0.48 before clamping. If _posi.y is 0 and yShift is 0.1,
            // this gives 0.048, clamped to 0.036.
            float newY = _posi.y + yShift * 0.48f;

            if (newY < MIN_YSHIFT)
            {
                newY = MIN_YSHIFT;
            }
            else if (newY > MAX_YSHIFT)
            {
                newY = MAX_YSHIFT;
            }

            _focus.localPosition = new Vector3(localpos.x, newY, localpos.z);
        }

        /// <summary>横向增益</summary>
        public void SetToXGain(float value)
        {
            if (value < 0 || value > 300)
            {
                Debug.LogError(string.Format("SetToXGain ERROR : x增益参数范围错误。正确范围[0,300]"));
                return;
            }

            xGain = ShiBoQiConverter.ToXGain(value);
        }

        /// <summary>纵向增益</summary>
        public void SetToYGain(float value)
        {
            if (value < 0 || value > 300)
            {
                Debug.LogError(string.Format("SetToYGain ERROR : y增益参数范围错误。正确范围[0,300]"));
                return;
            }

            // Read by ConverterY on every render, so it takes effect on the next frame.
            yGain = ShiBoQiConverter.ToYGain(value);
        }

        /// <summary>扫描微调</summary>
        public float SetSaoMiaoWeiTiaoRotate(float value)
        {
            if (value < 0 || value > 300)
            {
                Debug.LogError(string.Format("SetSaoMiaoWeiTiaoRotate ERROR : 扫描微调参数范围错误。正确范围[0,300]"));
                return -1;
            }

            SaoMiaoWeiTiao = value;
            // The frequency is only returned to the caller and not stored; -1 is returned for
            // out-of-range input.
            return ShiBoQiConverter.GetScanFreq(SaoMiaoFanWeiIndex, SaoMiaoWeiTiao);
        }

        /// <summary>衰减</summary>
        public void SetReduction(int value)
        {
            // Unlike the dial setters, an out-of-range index is ignored without logging.
            if (value < 0 || value > 4)
                return;

            RreductionIndex = value;
            YReduction = ShiBoQiConverter.ToReduction(value);
        }

        /// <summary>扫描范围</summary>
        public float SetSaoMiaoFanWeiRotate(int value)
        {
            // Accepts 0..3. In the poll, indices below 3 take the time-base branches and 3 takes
            // the external-X branches.
            if (value < 0 || value > 3)
                return -1;

            // SaoMiaoFanWeiIndex is only set here after the range check, so through this method 3
            // is the only value that reaches the poll's external-X branches.
            SaoMiaoFanWeiIndex = value;
            return ShiBoQiConverter.GetScanFreq(SaoMiaoFanWeiIndex, SaoMiaoWeiTiao);
        }

        /// <summary>
        /// 连接状态变更通知
        /// </summary>
        public void SetLinkStatus(int equip, bool xport, bool yport, bool onoff)
        {
            // Device codes: 0 none, 1 HuaTong, 2 StudentPower. An unknown code logs and keeps the
            // previous Equip, but the port flags below are still updated.
            switch (equip)
            {
                case 0:
                    Equip = EquipInput.Empty;
                    break;
                case 1:
                    Equip = EquipInput.HuaTong;
                    break;
                case 2:
                    Equip = EquipInput.StudentPower;
                    break;
                default:
                    Debug.LogError("SetLinkStatus ERROR : Wrong Equip Type input");
                    break;
            }

            XInput = xport;
            YInput = yport;

            // Audio sampling runs only for code 1 with onoff true and at least one port connected;
            // any other combination stops it.
            if (equip == 1 & onoff && (XInput || YInput))
            {
                AudioCtrl.StartSample(0.02f);
            }
            else
            {
                AudioCtrl.StopSample();
            }
        }

        /// <summary>InvkeRepeating示波器数据</summary>
        private void StartGetOsiData(float delayTime)
        {
            StopGetOsiData();
            // On failure the reference is set to null and no poll is scheduled, yet On_Off stays
            // true. DrawLine then returns early because the reference is null.
            circuitManagerOsiData = CircuitManager.singleton.GetOscilloscopeData(OscilloscopeCompId);
            if (circuitManagerOsiData == null)
            {
                Debug.LogErrorFormat("Cant GetOscilloscopeData from CircuitEngine, OscId={0}", OscilloscopeCompId);
                return;
            }
            // Automatic updating is turned off; each poll calls UpdateDataArray itself, so the
            // arrays refresh at the poll rate.
            circuitManagerOsiData.AutoUpdate = false;
            // The method is named by string; renaming RepeatGetOsiData without updating this
            // string and the one in StopGetOsiData stops polling silently. The first call comes
            // after delayTime, which is INVOKE_REPEAT_TIME at power-on.
            InvokeRepeating("RepeatGetOsiData", delayTime, INVOKE_REPEAT_TIME);
        }

        /// <summary>停止InvkeRepeating绘制波形</summary>
        private void StopGetOsiData()
        {
            CancelInvoke("RepeatGetOsiData");
        }

        /// <summary>
        /// Fetched at power-on; DrawLine uses its ArraySize as the sample count for the two-array
        /// case.
        /// </summary>
        OscilloscopeData circuitManagerOsiData;
        /// <summary>InvkeRepeating获取数据</summary>
        private void RepeatGetOsiData()
        {
            // Reset every tick, so a branch that assigns nothing leaves both null. An example is
            // HuaTong in external-X mode with neither port connected.
            xData = null;
            yData = null;
            circuitManagerOsiData.UpdateDataArray();
            // Branches on attenuation index (below 4 or 4), then sweep index (below 3 or 3), then
            // device and ports. Example: index 0, sweep 3, StudentPower, only Y connected gives X
            // null and the circuit Y array, a vertical trace at centre.
            if (RreductionIndex < 4)
            {
                if (SaoMiaoFanWeiIndex < 3)
                {
                    // Time-base sweep: X is always the circuit X array. Y comes from audio for
                    // HuaTong on Y, from the circuit for StudentPower on Y, and is null otherwise,
                    // which draws a flat horizontal trace.
                    if (Equip == EquipInput.HuaTong && YInput)
                    {
                        OscilloscopeData sData = AudioCtrl.GetSampleData();
                        xData = circuitManagerOsiData.XDataArray;
                        yData = sData.YDataArray;
                    }
                    else if (Equip == EquipInput.StudentPower && YInput)
                    {
                        xData = circuitManagerOsiData.XDataArray;
                        yData = circuitManagerOsiData.YDataArray;
                    }
                    else
                    {
                        xData = circuitManagerOsiData.XDataArray;
                        yData = null;
                    }
                }
                else
                {
                    // External X with HuaTong: both axes take the same audio Y samples when both
                    // ports are connected.
                    if (Equip == EquipInput.HuaTong)
                    {
                        OscilloscopeData sData = AudioCtrl.GetSampleData();
                        if (XInput && YInput)
                        {
                            xData = sData.YDataArray;
                            yData = sData.YDataArray;
                        }
                        else if (!XInput && YInput)
                        {
                            xData = null;
                            yData = sData.YDataArray;
                        }
                        else if (XInput && !YInput)
                        {
                            xData = sData.YDataArray;
                            yData = null;
                        }
                    }
                    else if (Equip == EquipInput.StudentPower)
                    {
                        if (XInput && YInput)
                        {
                            xData = circuitManagerOsiData.XDataArray;
                            yData = circuitManagerOsiData.YDataArray;
                        }
                        else if (XInput && !YInput)
                        {
                            xData = circuitManagerOsiData.XDataArray;
                            yData = null;
                        }
                        else if (!XInput && YInput)
                        {
                            xData = null;
                            yData = circuitManagerOsiData.YDataArray;
                        }
                    }
                    else
                    {
                        xData = null;
                        yData = null;
                    }
                }
            }
            else
            {
                // Attenuation index 4: the time-base sweep takes both circuit arrays whatever the
                // device or ports.
                if (SaoMiaoFanWeiIndex < 3)
                {
                    xData = circuitManagerOsiData.XDataArray;
                    yData = circuitManagerOsiData.YDataArray;
                }
                else
                {
                    // In external X, only a connected X port supplies X; Y always comes from the
                    // circuit.
                    if (Equip == EquipInput.HuaTong && XInput)
                    {
                        OscilloscopeData sData = AudioCtrl.GetSampleData();
                        xData = sData.YDataArray;
                        yData = circuitManagerOsiData.YDataArray;
                    }
                    else if (Equip == EquipInput.StudentPower && XInput)
                    {
                        xData = circuitManagerOsiData.XDataArray;
                        yData = circuitManagerOsiData.YDataArray;
                    }
                    else
                    {
                        xData = null;
                        yData = circuitManagerOsiData.YDataArray;
                    }
                }
            }

            // Both null means nothing to draw. FocusSwitch becomes true, and the dot shows if both
            // raw shift dials are inside their windows; On_Off is not checked because polling only
            // runs while power is on.
            if (xData == null && yData == null)
            {
                FocusSwitch = true;
                if ((YShiftAngle >= 100f && YShiftAngle <= 200f) && (XShiftAngle >= 89f && XShiftAngle <= 211f))
                {
                    _focus.gameObject.SetActive(true);
                }
                else
                {
                    _focus.gameObject.SetActive(false);
                }
            }
            else
            {
                // Any signal hides the dot, and OnRenderObject draws the trace instead.
                FocusSwitch = false;
                _focus.gameObject.SetActive(false);
            }
        }

        Material lineMaterial;
        void CreateLineMaterial()
        {
            // Built once on first draw and reused; HideAndDontSave keeps it out of the hierarchy
            // and scene unloading.
            if (!lineMaterial)
            {
                Shader shader = Shader.Find("Hidden/Internal-Colored");
                lineMaterial = new Material(shader);
                lineMaterial.hideFlags = HideFlags.HideAndDontSave;
                // Alpha blending lets the Brightness alpha fade the trace. Culling is off and
                // depth writing is disabled so the lines draw from either side.
                lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
                lineMaterial.SetInt("_ZWrite", 0);
            }
        }

        void OnRenderObject()
        {
            // Nothing is drawn while power is off or the last poll found no signal.
            if (!On_Off || FocusSwitch) return;
            CreateLineMaterial();
            lineMaterial.SetPass(0);
            GL.PushMatrix();
            GL.MultMatrix(_screen.transform.localToWorldMatrix);
            // GL.LINES takes vertices in pairs; DrawLine always emits two per segment.
            GL.Begin(GL.LINES);
            DrawLine(xData, yData);
            GL.End();
            GL.PopMatrix();
        }

        /// <summary>绘制信号函数</summary>
        private void DrawLine(double[] xDataArray, double[] yDataArray)
        {
            // Null after a failed power-on lookup, and before the first power-on.
            if (circuitManagerOsiData == null)
            {
                return;
            }
            // Multiplying by (1,1,1,Brightness) keeps the RGB of lineColor and scales only its
            // alpha.
            GL.Color(color * new Vector4(1, 1, 1, Brightness));
            if (xDataArray != null && yDataArray != null)
            {
                // The loop runs to ArraySize, not to the arrays' own lengths, so both arrays,
                // including an audio Y array paired with a circuit X array, must hold at least
                // that many samples.
                int length = circuitManagerOsiData.ArraySize;
                Vector3 p0 = new Vector3((float)xDataArray[0], (float)yDataArray[0], 0);
                Vector3 p1 = new Vector3(ShiBoQiConverter.ConverterX(p0.x, xGain, xShift), ShiBoQiConverter.ConverterY(p0.y, yGain, yShift, YReduction), 0);
                for (int i = 1; i < length; i++)
                {
                    Vector3 p2 = new Vector3(ShiBoQiConverter.ConverterX((float)xDataArray[i], xGain, xShift), ShiBoQiConverter.ConverterY((float)yDataArray[i], yGain, yShift, YReduction), 0);
                    // A segment is skipped, though p1 still advances to p2, when an endpoint
                    // equals one of these x or y values, or when the product of consecutive raw X
                    // samples is below -100. For example, 20 and -6 give -120, so no line joins
                    // them.
                    if (p1.x == 0.076f) { p1 = p2; }
                    else if (p2.x == -0.076f) { p1 = p2; }
                    else if (p1.x == -0.076f) { p1 = p2; }
                    else if ((xDataArray[i] * xDataArray[i - 1]) < -100) { p1 = p2; }
                    else if (p1.y == MAX_YSHIFT) { p1 = p2; }
                    else if (p2.y == MIN_YSHIFT) { p1 = p2; }
                    else if (p1.y == MIN_YSHIFT) { p1 = p2; }
                    else
                    {
                        GL.Vertex3(p1.x, p1.y, p1.z);
                        GL.Vertex3(p2.x, p2.y, p2.z);
                        p1 = p2;
                    }
                }
            }
            else if (xDataArray == null && yDataArray != null)
            {
                // Y only: every point uses ConverterX(0, ...), so the trace is a vertical run at
                // the shifted centre, drawn from samples 0 through length-2.
                Vector3 p0 = new Vector3(0, (float)yDataArray[0], 0);
                Vector3 p1 = new Vector3(ShiBoQiConverter.ConverterX(0, xGain, xShift), ShiBoQiConverter.ConverterY(p0.y, yGain, yShift, YReduction), 0);
                for (int i = 1, length = yDataArray.Length; i < length - 1; i++)
                {
                    Vector3 p2 = new Vector3(ShiBoQiConverter.ConverterX(0, xGain, xShift), ShiBoQiConverter.ConverterY((float)yDataArray[i], yGain, yShift, YReduction), 0);

                    GL.Vertex3(p1.x, p1.y, p1.z);
                    GL.Vertex3(p2.x, p2.y, p2.z);
                    p1 = p2;
                }
            }
            else if (xDataArray != null && yDataArray == null)
            {
                // X only: the X sample is held in p0.y but passed to ConverterX, and every point
                // uses ConverterY(0, ...), giving a horizontal run.
                float y = (float)xDataArray[0];
                Vector3 p0 = new Vector3(0, y, 0);
                Vector3 p1 = new Vector3(ShiBoQiConverter.ConverterX(p0.y, xGain, xShift), ShiBoQiConverter.ConverterY(0, yGain, yShift, YReduction), 0);
                for (int i = 1, length = xDataArray.Length; i < length - 1; i++)
                {
                    Vector3 p2 = new Vector3(ShiBoQiConverter.ConverterX((float)xDataArray[i], xGain, xShift), ShiBoQiConverter.ConverterY(0, yGain, yShift, YReduction), 0);
                    // At sweep index 0, a segment whose ends lie on opposite sides of xShift is
                    // skipped. For example, offsets 0.05 and -0.07 multiply to a negative value,
                    // so no line is drawn.
                    if ((p2.x - xShift) * (p1.x - xShift) < 0 && 0 == SaoMiaoFanWeiIndex)
                    {
                        p1 = p2;
                    }
                    else if (p1.y == MAX_YSHIFT) { p1 = p2; }
                    else if (p2.y == MIN_YSHIFT) { p1 = p2; }
                    else if (p1.y == MIN_YSHIFT) { p1 = p2; }
                    else
                    {
                        GL.Vertex3(p1.x, p1.y, p1.z);
                        GL.Vertex3(p2.x, p2.y, p2.z);
                        p1 = p2;
                    }
                }
            }
        }
    }
}
