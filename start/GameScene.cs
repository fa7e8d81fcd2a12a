namespace Start
{
    /// <summary>The Game scene.</summary>
    public static class GameScene
    {
        public static void Build()
        {
        }
    }
}
