namespace Egg.Puke
{
    /// <summary>
    /// The kinds of puke. The five that stain the world, Normal to Rocket, count from 0 so
    /// QGetGroundPuke counts them by index; None (-1) is what a ground query finding nothing gives.
    /// </summary>
    public enum PukeType
    {
        None = -1,
        Normal,
        Sticky,
        Fire,
        Rainbow,
        Rocket,
        AuntBoss
    }
}
