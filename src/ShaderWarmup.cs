using UnityEngine;

using ShaderVariant = UnityEngine.ShaderVariantCollection.ShaderVariant;

public class ShaderWarmup : MonoBehaviour {
    // Useful to warm up shaders that aren't loaded until after level load complete
    public Shader[] shaders;

    /// <summary>
    /// Each variant has only its shader set, so just the default keyword set of each shader is
    /// warmed. Null entries are not filtered.
    /// </summary>
    void Awake()
    {
        ShaderVariantCollection svc = new ShaderVariantCollection();
        for (int i = 0; i < shaders.Length; i++)
        {
            Shader shader = shaders[i];
            ShaderVariant variant = new ShaderVariant();
            variant.shader = shader;
            svc.Add(variant);
        }
        svc.WarmUp();
    }
}
