namespace Start
{
    /// <summary>The Main scene.</summary>
    public static class MainScene
    {
        public static void Build()
        {
        }
    }
}
