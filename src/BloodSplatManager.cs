/*
 * Singleton that keeps a pool of blank RGB24 splatter textures and stamps random blood splat
 * images into them. Start caches each source texture's width and pixels, then fills the pool only
 * on high device quality. Callers take a texture with getSplatterTexture, paint into it with
 * ApplyBloodSplatter, wipe it with ClearBloodSplatterTexture and hand it back with
 * replaceSplatterTexture. Awake and Destroy register and unregister the instance with
 * SingletonList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class BloodSplatManager : MonoBehaviour, ISingleton
{
    public enum ESplatterTextureSize
	{
		/// <summary>
		/// Values are pixel edge lengths; createSplatterTexture casts the selected value and uses
		/// it as both width and height.
		/// </summary>
		small = 256, // default
		medium = 512,
		large = 512,		
	}

	public ESplatterTextureSize textureSizes = ESplatterTextureSize.small;

    private class BloodSplatTextureDetails
    {
        public int size;
        public Color[] pixels;
    }

    public Texture2D[] bloodSplatTextures;
    private BloodSplatTextureDetails[] m_BloodSplatTextureDetails;

    private List<Texture2D> m_SplatterTexturePool;
    [FormerlySerializedAs("m_SplatterPoolSize")]
	public int splatterPoolSize;

    #region Instance


    private static BloodSplatManager _Instance;

    public static BloodSplatManager Instance
    {
        get
        {
            return _Instance;
        }
    }

    #endregion
    
    void OnDestroy()
    {
        m_SplatterTexturePool = null;
        Destroy();
    }

    private void Awake()
    {
        _Instance = this;
        SingletonList.Add(_Instance);
    }

    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

    void Start()
    {
        m_BloodSplatTextureDetails = new BloodSplatTextureDetails[bloodSplatTextures.Length];
        for (int i = 0; i < bloodSplatTextures.Length; i++)
        {
            m_BloodSplatTextureDetails[i] = new BloodSplatTextureDetails();
            // Only the width is stored; ApplyBloodSplatter reads a size-by-size block and indexes
            // it against these pixels, so source textures need to be square.
            m_BloodSplatTextureDetails[i].size = bloodSplatTextures[i].width;
            m_BloodSplatTextureDetails[i].pixels = bloodSplatTextures[i].GetPixels();
        }

        m_SplatterTexturePool = new List<Texture2D>(splatterPoolSize);
        // On any other quality the pool starts empty, and getSplatterTexture returns false until
        // textures are handed back through replaceSplatterTexture.
        if (DeviceLODManager.Quality == DeviceQuality.High)
        {
            for (int i = 0; i < splatterPoolSize; i++)
            {
                m_SplatterTexturePool.Add(createSplatterTexture(i));
            }
        }
    }

    private BloodSplatTextureDetails GetRandomSplatterTexture()
    {
        return m_BloodSplatTextureDetails[Random.Range(0, m_BloodSplatTextureDetails.Length)];
    }

    public Texture2D createSplatterTexture(int index)
    {
        Texture2D newTexture = new Texture2D((int)textureSizes, (int)textureSizes,
            TextureFormat.RGB24, true);
        newTexture.name = "SplatterTexture" + index;
        // The top mip level is overwritten with Color.clear; RGB24 has no alpha, so every texel
        // ends up black.
        Color[] colors = newTexture.GetPixels();
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = Color.clear;
        }
        newTexture.SetPixels(colors);
        newTexture.Apply();

        return newTexture;
    }

    public bool getSplatterTexture(out Texture2D splatterTexture)
    {
        splatterTexture = null;

        if (m_SplatterTexturePool.Count > 0)
        {
            int lastTextureIndex = (m_SplatterTexturePool.Count - 1);
            splatterTexture = m_SplatterTexturePool[lastTextureIndex];
            m_SplatterTexturePool.RemoveAt(lastTextureIndex);

            return true;
        }

        return false;
    }

    public void replaceSplatterTexture(Texture2D splatterTexture)
    {
        // Once the pool already holds splatterPoolSize textures, a handed-back texture is not
        // added.
        if (m_SplatterTexturePool.Count != splatterPoolSize)
        {
            m_SplatterTexturePool.Add(splatterTexture);
        }
    }

    public void ApplyBloodSplatter(Texture2D splatterTexture, Vector2 impactPoint)
    {
        if (splatterTexture != null)
        {
            BloodSplatTextureDetails details = GetRandomSplatterTexture();
            var textureSize = details.size;
            Color[] textureColors = details.pixels;

            // The splat is centred on the UV impact point and then clamped to stay fully inside
            // the target. For example, on a 256 texture with a 64 splat, an impact at (0.5, 0.99)
            // gives x = 128 - 32 = 96 and y = 253 - 32 = 221, and y clamps to 192. Near an edge
            // the splat is shifted inward rather than cropped.
            int x = Mathf.RoundToInt(impactPoint.x * splatterTexture.width) - textureSize / 2;
            int y = Mathf.RoundToInt(impactPoint.y * splatterTexture.height) - textureSize / 2;
            x = Mathf.Clamp(x, 0, splatterTexture.width - textureSize);
            y = Mathf.Clamp(y, 0, splatterTexture.height - textureSize);
            Color[] splatterTextureColors = splatterTexture.GetPixels(x, y, textureSize, textureSize);

            // Both arrays are row-major size-by-size blocks, so index i is the same texel in each.
            // Green keeps the highest splat alpha seen so far, which builds coverage across hits,
            // while red is replaced by the splat's red wherever the splat has any alpha.
            for (int i = 0; i < textureColors.Length; i++)
            {
                if (textureColors[i].a > splatterTextureColors[i].g)
                {
                    splatterTextureColors[i].g = textureColors[i].a;
                }
                if (textureColors[i].a != 0)
                {
                    splatterTextureColors[i].r = textureColors[i].r;
                }
            }

            splatterTexture.SetPixels(x, y, textureSize, textureSize, splatterTextureColors);
            splatterTexture.Apply();
        }
    }

    public void ClearBloodSplatterTexture(Texture2D splatterTexture)
    {
        if (splatterTexture != null)
        {
            Color[] colors = splatterTexture.GetPixels(0, 0, splatterTexture.width, splatterTexture.height);
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = Color.clear;
            }
            splatterTexture.SetPixels(0, 0, splatterTexture.width, splatterTexture.height, colors);
            splatterTexture.Apply();
        }
    }
}
