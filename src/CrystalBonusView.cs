/*
 * Lists a region's beast buffs as numbered, colour-tagged text lines and redraws them whenever the
 * region's stats raise onUpdateBuffs.
 */
using TMPro;
using UnityEngine;

public class CrystalBonusView : MonoBehaviour
{
    public PrefabPool textPool;

    Region region;

    public void SetRegion(Region region)
    {
        // Unhooks the previous region first, so its buff updates no longer redraw this view; the
        // new region must not be null.
        if(this.region != null)
        {
            this.region.stats.onUpdateBuffs -= UpdateDisplay;
            this.region = null;
        }

        this.region = region;
        this.region.stats.onUpdateBuffs += UpdateDisplay;
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        // Rebuilds every line from scratch, with one text spawned per buff.
        textPool.DespawnAll();

        for (int i = 0; i < region.stats.beastBuffs.Length; i++)
        {
            RegionStats.BeastBuff buff = region.stats.beastBuffs[i];

            TMP_Text text = textPool.Spawn<TMP_Text>();

            // Undiscovered buffs, and discovered ones whose type has no case, keep the ??? header.
            string header = "???";
            if(buff.wasDiscovered)
            {
                switch (buff.type)
                {
                    case RegionStats.BeastBuffType.Strength:
                        header = "Increased Strength";
                        break;
                    case RegionStats.BeastBuffType.Defense:
                        header = "Increased Defense";
                        break;
                    case RegionStats.BeastBuffType.Aggro:
                        header = "Lowered Aggression";
                        break;
                    case RegionStats.BeastBuffType.Level:
                        header = "Increased Level";
                        break;
                    case RegionStats.BeastBuffType.Speed:
                        header = "Increased Speed";
                        break;
                    case RegionStats.BeastBuffType.None:
                        header = "Destroyed!";
                        break;
                    default:
                        break;
                }
            }
            
            string col = buff.wasActivated ? "yellow" : "white";
            string star = buff.wasActivated ? "*" : "";
            // Numbers start at 1, and activated buffs turn yellow with a star. For example, a
            // second buff that is discovered, of type Speed and activated becomes <color=yellow>2:
            // Increased Speed*</color>, a rich-text tag that TextMeshPro renders.
            text.text = string.Format("<color={0}>{1}: {2}{3}</color>", col, i+1, header, star);
        }
    }
}
