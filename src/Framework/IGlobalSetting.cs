using System;

namespace RalvoRo.LabFramework
{
    /// <summary>The lab's settings: boxed values by key, with listeners told of each change.</summary>
    public interface IGlobalSetting
    {
        object GetValue(string key);
        T GetValue<T>(string key);
        void SetValue(string key, object value);
        void AddListener(string key, Action<object> listener);
    }
}
