namespace Egg.Characters.Player
{
    /// <summary>
    /// How the player dies: Normal plays the death animation, Instant its crushed variant, and
    /// Offscreen first lets the player fall out of view.
    /// </summary>
    public enum KillType
    {
        Normal,
        Instant,
        Offscreen
    }
}
