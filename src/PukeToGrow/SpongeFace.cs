namespace PukeToGrow
{
    /// <summary>
    /// The face a puke sponge shows; each name is also the end of its sound path.
    /// </summary>
    public enum SpongeFace
    {
        happy,
        mad
    }
}
