namespace Start
{
    /// <summary>The aunt boss fight, added to the shared level layout.</summary>
    public static class AuntBossLevel
    {
        public static void Build()
        {
        }
    }
}
