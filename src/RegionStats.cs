/*
 * Mutable state for one region: resource counters, attack type, chosen gear, crafted essence,
 * three item slots and crystal-linked beast buffs. The two Action fields are change notifications
 * that writers invoke and views subscribe to, as RegionStatsView does with onUpdateItems.
 */
using BeastBreaker.Resources;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RegionStats
{
    public Resource food { get; set; } = new Resource();
    public Resource gear { get; set; } = new Resource();
    public Resource recon { get; set; } = new Resource();
    public Resource crystals { get; set; } = new Resource();
    public Resource turns { get; set; } = new Resource();
    public AttackType attackType { get; set; }
    public EquipmentType baseGear { get; set; }
    public EssenceType essence { get; set; }
    public int essenceStrength { get; set; }
    /// <summary>
    /// Starts as three None slots, because None is each enum's default value; views and scoring
    /// index slots 0 to 2.
    /// </summary>
    public EquipmentType[] items { get; set; } = new EquipmentType[3];
    public Action onUpdateItems;
    /// <summary>
    /// Null until RegionViewController.Generate sizes it to the region's crystal count, one entry
    /// per crystal index.
    /// </summary>
    public BeastBuff[] beastBuffs { get; set; }
    public Action onUpdateBuffs;
    public enum AttackType
    {
        Neutral,
        Stealth,
        Surprised,
    }
    public enum EquipmentType
    {
        None,
        Damage,
        Stun,
        Slow,
        Burn,
        Scar,
        Weaken,
        Anger,
    }
    public enum EssenceType
    {
        None,
        Explosive,
        Poison,
        Acid,
    }
    public enum BeastBuffType
    {
        None,
        Strength,
        Defense,
        Aggro,
        Speed,
        Level,
    }
    public class BeastBuff
    {
        public BeastBuffType type;
        public bool wasActivated;
        public bool wasDiscovered;
    }
}
