/*
 * Drives one phone screen as a state machine in which each state shows one child panel, and talks
 * to other screens only through PhoneManager. Awake finds the panels and text fields. Init must
 * then be called to register a name, wire four buttons and listen for phones joining or leaving,
 * which keeps a sorted contact list built from pooled rows. Tapping a row dials through Operate,
 * and PhoneManager then calls the other screen's DialFrom, GetAnswer, GetReject, GetCloseDialing
 * or GetCloseChatting. Delayed steps run through Unity's Invoke by method name, and the public
 * Action fields let outside code react to each step.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core.Easing;
using UnityEngine.Events;

namespace VLabGeneralAbility.PhoneScreenComp
{
    public class PhoneScreenComp : MonoBehaviour
    {
        #region 成员变量与属性
        /// <summary>
        /// 节点名
        /// </summary>
        private const string RT_RESOURCE = "StandingBy/Viewport/Content/Btn_Image";
        private const string RT_CONTENT = "StandingBy/Viewport/Content";
        private const string CHATTING_TIME_TXT = "ChattingOn/txt_Time";
        private const string CHATTING_NAME_TXT = "ChattingOn/txt_Name";
        private const string DIALING_NAME_TXT = "Dialing/txt_Name";
        private const string WAIT_ANSWER_NAME_TXT = "WaitAnswer/txt_Name";

        /// <summary>
        /// 当前界面状态
        /// </summary>
        public State CurState
        {
            get { return curState; }
            set
            {
                // Values without a panel are ignored. NoAnswer and Dialing share one panel, so the
                // old panel is hidden before the new one is shown; that order leaves a shared
                // panel visible.
                if (stateGo.ContainsKey(value))
                {
                    stateGo[curState].SetActive(false);
                    curState = value;
                    stateGo[curState].SetActive(true);
                }
            }
        }

        [SerializeField]
        private State curState = State.StandingBy;
        /// <summary>
        /// curTalkingName is the partner that a hang-up must match in GetCloseChatting. otherName
        /// holds the number last dialed or the caller last heard from.
        /// </summary>
        private string curTalkingName = string.Empty;

        // 通讯组件自己的名字
        private string thisName = string.Empty;
        // 通讯组件呼叫或被呼叫方的名字
        private string otherName = string.Empty;

        [SerializeField]
        private RectTransform rtResource;
        [SerializeField]
        private RectTransform rtContent;
        [SerializeField]
        private Text txt_DialingName;
        [SerializeField]
        private Text txt_WaitAnswerName;

        /// <summary>
        /// 聊天界面的通话时间文本组件
        /// </summary>
        [SerializeField]
        private Text txt_ChattingTime;
        [SerializeField]
        private Text txt_ChattingName;

        // 按键触发的动作 使用的时候务必查酌非空
        public Action answerBtnClickAction;
        public Action rejectBtnClickAction;
        public Action closeDialingBtnClickAction;
        public Action closeChattingBtnClickAction;
        public Action noAnswerAction;
        public Action getDialingAction;
        public Action otherOnDialingAction;
        public Action dialingAction;
        public Action afterNoAnswerAction;
        public Action beRejectedAction;
        public Action beCloseDialingAction;
        public Action beAnsweredAction;

        /// <summary>
        /// 各种状态的gameobject缓存
        /// </summary>
        private Dictionary<State, GameObject> stateGo = new Dictionary<State, GameObject>();

        // 号码群
        private List<string> scenePhoneNums = new List<string>();
        // 号码使用对象池
        private List<RectTransform> objectPool = new List<RectTransform>();
        // 在场景中的对象
        private Dictionary<string, RectTransform> scenePool = new Dictionary<string, RectTransform>();

        // 等待接听时限
        private float waitAnswerTime = 20;
        // 无人接听时显示时间
        private float afterNoAnswerTime = 2;
        // 对方通话中时显示时间
        private float afterOtherOnDialingTime = 10;

        /// <summary>
        /// Call start in whole seconds since the Unix epoch in UTC; Clocking subtracts it to get
        /// the elapsed time.
        /// </summary>
        private long startTime;
        #endregion


        #region 内部方法
        private void Awake()
        {
            rtContent = FindUtility.FindChild(transform, RT_CONTENT) as RectTransform;
            rtResource = FindUtility.FindChild(transform, RT_RESOURCE) as RectTransform;
            txt_DialingName = FindUtility.FindChild(transform, DIALING_NAME_TXT).GetComponent<Text>();
            txt_WaitAnswerName = FindUtility.FindChild(transform, WAIT_ANSWER_NAME_TXT).GetComponent<Text>();
            txt_ChattingTime = FindUtility.FindChild(transform, CHATTING_TIME_TXT).GetComponent<Text>();
            txt_ChattingName = FindUtility.FindChild(transform, CHATTING_NAME_TXT).GetComponent<Text>();
            // 添加拖动滚动条时拖动号码的监听
            stateGo.Add(State.StandingBy, FindUtility.FindChildGameObject(transform, "StandingBy"));
            // Only a ScrollRect on the StandingBy panel gets the listener that limits which
            // contact rows can be clicked.
            if (stateGo[State.StandingBy].GetComponent<ScrollRect>() != null)
                stateGo[State.StandingBy].GetComponent<ScrollRect>().onValueChanged.AddListener(ScrollValueChanged);
            stateGo.Add(State.Dialing, FindUtility.FindChildGameObject(transform, "Dialing"));
            // NoAnswer reuses the Dialing panel.
            stateGo.Add(State.NoAnswer, FindUtility.FindChildGameObject(transform, "Dialing"));
            stateGo.Add(State.WaitAnwser, FindUtility.FindChildGameObject(transform, "WaitAnswer"));
            stateGo.Add(State.ChattingOn, FindUtility.FindChildGameObject(transform, "ChattingOn"));

            // Only StandingBy stays visible at start, whatever the saved scene state.
            foreach (var item in stateGo)
            {
                if (item.Value.activeSelf && item.Key != State.StandingBy)
                    item.Value.SetActive(false);
            }

            // 删除所有按钮动作 避免在反复SetActive后重复添加动作的情况 
            answerBtnClickAction = null;
            rejectBtnClickAction = null;
            closeDialingBtnClickAction = null;
            closeChattingBtnClickAction = null;
            noAnswerAction = null;
            getDialingAction = null;
            otherOnDialingAction = null;
            dialingAction = null;
            afterNoAnswerAction = null;
            beRejectedAction = null; 
            beCloseDialingAction = null;
            beAnsweredAction = null;

        }

        /// <summary>
        /// 界面与内部逻辑初始化
        /// </summary>
        /// <returns>初始化是否成功</returns>
        public bool Init(string answerBtnPath, string rejectBtnPath, string closeChattingBtnPath,
            string closeDialingBtnPath, float _waitAnswerTime = 20, float _afterNoAnswerTime = 2, float _afterOtherOnDialingTime = 10)
        {
            // Any empty path returns false before registering.
            if (string.IsNullOrEmpty(answerBtnPath) || string.IsNullOrEmpty(rejectBtnPath) ||
                string.IsNullOrEmpty(closeChattingBtnPath) || string.IsNullOrEmpty(closeDialingBtnPath))
            {
                Debug.LogError("存在为空的按钮路径");
                return false;
            }

            // Registering fires rigisterEvent before this screen listens to it, so the screen
            // never receives its own name; InsertPhoneName also filters it out.
            string retName = PhoneManager.RigisterPhone(this);
            if (string.IsNullOrEmpty(retName))
                return false;

            thisName = retName;
            InitUIElement(answerBtnPath, rejectBtnPath, closeChattingBtnPath, closeDialingBtnPath);
            waitAnswerTime = _waitAnswerTime;
            afterNoAnswerTime = _afterNoAnswerTime;
            afterOtherOnDialingTime = _afterOtherOnDialingTime;
            // The times are in seconds and feed Invoke; any negative value returns false.
            if (waitAnswerTime < 0 || afterNoAnswerTime < 0 || afterOtherOnDialingTime < 0)
                return false;
            PhoneManager.rigisterEvent.AddListener(OnPhoneRigister);
            PhoneManager.unrigisterEvent.AddListener(OnPhoneUnrigister);
            return true;
        }

        /// <summary>
        /// 按键监听
        /// </summary>
        /// <param name="_code">0 接电话 1 拒接电话 2 关闭拨打中界面 3 关闭对话界面 4 无人接听 5 在呼叫中 6 对方通话中 7 拨打 8 关闭通话 9 被拒绝 10 关闭拨打中对话框 11 电话有人接通了</param>
        public bool AddActionListner(int _code, Action _action)
        {
            // Each call adds to the delegate, so adding the same action twice makes it run twice.
            // Unknown codes add nothing but still return true.
            switch (_code)
            {
                case 0:
                    answerBtnClickAction += _action;
                    break;
                case 1:
                    rejectBtnClickAction += _action;
                    break;
                case 2:
                    closeDialingBtnClickAction += _action;
                    break;
                case 3:
                    closeChattingBtnClickAction += _action;
                    break;
                case 4:
                    noAnswerAction += _action;
                    break;
                case 5:
                    getDialingAction += _action;
                    break;
                case 6:
                    otherOnDialingAction += _action;
                    break;
                case 7:
                    dialingAction += _action;
                    break;
                case 8:
                    afterNoAnswerAction += _action;
                    break;
                case 9:
                    beRejectedAction += _action;
                    break;
                case 10:
                    beCloseDialingAction += _action;
                    break;
                case 11:
                    beAnsweredAction += _action;
                    break;
            }
            return true;
        }

        /// <summary>
        /// UI文本与组件添加初始化
        /// </summary>
        private void InitUIElement(string answerBtnPath, string rejectBtnPath, string closeChattingBtnPath, string closeDialingBtnPath)
        {
            // 获得当前所有不是自身的号码
            List<string> phones = PhoneManager.GetOtherPhone(thisName);
            // UI刷新
            for (int i = 0, iEnd = phones.Count; i != iEnd; ++i)
            {
                InsertPhoneName(phones[i]);
            }

            // 四个切换界面的按钮
            Transform answerBtn = FindUtility.FindChild(transform.parent, answerBtnPath);
            answerBtn.SetParent(stateGo[State.WaitAnwser].transform);
            InitBtn(answerBtn, "",  AnswerBtnOnClick);
            Transform rejectBtn = FindUtility.FindChild(transform.parent, rejectBtnPath);
            rejectBtn.SetParent(stateGo[State.WaitAnwser].transform);
            InitBtn(rejectBtn, "", RejectBtnOnClick);
            Transform hangUpBtn = FindUtility.FindChild(transform.parent, closeChattingBtnPath);
            hangUpBtn.SetParent(stateGo[State.ChattingOn].transform);
            InitBtn(hangUpBtn, "", HangUpBtnOnClick);
            Transform closeDialingBtn = FindUtility.FindChild(transform.parent, closeDialingBtnPath);
            closeDialingBtn.SetParent(stateGo[State.Dialing].transform);
            InitBtn(closeDialingBtn, "", CloseDialingBtnOnClick);
        }
        #endregion

        #region 电话管理类方法
        private void OnPhoneRigister(string _name)
        {
            InsertPhoneName(_name);
        }

        private void OnPhoneUnrigister(string _name)
        {
            DeletePhoneName(_name);
        }
        #endregion

        #region UI配置
        private void InitBtn(Transform parent, string xPath, UnityAction OnSwitchClicked)
        {
            var child = parent;
            if (!string.IsNullOrEmpty(xPath)) child = FindUtility.FindChild(parent, xPath);
            // ClickSwitch mode reacts only to a full left click, and the callback runs through
            // OnSwitchClicked on each toggle. Both poses equal the current pose, so the button
            // does not move.
            var clickSwitch = child.gameObject.AddComponent<ClickSwitch>();
            clickSwitch.SetSwitchInfo(ClickSwitchType.ClickSwitch, child);
            clickSwitch.OnSwitchClicked.AddListener(OnSwitchClicked);
        }

        private void ScrollValueChanged(Vector2 v)
        {
            List<string> siblings = scenePhoneNums;
            // Content y is divided by 39 and truncated, then clamped to the list range. For y =
            // 100, head is 2, so rows 2 through 7 (six rows) keep their BoxCollider on and all
            // other rows have it turned off.
            int head = (int)(rtContent.localPosition.y / 39);
            head = Mathf.Clamp(head, 0, siblings.Count - 1);
            int end = head + 5;
            int index = 0;
            // 可点击范围
            foreach (var node in siblings)
            {
                scenePool[node].GetComponent<BoxCollider>().enabled = index >= head && index <= end ? true : false;
                index++;
            }
        }

        public enum OperateType
        {
            Dialing,
            Answer,
            Reject,
            CloseChatting,
            CloseDialing,
        }

        public enum State
        {
            StandingBy,
            NoAnswer,
            Dialing,
            WaitAnwser,
            ChattingOn,
        }
        #endregion

        #region 内部逻辑
        /// <summary>
        /// 操纵型
        /// -10 当前状态不能操作的错误
        /// -1 找不到电话或未知操作
        /// -2 对方忙线
        /// 0 正常操作
        /// </summary>
        private int Operate(OperateType _code, string _other)
        {
            int ans = 0;
            switch (_code)
            {
                default:
                    return -1;
                case OperateType.Dialing:
                    {
                        if (CurState != State.StandingBy)
                            return -10;
                        curTalkingName = _other;
                        txt_DialingName.text = _other;
                        ans = PhoneManager.Dial2Phone(thisName, _other);
                        // The state moves to Dialing even when the call fails, and it must do so
                        // before OtherOnDialing, which returns early unless the state is Dialing.
                        // A busy or missing number therefore shows the dialing panel and then runs
                        // the busy timeout.
                        CurState = State.Dialing;
                        if (ans != 0)
                        {
                            OtherOnDialing();
                        }
                        return ans;
                    }
                case OperateType.CloseDialing:
                    {
                        if (CurState != State.Dialing)
                            return -10;
                        // The callee is cleared only if it is still waiting. On success this phone
                        // returns to StandingBy.
                        ans = PhoneManager.CloseDialing(thisName, _other);
                        if (ans == 0)
                        {
                            CurState = State.StandingBy;
                        }
                        return ans;
                    }
                case OperateType.Answer:
                    {
                        if (CurState != State.WaitAnwser)
                            return -10;
                        // The other phone dialed, so it is passed as _from. On success both sides
                        // start the call clock: this side here and the dialer in GetAnswer.
                        ans = PhoneManager.Answer(_other, thisName);
                        if (ans == 0)
                        {
                            CurState = State.ChattingOn;
                            txt_ChattingName.text = _other;
                            // 开始计时
                            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                            startTime = Convert.ToInt64(ts.TotalSeconds);
                            this.InvokeRepeating("Clocking", 0, 1);
                        }
                        return ans;
                    }
                case OperateType.Reject:
                    {
                        if (CurState != State.WaitAnwser)
                            return -10;
                        // On success the dialer gets GetReject and this phone goes back to
                        // StandingBy.
                        ans = PhoneManager.Reject(_other, thisName);
                        if (ans == 0)
                        {
                            CurState = State.StandingBy;
                        }
                        return ans;
                    }
                case OperateType.CloseChatting:
                    {
                        if (CurState != State.ChattingOn)
                            return -10;
                        // PhoneManager also calls this phone's own GetCloseChatting, which may
                        // already have moved it to StandingBy; the assignment below then repeats
                        // that.
                        ans = PhoneManager.CloseChatting(_other, thisName);
                        if (ans == 0)
                        {
                            CurState = State.StandingBy;
                        }
                        return ans;
                    }
            }
        }

        public void DialFrom(string _from)
        {
            // This guard repeats the busy check that Dial2Phone already made.
            if (CurState != State.StandingBy)
                return;

            CurState = State.WaitAnwser;
            otherName = _from;
            txt_WaitAnswerName.text = otherName;
            getDialingAction?.Invoke();
        }
        /// <summary>
        /// 对方接电话
        /// </summary>
        public void GetAnswer(string _to)
        {
            if (CurState != State.Dialing)
                return;

            // Mirrors the answer path in Operate: it records the partner for hang-up matching,
            // shows its name, and starts the clock ticking every second from zero.
            CurState = State.ChattingOn;
            otherName = _to;
            curTalkingName = otherName;
            txt_ChattingName.text = otherName;
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            startTime = Convert.ToInt64(ts.TotalSeconds);
            this.InvokeRepeating("Clocking", 0, 1);
            beAnsweredAction?.Invoke();
        }
        /// <summary>
        /// 对方拒接
        /// </summary>
        public void GetReject(string _to)
        {
            if (CurState != State.Dialing)
                return;
            CurState = State.StandingBy;
            otherName = _to;
            beRejectedAction?.Invoke();
        }

        /// <summary>
        /// 对方断开等待
        /// </summary>
        public void GetCloseDialing(string _name)
        {
            // Ignored unless this phone is waiting on exactly that caller.
            if (CurState != State.WaitAnwser || otherName != _name)
                return;

            CurState = State.StandingBy;
            otherName = string.Empty;
            beCloseDialingAction?.Invoke();
        }
        /// <summary>
        /// 对方断开通讯
        /// </summary>
        public void GetCloseChatting(string _name)
        {
            if (CurState != State.ChattingOn)
            {
                return;
            }

            // Only a hang-up from the current partner ends the call. Both sides of a hang-up pass
            // through here, and each one fires beCloseDialingAction.
            if (curTalkingName != _name)
                return;


            CurState = State.StandingBy;
            otherName = string.Empty;
            beCloseDialingAction?.Invoke();
        }
        #endregion

        #region 按钮回调
        /// <summary>
        /// 接电话回调
        /// </summary>
        private void AnswerBtnOnClick()
        {
            if (CurState != State.WaitAnwser)
                return;
            if (Operate(OperateType.Answer, otherName) == 0)
            {
                // curTalkingName must be set here so that GetCloseChatting accepts the partner's
                // later hang-up.
                curTalkingName = otherName;
                answerBtnClickAction?.Invoke();
            }

        }
        /// <summary>
        /// 拒接电话回调
        /// </summary>
        private void RejectBtnOnClick()
        {
            if (CurState != State.WaitAnwser)
                return;

            if (Operate(OperateType.Reject, otherName) == 0)
            {
                curTalkingName = string.Empty;
                rejectBtnClickAction?.Invoke();
            }
        }
        /// <summary>
        /// 切断通讯回调
        /// </summary>
        private void HangUpBtnOnClick()
        {
            if (CurState != State.ChattingOn)
                return;
            if (Operate(OperateType.CloseChatting, otherName) == 0)
            {
                curTalkingName = string.Empty;
                closeChattingBtnClickAction?.Invoke();
            }
            
        }
        /// <summary>
        /// 关闭等待回调
        /// </summary>
        private void CloseDialingBtnOnClick()
        {
            if (CurState != State.Dialing)
                return;
            if (Operate(OperateType.CloseDialing, otherName) == 0)
            {
                // The pending no-answer and busy timers are stopped so they cannot fire during a
                // later dial, when the state is Dialing again.
                if (this.IsInvoking("NoAnwer"))
                {
                    this.CancelInvoke("NoAnwer");
                }
                if (this.IsInvoking("AfterOtherOnDialing"))
                {
                    this.CancelInvoke("AfterOtherOnDialing");
                }
                closeDialingBtnClickAction?.Invoke();
            }

        }

        /// <summary>
        /// 拨打电话监听
        /// </summary>
        public void DialingBtnOnClick(string _name)
        {
            if (CurState != State.StandingBy)
                return;
            otherName = _name;
            // otherName is set first because Operate receives it as the callee.
            if(Operate(OperateType.Dialing, otherName) == 0)
            {
                // Invoke takes method names as strings, so renaming NoAnwer, AfterNoAnswer,
                // AfterOtherOnDialing or Clocking breaks these calls without a compile error. The
                // no-answer timer starts only when the callee was reached.
                this.Invoke("NoAnwer", waitAnswerTime);
                dialingAction?.Invoke();
            }
        }
        private void NoAnwer()
        {
            if (CurState != State.Dialing)
                return;

            // An unanswered call moves to ChattingOn with the clock running, and the callee's
            // waiting panel is cleared through CloseDialing. AfterNoAnswer then returns to
            // StandingBy: with the defaults that means 20 s of ringing followed by 2 s in this
            // state.
            CurState = State.ChattingOn;
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            startTime = Convert.ToInt64(ts.TotalSeconds);
            this.InvokeRepeating("Clocking", 0, 1);
            noAnswerAction?.Invoke();
            if (PhoneManager.CloseDialing(thisName, otherName) == 0)
                this.Invoke("AfterNoAnswer", afterNoAnswerTime);
        }

        private void AfterNoAnswer()
        {
            if (CurState != State.ChattingOn)
                return;
            CurState = State.StandingBy;
            afterNoAnswerAction?.Invoke();
        }

        private void OtherOnDialing()
        {
            if (CurState != State.Dialing)
                return;

            otherOnDialingAction?.Invoke();
            // After afterOtherOnDialingTime seconds (10 by default) the screen falls back to
            // StandingBy, unless the user cancelled first.
            this.Invoke("AfterOtherOnDialing", afterOtherOnDialingTime);
        }

        private void AfterOtherOnDialing()
        {
            if (CurState != State.Dialing)
                return;
            // Fires the same action as the cancel button before returning to StandingBy.
            closeDialingBtnClickAction?.Invoke();
            CurState = State.StandingBy;
        }

        /// <summary>
        /// 获得对象池一个对象
        /// </summary>
        private RectTransform GetAddressItem()
        {
            RectTransform rt = null;
            // Reuses the first pooled row, or else clones the template under the same parent and
            // copies its anchored position and pivot.
            if (objectPool.Count <= 0)
            {
                rt = Instantiate<RectTransform>(rtResource, rtResource.parent);
                rt.anchoredPosition = rtResource.anchoredPosition;
                rt.pivot = rtResource.pivot;
            }
            else
            {
                rt = objectPool[0];
                objectPool.RemoveAt(0);
            }
            return rt;
        }
        private int InsertIndex(string phoneNo)
        {
            int cnt = scenePhoneNums.Count;
            // Order is numeric, not text order, so ND-10 comes after ND-9. For ND-4 in [ND-1,
            // ND-3, ND-7], the first larger number is ND-7 at index 2, so 2 is returned; if no
            // number is larger, the count is returned. An empty remainder counts as 0, and a
            // remainder that is not an integer makes int.Parse throw.
            string intNo = phoneNo.Replace("ND-", "");
            int iNo = string.IsNullOrEmpty(intNo) ? 0 : int.Parse(intNo);
            for (int i = 0; i < cnt; i++)
            {
                string xNo = scenePhoneNums[i].Replace("ND-", "");
                int xIno = string.IsNullOrEmpty(xNo) ? 0 : int.Parse(xNo);
                if (xIno > iNo)
                {
                    return i;
                }
            }

            return cnt;
        }

        public void InsertPhoneName(string _phoneName)
        {
            if (_phoneName == thisName)
                return;
            var node = GetAddressItem();
            node.name = _phoneName;
            node.GetComponentInChildren<Text>(true).text = _phoneName;
            // Dictionary.Add throws if the name is already listed.
            scenePool.Add(_phoneName, node);
            // 添加电话名 并更新索引 保持先后顺序
            int idx = InsertIndex(_phoneName);
            scenePhoneNums.Insert(idx, _phoneName);
            // The row goes just before the next listed number, or last, so the order on screen
            // follows number order whatever template or hidden rows sit among them.
            node.SetAsLastSibling();
            if (idx + 1 < scenePhoneNums.Count)
                node.SetSiblingIndex(scenePool[scenePhoneNums[idx + 1]].GetSiblingIndex());
            node.gameObject.SetActive(true);
            var btn = node.GetComponent<Button>();
            // Pooled rows keep their old listener, so it is cleared before binding this name.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => { DialingBtnOnClick(_phoneName); });
        }
        public void DeletePhoneName(string phoneNo)
        {
            if (scenePool.ContainsKey(phoneNo))
            {
                // Unknown names are ignored; a known row is hidden and goes back to the pool for
                // reuse.
                scenePhoneNums.Remove(phoneNo);
                var node = scenePool[phoneNo];
                scenePool.Remove(phoneNo);
                objectPool.Add(node);
                node.gameObject.SetActive(false);
            }
        }
        #endregion
        private void OnDestroy()
        {
            // Ends any call in progress so the other phone leaves its call state. It then detaches
            // from the static events, which outlive this object, and unregisters so other screens
            // drop this name.
            switch (CurState)
            {
                case State.Dialing:
                    {
                        PhoneManager.CloseDialing(thisName, otherName);
                        break;
                    }
                case State.WaitAnwser:
                    {
                        // The other phone is the dialer here, so it is passed as _from.
                        PhoneManager.Reject(otherName, thisName);
                        break;
                    }
                case State.ChattingOn:
                    {
                        PhoneManager.CloseChatting(thisName, otherName);
                        break;
                    }
            }
            PhoneManager.rigisterEvent.RemoveListener(OnPhoneRigister);
            PhoneManager.unrigisterEvent.RemoveListener(OnPhoneUnrigister);
            PhoneManager.UnrigisterPhone(thisName);
        }


        // 通讯时间计时
        private void Clocking()
        {
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Elapsed whole seconds since startTime.
            long nowTime = Convert.ToInt64(ts.TotalSeconds) - startTime;
            txt_ChattingTime.text = ChangeTimeBySeconds((int)nowTime);
        }

        // 把秒化为XX:XX:XX的格式
        private string ChangeTimeBySeconds(int time)
        {
            // 3725 seconds gives 01:02:05, and 125 seconds gives 02:05, because the hour field
            // appears only from one hour up.
            TimeSpan ts = new TimeSpan(0,0,time);
            if (ts.TotalHours >= 1)
            {
                return new StringBuilder().Append(ts.Hours.ToString("00")).Append(":")
                    .Append(ts.Minutes.ToString("00")).Append(":")
                    .Append(ts.Seconds.ToString("00")).ToString();
            }
            else
            {
                return new StringBuilder().Append(ts.Minutes.ToString("00")).Append(":")
                    .Append(ts.Seconds.ToString("00")).ToString();
            }

        }
    }
}
