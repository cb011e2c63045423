using UnityEngine;

/// <summary>
/// This is an interface for a PrefabPool, which can Instantiate and Destroy an object with given position and rotation.
/// </summary>
public interface IPunPrefabPool
{
    /// <summary>
    /// Called to return an instance of a Prefab 
    /// </summary>
    /// <param name="prefabId">The id of the Prefab.</param>
    /// <param name="position">Position to Instantiate the Prefab at.</param>
    /// <param name="rotation">Rotation to Instantiate the Prefab at.</param>
    /// <returns> The new (or reused) GameObject.</returns>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    /// <summary>
    /// Called to destroy (or reuse) a GameObject.
    /// </summary>
    /// <param name="gameObject">The GameObject to destroy.</param>
    void Destroy(GameObject gameObject);
}
