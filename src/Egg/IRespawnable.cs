namespace Egg
{
    /// <summary>
    /// A level object that goes back to its start state when the player respawns.
    /// </summary>
    public interface IRespawnable
    {
        void Respawn();
    }
}
