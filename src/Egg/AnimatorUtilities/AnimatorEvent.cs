/*
 * A plain enum with no explicit values, so each member's number is its position:
 * AudioScoreBalloonInflate1 is 0 and TeleporterNestEnter is 28.
 */
namespace Egg.AnimatorUtilities
{
    /// <summary>
    /// Events that animation clips of menus, cutscenes and props raise through AnimatorEventSender
    /// as NSimpleAnimatorEvent.
    /// </summary>
    public enum AnimatorEvent
    {
        /// <summary>
        /// Members are kept in alphabetical order, and inserting one anywhere but the end renumbers
        /// every member after it, so anything stored as a number rather than a name would then mean
        /// another event.
        /// </summary>
        AudioScoreBalloonInflate1,
        AudioScoreBalloonInflate2,
        AudioScoreBalloonInflate3,
        AudioScoreBalloonInflate4,
        AudioScoreBalloonInflate5,
        AudioScoreBalloonPop,
        BossIntroBeginGilbert,
        ChickenTrapClose,
        ChickenTrapOpen,
        EggBulletDestroy,
        EggShieldAppear,
        EggShieldDisappear,
        EggShieldImpact,
        GripFlap,
        HardcoreTextAppear,
        LetterBalloonAppear,
        LevelButtonUnlock,
        ScoreBalloonAnimationComplete,
        ScoreBalloonFlyAway,
        ScoreBalloonStep2,
        ScoreBalloonStep3,
        ScoreBalloonStep4,
        ScoreBalloonStep5,
        ScoreBalloonStep6,
        StartFloatingCutscene,
        TeleporterFaceClose,
        TeleporterFaceEnter,
        TeleporterNestDeath,
        TeleporterNestEnter
    }
}
