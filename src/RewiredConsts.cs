/// <summary>
/// Input action ids: the four ability slots and end turn.
/// </summary>
public static class RewiredConsts
{
    public static class Action
    {
        public const int AU0 = 10;
        public const int AU1 = 11;
        public const int AU2 = 12;
        public const int AU3 = 13;
        public const int End = 14;
    }
}
