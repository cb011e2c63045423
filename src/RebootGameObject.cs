/*
 * Restarts the game in place. It hides the front-end scene, swaps to a blank scene, unloads asset
 * bundles and tears down singletons and analytics. It then loads the boot scene and adds the base
 * scene. The object survives scene loads and destroys itself at the end. FlowManager.Rebooting is
 * set here and checked elsewhere, for example by LoginManager to suppress connection error popups.
 */
using System.Collections;
using AssetBundles;
using GameClient.Analytics;
using GameClient.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RebootGameObject : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		if (!FlowManager.Rebooting)
		{
			FlowManager.Rebooting = true;
            BlockingAsyncTaskPopup.Instance.EnableSpinner = false;
		}

		name = ("Reboot");
		DontDestroyOnLoad(gameObject);
		StartCoroutine( Reboot() );
	}

	IEnumerator Reboot()
	{
		GameObject[] gameObjects = FindObjectsOfType<GameObject>();
		for (int i = 0; i < gameObjects.Length; i++)
		{
			if (gameObjects[i].scene.name == "FrontEnd") 
			{
				gameObjects[i].SetActive(false);
			}
		}

		SceneManager.LoadScene("Blank");
		yield return new WaitForSeconds(0.1f);

		AssetBundleDatabase.Instance.UnloadAllBundles(true);

		// The host reference is taken before SingletonList is cleared, and the host is destroyed a
		// frame later, after the teardown calls have run.
		GameObject host = SingletonHost.Instance.gameObject;
		SingletonList.Clear();
		FlowManager.OnReboot();
		AnalyticsManager.Destroy();

		yield return new WaitForEndOfFrame();
		Destroy(host);
		yield return new WaitForEndOfFrame();

		SceneManager.LoadScene("Boot");
		yield return new WaitForEndOfFrame();
		
		SceneManager.LoadScene("Base", LoadSceneMode.Additive);
		Destroy(gameObject);
	}
}
