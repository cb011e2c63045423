using UnityEngine;
using UnityEngine.UI;

//  Responsible for crate reward items in the open reward crate pop-up
public class CrateRewardItemDisplay : MonoBehaviour
{
    // Components
    // NOTE: intialization is done in the editor
    [SerializeField]
    Image 		icon; 		  //  item icon image
    [SerializeField]
    SVGImporter.SVGImage counterIcon; //  icon that displays over the item icon image
    [SerializeField]
    Text 		count;		  //  item count (or xlvl)
    [SerializeField]
    Image 		background;   //  item background coloring indicating the item's rarity

    //  Display an item if it's not null (counteracts server backend errors)
    public void Display(Inventory.Item item)
    {
        // A null item hides the whole slot rather than showing an empty entry.
        gameObject.SetActive(item != null); // set inactive if slot is empty

        if(item == null)
            return;

        icon.sprite	 = item.baseCard.GetDeploymentPicture(); // indicates the item's sprite

        // Shown as a multiplier, e.g. a count of 3 reads "x3".
        count.text = string.Format("x{0}", item.count);

        background.color = MultiplayerDatabase.GetRarityColor(item.baseCard.ServerData.Rarity); 
    }
}
