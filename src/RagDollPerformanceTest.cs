/*
 * Runs a ragdoll test scene from UI controls. Start resets the global time scale and fixed physics
 * step, then instantiates prefabGrp, gathers the children of the object named by dummiesGrp into
 * dummies and activates the first m_dCount of them. The sliders write Time.timeScale and
 * Time.fixedDeltaTime, and SetDummies clamps the count and activates dummies again. ReloadScene
 * replaces the instance and keeps the chosen count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class RagDollPerformanceTest : MonoBehaviour
{
	public GameObject prefabGrp = null;
	private GameObject m_myPrefabs = null;
	private int sceneCount = 0;

	public string dummiesGrp;
	public Text dCountText;
	public Slider timeScaleSlider;
	public Slider timeStepSlider;
	public Text tScaleValueText;
	public Text tStepValueText;
	public List<GameObject> dummies = new List<GameObject>();
	private int m_dCount;
	public EventSystem mySystem;

	private bool imAlive = false;
	private bool loaded = false;

	private void Start()
	{
		ResetTimeSCale ();
		ResetTimeStep ();
		SpawnPrefabs ();
	}

	private void SpawnPrefabs()
	{
		if (m_myPrefabs)
		{
			// Destroy only takes effect at the end of the frame, and GameObject.Find in GetDummies
			// skips inactive objects, so deactivating first stops Find from returning the old
			// group.
			m_myPrefabs.SetActive(false);
			Destroy(m_myPrefabs);
		}
		
		m_myPrefabs = UnityEngine.Object.Instantiate(prefabGrp, Vector3.zero, Quaternion.identity) as GameObject;
		GetDummies ();
		SetDummiesCount (m_dCount);
	}

	public void ReloadScene() 
	{
		SpawnPrefabs ();
	}

	public void ResetTimeSCale()
	{
		Time.timeScale = 1f;
		SetTimeScaleText ();
		timeScaleSlider.value = 1f;
	}

	public void ResetTimeStep()
	{
		Time.fixedDeltaTime = 0.0166667f;
		SetTimeStepText ();
		timeStepSlider.value = 0.0166667f;
	}

	private void SetTimeScaleText()
	{
		tScaleValueText.text = Time.timeScale.ToString ();
	}
	
	private void SetTimeStepText()
	{
		tStepValueText.text = Time.fixedDeltaTime.ToString ();
	}

	public void ModifyTimeScale()
	{
		float temp = timeScaleSlider.value;
		
		// A slider at zero keeps the previous scale, but the label still refreshes to show the
		// value actually in use.
		if (temp > 0)
		{
			Time.timeScale = temp;
		}

		SetTimeScaleText ();
	}
	
	public void ModifyTimeStep()
	{
		float temp = timeStepSlider.value;
		if (temp > 0)
		{
			Time.fixedDeltaTime = temp;
		}
		SetTimeStepText ();
	}

	public void SetDummies(bool more)
	{
		if (more) {
			m_dCount++;
			if (m_dCount > dummies.Count) {
				m_dCount = dummies.Count;
			}
		} else {
			m_dCount--;
			if (m_dCount < 0) {
				m_dCount = 0;
			}
		}
		
		dCountText.text = m_dCount.ToString ();
		
		GetDummies ();
		
		SetDummiesCount (m_dCount);
	}
	
	private void GetDummies()
	{
		GameObject g = GameObject.Find (dummiesGrp);

		if (g) {
			dummies.Clear ();
			foreach (Transform t in g.transform)
			{
				dummies.Add (t.gameObject);
			}
		}
	}
	
	private int SetDummiesCount(int amount) 
	{
		int temp = 0;
		
		for (int i=0; i<amount; i++) {
			if (i < dummies.Count && dummies[i]) {
				dummies [i].SetActive (true);
				temp = i;
			}
		}
		
		return temp;
	}
}
