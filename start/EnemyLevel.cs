namespace Start
{
    /// <summary>Level02's enemies, bullets and bosses, added to the shared level layout.</summary>
    public static class EnemyLevel
    {
        public static void Build()
        {
        }
    }
}
