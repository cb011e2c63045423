using UnityEngine;

public class OnboardingBuyWeaponState : OnboardingState {

    public GameObject WeaponStore = null;

    public override void Activate()
    {
        // Counts guns beyond the starting one. The step finishes at once when at least one extra
        // gun is owned and the store is closed. WeaponStore must be assigned or this throws.
        if (GameClient.PersistentData.PlayerInventory.Instance.GetNumOwnedGuns() - 1 >= 1 && !WeaponStore.activeInHierarchy)// subtract the default gun they start off with in boot camp
        {
            m_ReturnValue = 1;
        }
        else
        {
            base.Activate();
        }
    }

    public override int Execute()
    {
        return base.Execute();
    }

    
}
