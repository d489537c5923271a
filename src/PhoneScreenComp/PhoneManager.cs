/*
 * Keeps a static registry of live phone screens, keyed by generated names, and relays call actions
 * between them. A screen registers to get its name. rigisterEvent and unrigisterEvent then tell
 * the listening screens to add that name to their lists or drop it. Each relay method first checks
 * that both names are registered and returns -1 if not. It then calls the matching method on the
 * receiving screen, which checks its own state before acting.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using System.Timers;

namespace VLabGeneralAbility.PhoneScreenComp
{
    public static class PhoneManager
    {
        public class UnrigisterEvent : UnityEvent<string> { }
        public class RigisterEvent : UnityEvent<string> { }
        public static UnrigisterEvent unrigisterEvent = new UnrigisterEvent();
        public static RigisterEvent rigisterEvent = new RigisterEvent();

        /// <summary>
        /// 在线列表
        /// </summary>
        public static Dictionary<string, PhoneScreenComp> phoneDict = new Dictionary<string, PhoneScreenComp>();
        /// <summary>
        /// 自增索引
        /// </summary>
        private static int index = 0;
        /// <summary>
        /// 注册phone
        /// </summary>
        /// <param name="_comp">组件</param>
        public static string RigisterPhone(PhoneScreenComp _comp)
        {
            // 设置变量的唯一性和语义性
            string keyName = "ND-" + ++index;
            // Names come from a counter that only grows: after three registrations the next name
            // is ND-4, even if earlier names were removed. A key that is already taken returns
            // null, which Init treats as failure.
            if (phoneDict.ContainsKey(keyName))
                return null;

            phoneDict.Add(keyName, _comp);
            rigisterEvent?.Invoke(keyName);
            return keyName;
        }
        /// <summary>
        /// 取消注册
        /// </summary>
        public static void UnrigisterPhone(string _name)
        {
            // Unknown names are ignored and fire no event.
            if (!phoneDict.ContainsKey(_name))
                return;

            phoneDict.Remove(_name);
            unrigisterEvent?.Invoke(_name);
        }

        /// <summary>
        /// 获得出自己以外的在线号
        /// </summary>
        public static List<string> GetOtherPhone(string _own)
        {
            List<string> ans = new List<string>();
            // Names come back in the dictionary's enumeration order; InsertPhoneName puts them in
            // number order on insert.
            foreach (var item in phoneDict)
            {
                if (item.Key == _own)
                    continue;
                ans.Add(item.Key);
            }

            return ans;
        }

        /// <summary>
        /// 呼叫一个返回0，找不到电话返回-1，电话忙线中返回-2
        /// </summary>
        public static int Dial2Phone(string _from, string _to)
        {

            // If either name is unregistered this returns -1. Operate on the dialing screen still
            // shows its Dialing panel and treats any nonzero result as busy.
            if (!phoneDict.ContainsKey(_to) || !phoneDict.ContainsKey(_from))
                return -1;


            // 被呼叫不为待机则告知呼叫者对方忙
            if (phoneDict[_to].CurState != PhoneScreenComp.State.StandingBy)
                return -2;

            // 电话的一个动作
            phoneDict[_to].DialFrom(_from);
            return 0;
        }
        /// <summary>
        /// 接电话 
        /// </summary>
        public static int Answer(string _from, string _to)
        {
            if (!phoneDict.ContainsKey(_to) || !phoneDict.ContainsKey(_from))
                return -1;

            // _from is the phone that dialed, so the dialer is the one told it was answered. The
            // answering side changes its own state in Operate.
            phoneDict[_from].GetAnswer(_to);
            return 0;
        }
        /// <summary>
        /// 拒接电话
        /// </summary>
        public static int Reject(string _from, string _to)
        {
            if (!phoneDict.ContainsKey(_to) || !phoneDict.ContainsKey(_from))
                return -1;
            // GetReject moves the dialer back to StandingBy if it is still Dialing.
            phoneDict[_from].GetReject(_to);
            return 0;
        }

        /// <summary>
        /// 取消呼叫
        /// </summary>
        public static int CloseDialing(string _from, string _to)
        {
            if (!phoneDict.ContainsKey(_to) || !phoneDict.ContainsKey(_from))
                return -1;
            // 如果对方在等待接听，则在另一方取消对话框
            if(phoneDict[_to].CurState == PhoneScreenComp.State.WaitAnwser)
                phoneDict[_to].GetCloseDialing(_from);
            return 0;
        }
        /// <summary>
        /// 断开通话
        /// </summary>
        public static int CloseChatting(string _from, string _to)
        {
            if (!phoneDict.ContainsKey(_to) || !phoneDict.ContainsKey(_from))
                return -1;

            // Both sides are called. Each GetCloseChatting acts only if that phone is ChattingOn
            // and the other name is its current partner.
            phoneDict[_from].GetCloseChatting(_to);
            phoneDict[_to].GetCloseChatting(_from);
            return 0;
        }
    }
}
