/*
 * Lets an object placed in a scene register itself at Start. When a ScriptManager exists, it
 * initializes, adds itself to the spawned instances under its GameObject name and spawns facing
 * its current yaw with no waypoint.
 */
using UnityEngine;

public class SceneInteractiveObject : InteractiveObject
{

	// Use this for initialization
	void Start ()
    {
        if (ScriptManager.Instance != null)
        {
            Init();
            ScriptManager.Instance.SpawnedInstances.Add(this.name, this);
            ScriptManager.Instance.SpawnedInstances[this.name].Name = this.name;
            OnSpawn(this.transform.eulerAngles.y, string.Empty);
        }
    }
}
