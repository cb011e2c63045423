using HfxLocalization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.Localization.UI
{
	/// <summary>
	/// Text component that automatically resolves the LocalizedText.text property into
	/// a string to set Text.text.
	/// </summary>
	/// <remarks>
	/// The scheme for defining, activating, and swapping string table resources necessary
	/// to resolve LocalizedText.text into an actual string is beyond the scope of this class.
	/// 
	/// This component supports use cases where justification and layout are modifiable via
	/// layout components (ie, this behavior relies on the LayoutElement to determine the
	/// size of the output text based on a particular font, render size, and language).
	/// 
	/// Referenced: http://answers.unity3d.com/questions/678096/alignment-in-ui-text-versus-normal-text.html
	/// </remarks>
	[AddComponentMenu("UI/Localized Text", 10)]
	[ExecuteInEditMode]
	public class LocalizedText : UnityEngine.UI.Text
    {
        protected override void OnEnable()
        {
            // Cleared before base.OnEnable so the serialized raw text is never drawn.
            m_Text = string.Empty;      // Delete the old string that hasn’t been localized
            base.OnEnable();
            // Expands the template against the current string table each time the label is
            // enabled.
            UpdateTarget();
        }

        /// <summary>
        /// Override getter and setter of Text.text to return values
        /// </summary>
        public override string text
		{
			get
			{
				// Returns the expanded string, not the template, so Text's mesh generation draws
				// the localized text.
				return m_LocalizedText;
			}
			set
			{
                // Assigning text sets the template and re-expands it; reading it back gives the
                // expanded result.
                SetTemplateText(value);
			}
        }

		public override float preferredWidth
		{
			get
			{
				var settings = GetGenerationSettings(Vector2.zero);

				// Measured on the localized string, since base Text would measure m_Text, which is
				// kept empty.
				return cachedTextGeneratorForLayout.GetPreferredWidth(m_LocalizedText, settings) / pixelsPerUnit;
			}
		}
		
		public override float preferredHeight
		{
			get
			{
				// Width constrained to the current rect with unbounded height, so the result
				// includes line wraps.
				var settings = GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0.0f));

				return cachedTextGeneratorForLayout.GetPreferredHeight(m_LocalizedText, settings) / pixelsPerUnit;
			}
		}

		public string templateText
        {
            get
            {
                // Never returns null, so expansion always gets a string.
                return m_TemplateText ?? string.Empty;
            }
            set
            {
                m_TemplateText = value;
            }
        }

        public void SetTemplateText(string value)
        {
            // To support common case, where no encoded object loc strings are currently expected.
            m_TemplateText = value;
            UpdateTarget();
        }

        public void SetTemplateText(string value, params object[] args)
        {
            m_TemplateText = value;
            UpdateTarget(args);
        }

        /// <summary>
        /// Reflects the state of m_TemplateText into m_LocalizedText so that it can be queried
        /// by Text.OnPopulateMesh.
        /// </summary>
        public void UpdateTarget(params object[] args)
        {
            // Expands placeholders over the whole template, from index 0 to int.MaxValue.
            var interpreted = TextLocalizationHelper.ExpandLocPlaceholders(templateText, 0, int.MaxValue);

            if (args.Length > 0)
            {
                // With args, the expanded string is used as a format string, so stray braces in
                // the translation throw FormatException.
                m_LocalizedText = string.Format(interpreted, args);
            }
            else
            {
                m_LocalizedText = interpreted;
            }

            // Both marks are needed so the mesh and any layout depending on preferred size
            // refresh.
            SetVerticesDirty();
            SetLayoutDirty();
        }

		/// <summary>
		/// The 'source' of this text label.
		/// </summary>
		[SerializeField] [Multiline] string m_TemplateText;

		/// <summary>
		/// This is the display version of the text after doing replacements. It's provided for
		/// compatibility with the UI.Text class.
		/// </summary>
		[NonSerialized] string m_LocalizedText;
	}
}
