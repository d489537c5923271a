/*
 * Serializable UnityEvent subclass carrying an int, so Inspector fields can hold it.
 */
using UnityEngine;
using UnityEngine.Events;
namespace VLabGeneralAbility
{
    [System.Serializable]
    public class OnChangeEventInt : UnityEvent<int> { }
}
