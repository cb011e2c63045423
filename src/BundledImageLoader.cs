/*
 * Loads a sprite from an asset bundle into the Image on the same GameObject, keeping the Image
 * disabled until loading ends. On success the loaded sprite is shown; on failure the default
 * sprite is shown if one is set, otherwise the Image stays hidden.
 */
using UnityEngine;
using AssetBundles;
using UnityEngine.UI;

public class BundledImageLoader : MonoBehaviour
{
    [SerializeField] string m_assetBundleName;
    [SerializeField] string m_assetName;
    [SerializeField] Sprite m_defaultSprite;
    private Image m_image;

    private Coroutine m_loadRoutine;

    void Start()
    {
        m_image = this.gameObject.GetComponent<Image>();
        m_image.enabled = false;
        m_loadRoutine = SpriteDictionary.LoadSprite(this, m_assetBundleName, m_assetName,
            OnLoadedSprite, OnFailedLoad);
    }

    private void OnLoadedSprite(Sprite s)
    {
        m_image.enabled = true;
        m_image.sprite = s;
    }

    private void OnFailedLoad()
    {
        if (m_defaultSprite != null)
        {
            m_image.enabled = true;
            m_image.sprite = m_defaultSprite;
        }
    }
}
