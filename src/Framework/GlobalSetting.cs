using System;
using System.Collections.Generic;
using Autofac;

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// The settings store. Values are boxed as the readers unbox them: the scale "SuoFangBiLi" and the
    /// trajectory step are floats, the "XianShi…" display switches, "YunDongGuiJi" and the sound switch
    /// "QiDongYinXiao" are bools, the trajectory colour and type are ints.
    /// </summary>
    [Register(Singleton = true)]
    public class GlobalSetting : IGlobalSetting
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>
        {
            { "SuoFangBiLi", 1f },
            { "XianShiJiaoDu", true },
            { "XianShiFanSheGuangXian", true },
            { "XianShiGuangLuFangXiang", true },
            { "XianShiDaoXianDianLiu", true },
            { "XianShiDianChangXian", true },
            { "XianShiCiGanXian", true },
            { "YunDongGuiJi", true },
            { "QiDongYinXiao", true },
            { "TrajactoryStepTime", 0.1f },
            { "TrajactoryColorType", 0 },
            { "TrajactoryType", 0 },
        };

        private readonly Dictionary<string, Action<object>> _listeners = new Dictionary<string, Action<object>>();

        public object GetValue(string key)
        {
            object value;
            _values.TryGetValue(key, out value);
            return value;
        }

        public T GetValue<T>(string key)
        {
            object value = GetValue(key);
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>Stores the value and tells the key's listeners, unless it equals the value held.</summary>
        public void SetValue(string key, object value)
        {
            if (Equals(GetValue(key), value)) return;
            _values[key] = value;
            Action<object> listeners;
            if (_listeners.TryGetValue(key, out listeners)) listeners(value);
        }

        public void AddListener(string key, Action<object> listener)
        {
            Action<object> listeners;
            _listeners.TryGetValue(key, out listeners);
            _listeners[key] = listeners + listener;
        }
    }
}
