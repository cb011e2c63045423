/*
 * Drives a slider and message: Reset, also run on each enable, sets 0 and the loading text;
 * Complete sets 1 and the complete text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour 
{
	[SerializeField]
	private Slider m_bar;

	[SerializeField]
	private Text m_message;

	[SerializeField]
	private string m_LoadingText;
	[SerializeField]
	private string m_CompleteText;

	private float _progress;
	public float Progress
	{
		get {return _progress;}
		set 
		{ 
			// Clamped to 0..1, so 1.5 is stored and shown as 1.
			_progress = Mathf.Clamp01(value);
			m_bar.value = Progress;
		}
	}

	public void Reset()
	{
		Progress = 0f;
		m_message.text = m_LoadingText;
	}

	public void Complete()
	{
		Progress = 1f;
		m_message.text = m_CompleteText;
	}

	void OnEnable()
	{
		Reset();
	}
}
