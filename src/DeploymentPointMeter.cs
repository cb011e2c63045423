/*
 * Draws a meter as a row of notch sliders, one per point, each filling from 0 to 1 as SetValue
 * spreads the value across them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeploymentPointMeter : MonoBehaviour
{
	private class Notch
	{
		public GameObject root;

		public Slider meter;
	}

	[SerializeField]
	private GameObject m_notchTemplate;

	[SerializeField]
	private Transform m_notchesRoot;

	private int currentMax;

	private List<Notch> notches = new List<Notch>();

	public void Init(int max)
	{
		// Only notches beyond those already created are made, so a smaller max keeps the extra
		// notches in the scene, and SetValue no longer touches them.
		for (int i = notches.Count; i < max; i++)
		{
			GameObject notchObject = (GameObject)Object.Instantiate(m_notchTemplate, m_notchesRoot);
			notchObject.SetActive(true);
			Notch notch = new Notch();
			notch.root = notchObject;
			notch.meter = notchObject.GetComponentInChildren<Slider>();
			Notch notch2 = notch;
			notch2.meter.value = 0f;
			notches.Add(notch2);
		}
		currentMax = max;
	}

	public void SetValue(float value)
	{
		value = Mathf.Clamp(value, 0f, currentMax);
		for (int i = 0; i < currentMax; i++)
		{
			// Each notch takes the part of the value past its index: a value of 2.4 fills notches
			// 0 and 1 fully, notch 2 to 0.4 and the rest to 0.
			float notchFill = Mathf.Clamp01(value - (float)i);
			notches[i].meter.value = notchFill;
		}
	}
}
