namespace Egg.Characters
{
    /// <summary>
    /// Who a character is: the player (Gilbert) or an enemy (EggShooter). Sound paths are built from
    /// the name, e.g. "SFX/Characters/Gilbert/...".
    /// </summary>
    public enum CharacterID
    {
        Gilbert,
        EggShooter
    }
}
