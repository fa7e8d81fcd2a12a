namespace Start
{
    /// <summary>The Audio scene.</summary>
    public static class AudioScene
    {
        public static void Build()
        {
        }
    }
}
