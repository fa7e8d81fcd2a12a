namespace Start
{
    /// <summary>The tutorial level's intro movie and in-level intro, added to the shared level layout.</summary>
    public static class IntroLevel
    {
        public static void Build()
        {
        }
    }
}
