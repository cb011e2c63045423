/*
 * Each time the screen is enabled, it adds one StatScreenMenuItem under the single-player root for
 * every stat in StatManager, showing the stat's localization string and count.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Store;

public class StatScreen : MonoBehaviour
{
    public StatScreenMenuItem menuItemPrefab;
    public RectTransform singlePlayerRoot;
    public RectTransform pvpRoot;

    private void OnEnable()
    {
        foreach (var stat in StatManager.Instance.AllStats())
        {
            var menuItem = Instantiate(menuItemPrefab);

            // Set up the helpful references
            menuItem.transform.SetParent(singlePlayerRoot);
            // SetParent keeps the world transform by default, so the scale is reset and the local
            // z is zeroed to sit the item on the root's plane.
            menuItem.transform.localScale = Vector3.one;
            menuItem.transform.localPosition = new Vector3(menuItem.transform.localPosition.x, menuItem.transform.localPosition.y, 0);

            menuItem.Init(stat.data.localizationString, stat.count);
        }
    }
}
