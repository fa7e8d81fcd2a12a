namespace Egg.Puke
{
    /// <summary>
    /// Settings shared by all world puke: the size of a cell of the stain grid, one stain per cell.
    /// </summary>
    public static class WorldPukeController
    {
        public static float pukeGridSize = 0.25f;
    }
}
