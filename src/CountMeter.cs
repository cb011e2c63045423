/*
 * Shows a count as a row of on/off dots plus an optional "count/max" label. Setting MaxValue
 * creates dots from an inactive template under meterRoot up to the new maximum, destroys any
 * extras, and clamps Value. Setting Value, or calling UpdateValue, lights dots whose index is
 * below the value and rewrites the label. When GetCount is assigned it replaces whatever value was
 * set. Awake must run before dots are built so that meterRoot has a default and the template is
 * hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using GameClient.Localization.UI;
using System;

public class CountMeter : MonoBehaviour {

    /// <summary>
    /// Wraps one dot instance, which must have children named "On" and "Off". Each child gets a
    /// CanvasGroup if it lacks one, and a new dot starts switched off.
    /// </summary>
    public class Dot {
        public CanvasGroup OnCanvasGroup;
        public CanvasGroup OffCanvasGroup;

        private GameObject root;

        public Dot(Transform root) {
            this.root = root.gameObject;

            Transform on = root.FindChild("On");
            OnCanvasGroup = on.GetComponent<CanvasGroup>();
            if (OnCanvasGroup == null) {
                OnCanvasGroup = on.gameObject.AddComponent<CanvasGroup>();
            }

            Transform off = root.FindChild("Off");
            OffCanvasGroup = off.GetComponent<CanvasGroup>();
            if (OffCanvasGroup == null) {
                OffCanvasGroup = off.gameObject.AddComponent<CanvasGroup>();
            }

            Enabled = false;
        }

        private bool _enabled;
        public bool Enabled {
            get {
                return _enabled;
            }

            // Switches by alpha only: enabled shows On and hides Off, disabled does the reverse.
            // Both objects stay active.
            set {
                _enabled = value;

                OnCanvasGroup.alpha = _enabled ? 1 : 0;
                OffCanvasGroup.alpha = _enabled ? 0 : 1;
            }
        }

        public void Destroy() {
            GameObject.Destroy(root);
        }
    }

	[SerializeField] private int max;
	public Transform meterRoot;

	public GameObject dotTemplate;
	public LocalizedText countText;
	public string countFormat = "{0}/{1}";

	private List<Dot> dots = new List<Dot>();

    private int _value;
    public int Value {

        get {
            return _value;
        }

        set {
            // If GetCount is set, UpdateValue overwrites the value just stored with its result.
            _value = value;
            UpdateValue();
        }
    }

    public Func<int> GetCount;

    public int MaxValue {

        get {
            return max;
        }

        set {
            if (dotTemplate != null) {
                for (int i = dots.Count; i < value; ++i) {
                    // The clone is parented under meterRoot. Because Awake deactivated the
                    // template, the clone starts inactive, which is why it is activated below.
                    // With no template, no dots are created, but max is still updated.
                    GameObject inst = (GameObject)GameObject.Instantiate(dotTemplate, meterRoot);
                    Dot newDot = new Dot(inst.transform);
                    inst.SetActive(true);
                    dots.Add(newDot);
                }
            }

            // Removes the dot at index value repeatedly; each removal shifts the next dot into
            // that slot, so j stays put while i counts down to value.
            // Example: 5 dots, value 2 removes three dots, leaving two.
            for (int i = dots.Count, j = value; j < i; --i) {
                if (j < dots.Count) {
                    if (dots[j] != null) {
                        Dot dot = dots[j];
                        dot.Destroy();
                        dots.Remove(dot);
                    }
                } else {
                    break;
                }
            }

            max = value;
            // Assigning through the property also refreshes the label and dots.
            Value = Mathf.Min(value, Value);    // Make sure the current is still <= value.
        }
    }

	private void Awake() {
		if (meterRoot == null) {
			meterRoot = transform;
		}

		if (dotTemplate != null) {
			dotTemplate.SetActive(false);
		}

        // Runs the setter on the serialized max so the dots exist before the first refresh.
        MaxValue = max;
        UpdateValue();
	}

    public void UpdateValue() {
        if (GetCount != null) {
            _value = GetCount();
        }

        if (countText != null) {
            countText.SetTemplateText(countFormat, _value, max);
        }

        // Example: with value 2 and three dots, dots 0 and 1 are on and dot 2 is off. The label
        // would read "2/3" with the default format.
        for (int i = 0; i < dots.Count; ++i) {
            dots[i].Enabled = i < _value;
        }
    }
}
