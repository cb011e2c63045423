/*
 * Lets code that is not a MonoBehaviour run Unity coroutines. The single instance creates a
 * GameObject named CoroutineHandler with an empty MonoBehaviour attached, and every StartCoroutine
 * overload forwards to that component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class CoroutineManager
{
    private CoroutineManager()
    {
        GameObject go = new GameObject("CoroutineHandler");
        behaviour = go.AddComponent<CoroutineBehaviour>();
    }

    /// <summary>
    /// Built when the type is initialized, so the CoroutineHandler GameObject appears at that
    /// point.
    /// </summary>
    private static readonly CoroutineManager instance = new CoroutineManager();
    public static CoroutineManager Instance
    {
        get
        {
            return instance;
        }
    }

    private CoroutineBehaviour behaviour;

    #region Private class

    /// <summary>
    /// An empty subclass, because Unity runs coroutines only through a MonoBehaviour instance.
    /// </summary>
    private class CoroutineBehaviour : MonoBehaviour { }

    #endregion

    public void StartCoroutine(IEnumerator routine)
    {
        behaviour.StartCoroutine(routine);
    }

    public void StartCoroutine(string methodName)
    {
        behaviour.StartCoroutine(methodName);
    }

    public void StartCoroutine(string methodName, object value)
    {
        behaviour.StartCoroutine(methodName, value);
    }
}
