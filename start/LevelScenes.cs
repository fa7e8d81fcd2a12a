namespace Start
{
    /// <summary>One scene per level of LevelData.json, under Assets/Scenes/Levels/.</summary>
    public static class LevelScenes
    {
        public static void RegisterAll()
        {
        }
    }
}
