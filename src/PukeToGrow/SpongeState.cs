namespace PukeToGrow
{
    /// <summary>
    /// What a puke sponge is doing as it soaks up puke; each name is also the end of its sound path.
    /// </summary>
    public enum SpongeState
    {
        grow,
        shrink
    }
}
