/*
 * Loads a scene by its index in the Scenes list; an index outside the list throws.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LevelSelect : MonoBehaviour {

	public List<string> Scenes;


	public void LoadLevel(int i)
	{
		SceneManager.LoadScene(Scenes[i]);
	}
}
