/*
 * Gives static code a host for coroutines. Start registers this instance and hands its GameObject
 * to SingletonHost. Launch runs a coroutine on it, and returns null before Start or after Destroy.
 */
using UnityEngine;
using System.Collections;

public class CoroutineStarter : MonoBehaviour, ISingleton 
{
    private static CoroutineStarter  _Instance;

	// Use this for initialization
	void Start () 
    {
        _Instance = this;
        SingletonList.Add(_Instance);

        SingletonHost.Instance.Subsume(this.gameObject, true);
	}
	
    public void Destroy()
    {
        StopAllCoroutines();

        SingletonList.Remove(_Instance);
        _Instance = null;
    }

	public static Coroutine Launch(IEnumerator coroutine)
	{
        if(_Instance != null)
        {
            return _Instance.StartCoroutine(coroutine);
        }

        return null;
	}
}
