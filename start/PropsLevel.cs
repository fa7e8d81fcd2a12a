namespace Start
{
    /// <summary>Level03's pickups, props and puzzles, added to the shared level layout.</summary>
    public static class PropsLevel
    {
        public static void Build()
        {
        }
    }
}
