namespace Start
{
    /// <summary>Level01's puke props: a world puke parent, a puke pool and puke-triggered props, added to the shared level layout.</summary>
    public static class PukeLevel
    {
        public static void Build()
        {
        }
    }
}
