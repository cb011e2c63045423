/*
 * Wraps an enumerator so that Stop makes MoveNext return false without advancing the inner one.
 * Passed to StartCoroutine, this ends the coroutine at its next step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class CoroutineTerminator : IEnumerator 
{

	private bool _Running;
	
	private IEnumerator _InnerEnum;
	
	public CoroutineTerminator (IEnumerator input)
	{
		_Running   = true;
		_InnerEnum = input;
	}
	
	public void Stop()
	{
		_Running = false;
	}
	
	public object Current
	{
		get
		{
			return _InnerEnum.Current;
		}
	}
	
	public bool MoveNext()
	{
		return _Running && _InnerEnum.MoveNext();
	}

	public void Reset()
	{
		_InnerEnum.Reset();
	}
}
