using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A tap sends one reinforcement; holding for ActivateThreshold seconds toggles auto-deploy
/// instead.
/// </summary>
public class ReinforcementButton : UIButton
{
    public int ButtonIndex;
    public bool SpawnFromOwnersBase = true;//if true, spawn reinforcements from the base that belongs to the player pressing it. If false, use reinforcements from the base you own with 2nd highest HP. This is used only in TugOWar game mode, and ignored in other modes.
    public float ActivateThreshold = 0.5f;
    private float HoldTimeStamp;
    private bool HoldState;
    private int TouchIndex;
    private bool DontTrigger; //to disable the press event after a hold toggles the autodeploy

	protected override void Awake()
	{
		base.Awake();
        HoldTimeStamp = 0f;
        HoldState = false;
        DontTrigger = false;
	}
	
	public override void OnPointerUp(PointerEventData eventData)
    {
        // Swallows the release that ends a hold, so toggling auto-deploy doesn't also send a unit.
        if (DontTrigger)
        {
            DontTrigger = false;
        }
        else
        {
            base.OnPointerUp(eventData);

            TugOWar.Instance.PressedReinforcementButton(ButtonIndex, SpawnFromOwnersBase);
        }
        OnLoseFocus();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // Unscaled real time, so a hold still works while time is slowed or paused.
        HoldTimeStamp = Time.realtimeSinceStartup;
        HoldState = true;
        TouchIndex = eventData.pointerId;
    }

    private void OnLoseFocus()
    {
        HoldState = false;
        HoldTimeStamp = 0f;
    }

	public override void OnSelect(BaseEventData eventData)
	{
	}

    // Update is called once per frame
    private void Update()
    {
        // Fires once per hold; OnLoseFocus clears HoldState right after.
        if (HoldState && Time.realtimeSinceStartup - HoldTimeStamp >= ActivateThreshold)
        {
            TugOWar.Instance.ToggleAutoDeploy(ButtonIndex);
            DontTrigger = true;
            OnLoseFocus();
        }
    }
}
