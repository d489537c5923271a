/*
 * Gives UnityEvent subclasses for zero to four arguments; each adds nothing, so UnityEvent's
 * listeners and Invoke behave as they do on UnityEvent itself.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VLabGeneralAbility
{
	public class CommonEvent<T0, T1, T2, T3> : UnityEvent<T0, T1, T2, T3>
	{
	}

	public class CommonEvent<T0, T1, T2> : UnityEvent<T0, T1, T2>
	{
	}
	
	public class CommonEvent<T0, T1> : UnityEvent<T0, T1>
	{
	}
	
	public class CommonEvent<T0> : UnityEvent<T0>
	{
	}
	
	public class CommonEvent : UnityEvent
	{
	}
}
