// Replacement for the maker's HfxLocalization.UI UiTextLocalizer: localizes the UI Text on its object by expanding the text's placeholders.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace HfxLocalization.UI
{
    /// <summary>
    /// Keeps the Text's first text as the template and shows its expansion, when enabled and each
    /// time UpdateTarget is called (e.g. after the language changed).
    /// </summary>
    public class UiTextLocalizer : MonoBehaviour
    {
        [NonSerialized] string m_TemplateText;

        void OnEnable()
        {
            UpdateTarget();
        }

        /// <summary>Shows the template expanded against the current string table.</summary>
        public void UpdateTarget()
        {
            Text target = GetComponent<Text>();
            if (target == null)
            {
                return;
            }

            if (m_TemplateText == null)
            {
                m_TemplateText = target.text;
            }
            target.text = TextLocalizationHelper.ExpandLocPlaceholders(m_TemplateText, 0, int.MaxValue);
        }
    }
}
