/*
 * Holds the UI references for an upgrade price shown in one or two currencies, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstantUpgradeButton : MonoBehaviour
{
    public GameObject oneCurrencyRoot;
    public GameObject twoCurrencyRoot;

    public Text oneCurrencyPrice;
    public Text twoCurrencyPriceSC;
    public Text twoCurrencyPriceHC;
}
