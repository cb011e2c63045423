/*
 * Coroutine helpers that turn a picture stored in an asset bundle into a Sprite. LoadImage asks
 * AssetBundleDatabase whether the asset is loaded, runs LoadPicture to request and poll it if not,
 * and checks again. It then passes the Sprite from CreateSprite to onLoaded, or calls onFail.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;

public static class ImageLink
{

    static public IEnumerator LoadImage(string assetBundle, string link, System.Action<Sprite> onLoaded, System.Action onFail)
    {
        if (string.IsNullOrEmpty(link) == false)
        {
            if (AssetBundleDatabase.Instance != null && AssetBundleDatabase.Instance.IsLoaded(assetBundle, link) == false)
            {
                yield return CoroutineStarter.Launch(LoadPicture(assetBundle, link));
            }

            // Rechecked after the wait; if the asset still isn't loaded, onFail runs and onLoaded
            // is skipped.
            if (AssetBundleDatabase.Instance != null && AssetBundleDatabase.Instance.IsLoaded(assetBundle, link) == false)
            {
                if (onFail != null) onFail();
                yield break;
            }

            Sprite sprite = CreateSprite(assetBundle, link);
            if (onLoaded != null) onLoaded(sprite);
        }
        else
        {
            // Waits one frame before onFail, so an empty link is reported a frame later rather
            // than inside the starting call.
            yield return 0;
            if (onFail != null) onFail();
        }
    }

    static IEnumerator LoadPicture(string assetBundle, string link)
    {
        if (AssetBundleDatabase.Instance != null && AssetBundleDatabase.Instance.IsLoaded(assetBundle, link) == false)
        {
            AssetBundleDatabase.Instance.LoadAsset(assetBundle, link, AssetBundleDatabase.Type.Picture, false, false, string.Empty);

            // Polls once per frame until the asset reports loaded or the database instance goes
            // away; no timeout is applied.
            while (AssetBundleDatabase.Instance != null && AssetBundleDatabase.Instance.IsLoaded(assetBundle, link) == false)
            {
                yield return 0;
            }
        }
        yield return 0;
    }

    static public Sprite CreateSprite(string assetBundle, string link)
    {
        if (AssetBundleDatabase.Instance != null)
        {
            // A Texture2D becomes a new Sprite covering the whole image with a centred (0.5, 0.5)
            // pivot; anything else is used as a Sprite directly.
            Texture2D pic = AssetBundleDatabase.Instance.Get(assetBundle, link) as Texture2D;
            if (pic != null)
            {
                Rect rect;
                rect = new Rect(0, 0, pic.width, pic.height);
                Sprite sprite = Sprite.Create(pic, rect, new Vector2(0.5f, 0.5f));
                return sprite;
            }
            else
            {
                Sprite sprite = (Sprite) AssetBundleDatabase.Instance.Get(assetBundle, link);
                if (sprite != null)
                {

                    return sprite;
                }
            }
        }
        return null;
    }
}
