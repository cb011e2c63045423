/*
 * Perk popup for CurrentGun. Each time it is enabled it resets the icon slots, fills the title and
 * a progress bar of upgrade levels, and assigns each perk to a slot. It then lines each slot up
 * under the bar node for that perk's required upgrade and selects the first perk. CurrentGun must
 * be set before the object is activated; otherwise the object switches itself off. SelectPerk
 * fills the info box with the perk's picture, name, description and lock text, and moves the
 * highlight between slots.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GunPerksPopup : MonoBehaviour
{
    [SerializeField]
    private Text m_TitleText;

    [SerializeField]
    private PerkInfo[] m_PerkIcons = null;
    [SerializeField]
    private CountMeter m_ProgressBar;

    [SerializeField]
    private GameObject m_InfoBoxRoot;
    [SerializeField]
    private Image m_SelectedPerkIcon;
    [SerializeField]
    private GameClient.Localization.UI.LocalizedText m_SelectedPerkName;
    [SerializeField]
    private GameClient.Localization.UI.LocalizedText m_SelectedPerkDescription;
    [SerializeField]
    private GameObject m_SelectedPerkUnlockedTextRoot;
    [SerializeField]
    private GameClient.Localization.UI.LocalizedText m_SelectedPerkUnlockedText;
    [SerializeField]
    private GameObject m_SelectedPerkLockedTextRoot;
    [SerializeField]
    private GameClient.Localization.UI.LocalizedText m_SelectedPerkLockedText;

    [SerializeField]
    private string m_TitleFormatString = "{0} PERKS";
    [SerializeField]
    private string m_SelectedPerkUnlockedFormatString = "UNLOCKED AT UPGRADE {0}";
    [SerializeField]
    private string m_SelectedPerkLockedFormatString = "UNLOCKS AT UPGRADE {0}";

    private PerkInfo m_selectedPerk;

    /// <summary>
    /// Must be assigned before activation, because OnEnable reads it.
    /// </summary>
    public Gun CurrentGun { get; set; }

    void OnEnable()
    {
        if (CurrentGun == null)
        {
            gameObject.SetActive(false);
            return;
        }

        Reset();
        m_InfoBoxRoot.SetActive(false);

        int gunLevel = WeaponManager.Instance.GetGunLevel(CurrentGun.name);

        m_TitleText.text = string.Format(m_TitleFormatString, CurrentGun.GetLocalizedName().ToUpper());

        // The bar has MaxLevel + 1 nodes and is filled to gunLevel + 1; at gun level 2 three nodes
        // are filled.
        m_ProgressBar.MaxValue = CurrentGun.MaxLevel + 1;
        m_ProgressBar.Value = gunLevel + 1;

        // Only as many perks as there are both slots and perks are shown; extra perks get no slot.
        for (int n = Mathf.Min(m_PerkIcons.Length, CurrentGun.Perks.Count), i = 0; i < n; ++i)
        {
            // Turns upgradesNeeded into a zero-based node index capped at the bar's child count: 3
            // gives node 2, and 0 gives -1, which is skipped so that slot stays reset.
            int countIndex = Mathf.Min(CurrentGun.Perks[i].upgradesNeeded, m_ProgressBar.transform.childCount) - 1;
            if (countIndex >= 0)
            {
                // A slot is locked when upgradesNeeded exceeds gunLevel + 1.
                m_PerkIcons[i].SetPerk(CurrentGun.Perks[i], gunLevel + 1);
                // Positioning is deferred; the coroutine waits one frame before it reads the node
                // position.
                StartCoroutine(DelayedPerkPosition(m_PerkIcons[i].transformRoot, countIndex));
            }
        }

        if (CurrentGun.Perks.Count > 0)
        {
            SelectPerk(0);
        }
    }

    IEnumerator DelayedPerkPosition(RectTransform perkRoot, int nodeIndex) {
        yield return 1;
        var countTF = m_ProgressBar.transform.GetChild(nodeIndex) as RectTransform;
        if (countTF != null)
        {
            var pos = perkRoot.anchoredPosition;
            // The slot's x is the node's x plus 18, and its y is kept.
            pos.x = countTF.anchoredPosition.x + 18;
            perkRoot.anchoredPosition = pos;
        }
    }

    /// <summary>
    /// Clears every slot to an empty, locked, unselected state.
    /// </summary>
    void Reset()
    {
        for (int i = 0; i < m_PerkIcons.Length; ++i)
        {
            m_PerkIcons[i].SetPerk(null, 0);
        }
    }

    /// <summary>
    /// Returns one formatted value per description field at the given level, in the field order the
    /// perk reports.
    /// </summary>
    public object[] ConstructDescriptionArguments(GunPerk perk, int level)
    {
        var fields = perk.GetDescriptionFieldArguments();
        var args = new object[fields.Count];
        for (int i = 0; i < fields.Count; ++i)
        {
            args[i] = perk.GetValueString(fields[i], level);
        }
        return args;
    }

    /// <summary>
    /// i indexes both CurrentGun.Perks and m_PerkIcons. A null entry returns early and leaves the
    /// previous selection as it is.
    /// </summary>
    public void SelectPerk(int i)
    {
        Gun.PerkInfo perk = CurrentGun.Perks[i];
        if (perk == null || perk.perk == null)
            return;

        m_InfoBoxRoot.SetActive(true);

        // The sprite is set in the load callback, which may run after this method returns.
        perk.perk.LoadDeploymentPicture(s => { m_SelectedPerkIcon.sprite = s; }, null);

        m_SelectedPerkName.text = perk.perk.DeploymentName.ToUpper();
        // The description is always filled with values at level 1.
        m_SelectedPerkDescription.SetTemplateText(perk.perk.Description, ConstructDescriptionArguments(perk.perk, 1));

        if (m_selectedPerk != null)
        {
            m_selectedPerk.SetSelected(false);
        }

        m_selectedPerk = m_PerkIcons[i];
        m_selectedPerk.SetSelected(true);

        // Lock state comes from the slot, as set in OnEnable, not from the gun's current level.
        bool locked = m_selectedPerk.Locked;

        m_SelectedPerkUnlockedTextRoot.SetActive(!locked);
        m_SelectedPerkLockedTextRoot.SetActive(locked);

        if (!locked)
        {
            // The locked and unlocked texts both show upgradesNeeded; only the wording differs.
            m_SelectedPerkUnlockedText.text = string.Format(m_SelectedPerkUnlockedFormatString, perk.upgradesNeeded);
        }
        else
        {
            m_SelectedPerkLockedText.text = string.Format(m_SelectedPerkLockedFormatString, perk.upgradesNeeded);
        }
    }
    
    /// <summary>
    /// One perk slot. Locked switches between the on and off roots, and selectedRoot shows the
    /// highlight.
    /// </summary>
    [System.Serializable]
    public class PerkInfo 
    {
        public RectTransform transformRoot;
        public WeaponScreen.WeaponScreen.PerkIcon Icon;
        public GameObject OnRoot;
        public GameObject OffRoot;
        public GameObject selectedRoot;

        public bool Locked { get; private set; }

        public void SetSelected(bool selected) 
        {
            selectedRoot.SetActive(selected);
        }

        public void SetPerk(Gun.PerkInfo perk, int gunLevel) {

            // No perk counts as locked. Otherwise the slot is locked when the required upgrades
            // exceed the level passed in. Setting a perk also clears the highlight.
            Locked = perk == null || perk.upgradesNeeded > gunLevel;
            Icon.SetPerk(perk, Locked);

            OnRoot.SetActive(!Locked);
            OffRoot.SetActive(Locked);

            SetSelected(false);
        }
    }
}
