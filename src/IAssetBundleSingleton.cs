/*
 * Contract for a singleton built through a single Instantiate call.
 */
using UnityEngine;

public interface IAssetBundleSingleton
{
    void Instantiate();
}
