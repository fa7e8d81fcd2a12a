/*
 * A plain enum with no explicit values: each member's number is its position, from
 * AbilityEggCrackOpenTop at 0 to WarpOutComplete at 40.
 */
namespace Egg.AnimatorUtilities
{
    /// <summary>
    /// Events that animation clips of characters and world objects raise through
    /// AnimatorEventSender, for game logic (NAnimatorEvent) and sounds (AAnimatorEvent,
    /// AAnimatorSimpleEvent).
    /// </summary>
    public enum CharacterAnimatorEvent
    {
        /// <summary>
        /// Kept alphabetical, so a new member placed anywhere but the end shifts the number of
        /// every later one; inserting one before Footstep, for example, turns Footstep from 10 into
        /// 11, which changes what any numerically stored event means.
        /// </summary>
        AbilityEggCrackOpenTop,
        AuntDeath,
        AuntIdle,
        CheckPointExplode,
        ChickenBeakBite,
        ChickenBeakSquawk,
        DeathComplete,
        DeathRespawn,
        DeathStart,
        EggShooterBulletImpactStart,
        Footstep,
        GilbertExitNest,
        GilbertExitNestComplete,
        GoalPostExplode,
        JumpInNestComplete,
        JumpMid,
        JumpStart,
        MegaChickenAttack,
        MegaChickenEndgameAttack,
        MegaChickenEndgameEntrance,
        MegaChickenFootstep,
        MegaChickenLegAttack,
        MegaChickenLegAttackComplete,
        MegaChickenLegRetrieve,
        MegaChickenLegStuck,
        MegaChickenLegStuckComplete,
        MegaChickenShadowShow,
        MegaChickenWalk,
        NumberedButtonFlipOff,
        NumberedButtonFlipOn,
        PunkerGuyHeadbangAttackComplete,
        PunkerGuyHeadbangGetHitComplete,
        PunkerGuyStuck,
        PunkerGuyUnstuck,
        RunStarted,
        StunBounceEnd,
        TrampolineIdle,
        TrampolineJump,
        WallIdleStart,
        WarpInComplete,
        WarpOutComplete
    }
}
