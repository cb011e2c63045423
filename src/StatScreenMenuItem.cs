/*
 * Shows one stat as label and value text. Init takes a name and count as given. InitCurrentPlayer
 * tints the label, value and icon yellow and builds the label from a key. The item destroys its
 * own GameObject when disabled, so it lasts for only one showing of its list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GameClient.Store;

public class StatScreenMenuItem : MonoBehaviour
{
    public Text label;
    public Text value;
    public Image icon;

    public bool isVisible = true;

    public void Init(string name, int count)
    {
        label.text = name;
        value.text = "" + count;
    }

    public void InitCurrentPlayer(KeyValuePair<string, int> type)
    {
        value.color = Color.yellow;
        label.color = Color.yellow;
        icon.color = Color.yellow;
        // One key gets a fixed label. Other keys have every occurrence of Total_ removed, so
        // Total_Kills shows as Kills.
        if (type.Key.Equals("Total_GloabalOpsMissionsCompleted"))
        {
            label.text = "Trophies";
        }
        else
        {
            label.text = type.Key.Replace("Total_", string.Empty);
        }
        value.text = "" + type.Value;
    }

    private void OnDisable()
    {
        Destroy(gameObject);
    }

    private void OnBecameInvisible()
    {
        isVisible = false;
    }

    private void OnBecameVisible()
    {
        isVisible = true;
    }
}
