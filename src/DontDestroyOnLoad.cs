/*
 * Hands this GameObject to SingletonHost on Awake. GetScenePath joins names from the root down,
 * such as "Root/Child/Leaf".
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    void Awake() 
    {
        SingletonHost.Instance.Subsume(this.gameObject, true);
    }
    
    string GetScenePath(GameObject go)
    {
        Transform pt = go.transform.parent;
        if(pt == null) return go.name;
        return GetScenePath(pt.gameObject)+"/"+go.name;
    }
}
