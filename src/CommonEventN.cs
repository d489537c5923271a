using UnityEngine;
using UnityEngine.Events;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 可传递一个参数的事件
    /// </summary>
    /// <typeparam name="T0"></typeparam>
    public class CommonEvent1<T0> : UnityEvent<T0> { };


    /// <summary>
    /// 可传递两个参数的事件
    /// </summary>
    /// <typeparam name="T0"></typeparam>
    /// <typeparam name="T1"></typeparam>
    public class CommonEvent2<T0, T1> : UnityEvent<T0, T1> { };


    /// <summary>
    /// 可传递三个参数的事件
    /// </summary>
    /// <typeparam name="T0"></typeparam>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    public class CommonEvent3<T0, T1, T2> : UnityEvent<T0, T1, T2> { };

    /// <summary>
    /// 可传递四个参数的事件
    /// </summary>
    /// <typeparam name="T0"></typeparam>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <typeparam name="T3"></typeparam>
    public class CommonEvent4<T0, T1, T2, T3> : UnityEvent<T0, T1, T2, T3> { };


}
