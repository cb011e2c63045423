/*
 * Defers loading of Unity assets kept under Resources until they are first needed.
 * LazyReferenceBase holds the serialized path and validity flag, and LazyReference<T> loads the
 * asset synchronously the first time Value is read, caching it in _value until Unload clears it.
 * LazyReferenceAsync<T> overrides Load to start an asynchronous request, so the value only appears
 * on a later Load call or when the WaitOnLoad coroutine finishes. The empty closed subclasses give
 * each asset type a concrete, non-generic serializable type.
 */
using System;
using System.Collections;

using UnityEngine;

[Serializable]
public class LazyReferenceBase
{
    #region Serialized Data
    /// <summary>
    /// Gates loading in the Value getter; while false, Value returns the cached _value without ever
    /// calling Load.
    /// </summary>
    [SerializeField]
    protected bool isValid = false;

    /// <summary>
    /// Passed unchanged to Resources.Load and Resources.LoadAsync, so it is a path relative to a
    /// Resources folder.
    /// </summary>
    [SerializeField]
    protected string filePath = String.Empty;
    #endregion
}

[Serializable]
public class LazyReference<T> : LazyReferenceBase
    where T : UnityEngine.Object
{
    #region Private Data
    /// <summary>
    /// Has no SerializeField, so Unity does not save it; null means nothing is loaded yet.
    /// </summary>
    protected T _value;
    #endregion

    #region Public Binding
    public T Value
    {
        get
        {
            //If we have a file path but no loaded value, load the thing!
            if (_value == null && isValid)
            {
                Load();
            }

            return _value;
        }
    }
    #endregion

    #region Public Interface
    /// <summary>
    /// Unloads the Value that has been loaded by this object
    /// </summary>
    public void Unload()
    {
        if (_value != null)
        {
            // UnloadAsset frees only the asset data; game objects and components cannot be passed
            // to it and are freed by Resources.UnloadUnusedAssets once unreferenced. Clearing
            // _value lets the next Value access reload it.
            if (!(_value is GameObject) && !(_value is Component))
            {
                Resources.UnloadAsset(_value);
            }

            _value = null;
        }
    }

    /// <summary>
    /// Load the Value from file if it is not already loaded
    /// </summary>
    public virtual void Load()
    {
        if (_value == null)
        {
            // Resources.Load returns null when nothing of type T exists at the path, so _value
            // stays null and each later Value read tries the load again.
            _value = Resources.Load<T>(filePath);
        }
    }
    #endregion

    /// <summary>
    /// Casting goes through Value, so an explicit cast can trigger a load just like reading the
    /// property.
    /// </summary>
    public static explicit operator T(LazyReference<T> obj)
    {
        return obj.Value;
    }
}

#region Inspector friendly reference types
[Serializable]
public class LazyGameObject : LazyReference<GameObject> { }

[Serializable]
public class LazyScriptableObject : LazyReference<ScriptableObject> { }

[Serializable]
public class LazyParticleSystem : LazyReference<ParticleSystem> { }

[Serializable]
public class LazyTexture : LazyReference<Texture> { }

[Serializable]
public class LazyTexture2D : LazyReference<Texture2D> { }

[Serializable]
public class LazySprite : LazyReference<Sprite> { }

[Serializable]
public class LazyMesh : LazyReference<Mesh> { }

[Serializable]
public class LazyAudioClip : LazyReference<AudioClip> { }

[Serializable]
public class LazyTextAsset : LazyReference<TextAsset> { }
#endregion

[Serializable]
public class LazyReferenceAsync<T> : LazyReference<T>
        where T : UnityEngine.Object
{
    #region Async Loading
    protected ResourceRequest loadTask;

    public bool isLoading
    {
        get { return (this.loadTask != null) && !this.loadTask.isDone; }
    }

    public bool hasValue
    {
        // Becomes true once the request has finished, even if the asset turned out null; _value is
        // still unset until Load or WaitOnLoad copies it.
        get { return (this.loadTask != null) && this.loadTask.isDone; }
    }

    /// <summary>
    /// The first call only starts the request and leaves _value null, so the first Value read
    /// returns null. A later read, once the request is done, copies the asset into _value.
    /// </summary>
    public override void Load()
    {
        if (this.loadTask == null)
        {
            this.loadTask = Resources.LoadAsync<T>(filePath);
        }
        else if (this.loadTask.isDone)
        {
            _value = (T)this.loadTask.asset;
        }
    }

    public IEnumerator WaitOnLoad()
    {
        if (this.loadTask == null)
        {
            this.Load();
        }

        while (!this.loadTask.isDone)
        {
            // Unity treats any yielded value that is not a yield instruction as waiting one frame,
            // so this polls the request once per frame.
            yield return 1;
        }

        _value = (T)this.loadTask.asset;
    }
    #endregion
}

#region Async Inspector Friendly Types

[Serializable]
public class LazyGameObjectAsync : LazyReferenceAsync<GameObject> { }

[Serializable]
public class LazyScriptableObjectAsync : LazyReferenceAsync<ScriptableObject> { }

[Serializable]
public class LazyParticleSystemAsync : LazyReferenceAsync<ParticleSystem> { }

[Serializable]
public class LazyTextureAsync : LazyReferenceAsync<Texture> { }

[Serializable]
public class LazyTexture2DAsync : LazyReferenceAsync<Texture2D> { }

[Serializable]
public class LazySpriteAsync : LazyReferenceAsync<Sprite> { }

[Serializable]
public class LazyMeshAsync : LazyReferenceAsync<Mesh> { }

[Serializable]
public class LazyAudioClipAsync : LazyReferenceAsync<AudioClip> { }
#endregion
