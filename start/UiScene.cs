namespace Start
{
    /// <summary>The Ui scene.</summary>
    public static class UiScene
    {
        public static void Build()
        {
        }
    }
}
