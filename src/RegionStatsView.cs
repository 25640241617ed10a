/*
 * Binds UI fields to one region's stats. The five resource views receive the Resource objects
 * directly, while the gear, essence and item labels are rewritten each time stats.onUpdateItems
 * fires.
 */
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RegionStatsView : MonoBehaviour
{
    public ResourceView foodView;
    public ResourceView gearView;
    public ResourceView reconView;
    public ResourceView crystalView;
    public ResourceView turnsView;

    public TMP_Text baseGearField;
    public TMP_Text essenceField;
    public TMP_Text item1Field;
    public TMP_Text item2Field;
    public TMP_Text item3Field;

    private Region region;

    public void SetRegion(Region region)
    {
        // Detach from the previous region's event so that only the current region's item changes
        // call UpdateItems.
        if (this.region != null)
        {
            this.region.stats.onUpdateItems -= UpdateItems;
        }
        this.region = region;
        region.stats.onUpdateItems += UpdateItems;

        foodView.SetResource(region.stats.food);
        gearView.SetResource(region.stats.gear);
        reconView.SetResource(region.stats.recon);
        crystalView.SetResource(region.stats.crystals);
        turnsView.SetResource(region.stats.turns);

        UpdateItems();
    }
    private void UpdateItems()
    {
        // A strength above 1 appends a plus, so Poison at strength 2 shows as "Essence: Poison+";
        // strength 0 or 1 shows no mark.
        string plus = region.stats.essenceStrength > 1 ? "+" : "";
        baseGearField.text = $"Base: {region.stats.baseGear}";
        essenceField.text = $"Essence: {region.stats.essence}{plus}";
        item1Field.text = $"Item 1: {region.stats.items[0]}";
        item2Field.text = $"Item 2: {region.stats.items[1]}";
        item3Field.text = $"Item 3: {region.stats.items[2]}";
    }
}
