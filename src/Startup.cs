/*
 * After the first scene loads, waits in 0.25-second steps for the Android OBB loader to finish. It
 * then makes sure the front end and base scenes are loaded unless a test scene is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

class Startup
{
#pragma warning disable RECS0136
    #region Events

    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeMethodLoad()
    {
        CoroutineManager.Instance.StartCoroutine(LoadScenes());
    }

    #endregion

    #region Private Methods

    static IEnumerator LoadScenes()
    {
        while (AndroidOBBLoader.instance == null || !AndroidOBBLoader.instance.isLoadComplete)
        {
            yield return new WaitForSeconds(0.25f);
        }

        string scene = SceneManager.GetActiveScene().name;
        // Example: starting in Common loads FrontEnd and then adds Base, since the captured name
        // is still Common. Starting in Base, or in a scene whose name contains Test other than
        // PVP_UnitTest, loads nothing.
        if (!scene.Contains("Test") || scene == "PVP_UnitTest")
        {
            if (scene == "Common")
            {
                SceneManager.LoadScene("FrontEnd");
            }
            
            if (scene != "Base")
            {
                SceneManager.LoadScene("Base", LoadSceneMode.Additive);
            }
        }

        yield return null;
    }

    #endregion
#pragma warning restore RECS0136
}
