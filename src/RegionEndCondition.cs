/// <summary>
/// Names how a region session ended, with None as the zero value.
/// </summary>
public enum RegionEndCondition
{
    None,
    Quit,
    SettlementDestroyed,
    FightInitiated
}
