/*
 * Keeps named pools of pre-instantiated GameObjects, hands them out and takes them back. Register
 * fills a pool up to a given size, attaches any model and initializes any InteractiveObject, and
 * leaves each instance inactive under the pool holder. GetInstance returns the first pooled object
 * that is inactive or parked below y = -100, moving it under the Active Instances object.
 * ReturnInstance parks an object far below the world and disables its InteractiveObject instead of
 * deactivating it. The last instance to run Awake becomes the singleton.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * This class handles the spawning of all objects - characters, interactive objects, props.
 */
public class SpawnerManager : MonoBehaviour, ISingleton
{
    /// <summary>
    /// Pools are keyed by the reference name given to Register, and each instance's GameObject name
    /// is also set to that key.
    /// </summary>
    private Dictionary<string, List<GameObject>> Instances;

    private static SpawnerManager _Instance;

    private GameObject HierarchyInstances;
    private GameObject ActiveInstances;
	
    public static SpawnerManager Instance {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
        SingletonList.Add(_Instance);
		
        Instances = new Dictionary<string, List<GameObject>>();
        HierarchyInstances = new GameObject("Instances Pool");
        HierarchyInstances.transform.parent = transform;
        // This object is created at the scene root, not under this manager.
        ActiveInstances = new GameObject("Active Instances");
    }

    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

	//run uninit on all instances to eg cancel their delegate subscriptions
	public void Uninit() {
		// Covers every pooled object, whether handed out or not, because taken instances stay in
		// their list.
		foreach (var pool in Instances) {
			for (int i = 0; i < pool.Value.Count; i++) {
				var interactive = pool.Value [i].GetComponent<InteractiveObject> ();
				if (interactive != null) {
					interactive.Uninit ();
				}
			}
		}
	}
	
    void OnDestroy()
    {
        Destroy();
    }
	
    public bool IsReady(string name)
    {
        return Instances.ContainsKey(name);
    }

    /// <summary>
    /// Throws if the name was never registered or its pool is empty.
    /// </summary>
    public GameObject PeekAtInstance(string name)
    {
        return Instances[name][0];
    }

    /// <summary>
    /// Only tops up the pool: with 3 existing instances and count 5, two more are made, and a
    /// smaller count never removes any.
    /// </summary>
    private void SpawnInstances(string reference, GameObject prefab, int count)
    {
        if (!Instances.ContainsKey(reference))
        {
            Instances.Add(reference, new List<GameObject>());
        }

        while (Instances[reference].Count < count)
        {
            GameObject instance = (GameObject)Instantiate(prefab);
            instance.name = reference;
            instance.transform.parent = HierarchyInstances.transform;
            instance.transform.rotation = prefab.transform.rotation;
            Instances[reference].Add(instance);

            var interactiveObject = instance.GetComponent<InteractiveObject>();
            if (interactiveObject != null)
            {
                if (!string.IsNullOrEmpty(interactiveObject.ModelBundle))
                {
                    // The model is looked up by ModelBundle in ScriptManager's repository, placed
                    // at the instance's origin, and scaled by ModelScale.
                    var model = (GameObject)Instantiate(ScriptManager.Instance.ModelsRepository[interactiveObject.ModelBundle]);
                    model.SetActive(true);
                    model.transform.parent = instance.transform;
                    model.transform.localPosition = Vector3.zero;
                    model.transform.localScale *= interactiveObject.ModelScale;
                }

                interactiveObject.Init();

                var character = interactiveObject as Character;
                if (character != null) 
                {
                    character.SpawnLaser();
                }
            }

            // Activating and then at once deactivating runs the components' Awake and OnEnable
            // once, and leaves the instance inactive in the pool.
            instance.SetActive(true);
            instance.SetActive(false);

            // The child named Reference is switched on, so it shows whenever the instance itself
            // is active.
            Transform reference_transform = Utils.RecursiveFind(instance.transform, "Reference");
            if (reference_transform != null)
            {
                reference_transform.gameObject.SetActive(true);
            }
		}
    }

    public void Register(string reference, GameObject prefab, int poolSize)
    {
        SpawnInstances(reference, prefab, poolSize);
    }

    public GameObject GetInstance(string name)
    {
        if (Instances.ContainsKey(name))
        {
            foreach (GameObject instance in Instances[name])
            {
                // Skips objects that are active and above y = -100. Returned objects are parked at
                // y = -10000 without being deactivated, so they count as free again.
                if (instance.activeInHierarchy && instance.transform.position.y > -100)
                {
                    continue;
                }

                instance.transform.parent = ActiveInstances.transform;

                var interactiveObject = instance.GetComponent<InteractiveObject>();
                if (interactiveObject != null)
                {
                    interactiveObject.enabled = true;
                    interactiveObject.ActivateInstance();
                }

                // This method neither calls SetActive nor moves the object; placing it is left to
                // the caller.
                return instance;
           }
        }
        // Returns null when the name is unknown or every instance is in use.
        return null;
    }

    public void ReturnInstance(GameObject instance)
    {
        // Reparents the object under the manager itself, not back under the pool holder.
        instance.transform.parent = transform;
        var interactiveObject = instance.GetComponent<InteractiveObject>();

        if (interactiveObject != null && interactiveObject.UIIndex >= 0)
        {
            // Releases the character UI slot that this object held, which a non-negative UIIndex
            // marks.
            UIManager.Instance.CharacterUIPool[interactiveObject.UIIndex].Owner = null;
            UIManager.Instance.CharacterUIPool[interactiveObject.UIIndex].gameObject.SetActive(false);
        }

        if (instance.GetComponent<RagdollController>() != null)
        {
            instance.GetComponent<RagdollController>().DisableRagdoll();
        }
        instance.transform.position = new Vector3(-100, -10000, -100);
        // Requires an InteractiveObject on the instance.
        instance.GetComponent<InteractiveObject>().enabled = false;
    }
	
}
