/*
 * Dropdown that puts its generated option list inside a ScrollRect, so a long list scrolls in a
 * viewport no taller than maxHeight. CreateDropdownList stores the list and shows the ScrollRect.
 * CreateBlocker then moves the list in as the content and fits the viewport. DestroyDropdownList
 * hides the ScrollRect and drops the stored list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScrollyDropdown : Dropdown
{
	public ScrollRect scrollRect;
	public float maxHeight;

	GameObject dropdown;
	List<Dropdown.DropdownItem> items = new List<Dropdown.DropdownItem>();

	void Awake()
	{
		base.Awake();
		scrollRect.gameObject.SetActive(false);
	}

	protected override GameObject CreateDropdownList(GameObject template)
	{
		var root = base.CreateDropdownList(template);

		Rect viewport = scrollRect.viewport.rect;
		// The viewport starts at maxHeight; it is fitted to the list once the list is built.
		viewport.height = maxHeight;
		scrollRect.viewport.sizeDelta = new Vector2(template.GetComponent<RectTransform>().sizeDelta.x, viewport.height);
		
		scrollRect.gameObject.SetActive(true);

		dropdown = root;
		return root;
	}

	protected override DropdownItem CreateItem(DropdownItem itemTemplate)
	{
		var item = base.CreateItem(itemTemplate);
		items.Add(item);
		return item;
	}

	protected override GameObject CreateBlocker(Canvas rootCanvas)
	{
		// This uses the list stored by CreateDropdownList. The viewport height is the smaller of
		// list height and maxHeight: a 500-high list with maxHeight 300 gets 300, and a 120-high
		// list gets 120.
		dropdown.transform.SetParent(scrollRect.transform, false);
		scrollRect.content = dropdown.transform as RectTransform;
		scrollRect.content.pivot = Vector2.up;
		scrollRect.viewport.sizeDelta = new Vector2(scrollRect.viewport.sizeDelta.x, Mathf.Min(scrollRect.content.rect.height, maxHeight));

		return base.CreateBlocker(rootCanvas);
	}

	protected override void DestroyDropdownList(GameObject dropdownList)
	{
		base.DestroyDropdownList(dropdownList);
		scrollRect.gameObject.SetActive(false);
		items.Clear();
		dropdown = null;
	}
}
