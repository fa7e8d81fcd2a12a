/*
 * Builds a fixed set of CharacterStates objects as static fields, and each one registers itself in
 * a shared list as it is constructed, so its number is its place in that list. Init then walks
 * that list once and files each state under every CharacterID it was given. GetValues and
 * GetTriggerNames read those per-character lists to produce parallel lists of numbers and Animator
 * trigger names. Both call Init themselves, so callers need no call order; the only order that
 * matters is the textual order of the static fields.
 */
using System.Collections.Generic;
using SollaVik.Utilities;

namespace Egg.Characters
{
    /// <summary>
    /// The animation states of the characters, used like an enum: each state has a value (recorded
    /// in ghost replays) and the Animator trigger that plays it, and belongs to the characters that
    /// can use it. ToString gives the trigger name, which sound paths are built from.
    /// </summary>
    public class CharacterStates : ExtendedEnumHelperClass
    {
        // Declared first: the states below add themselves to it as they are created.
        private static readonly List<CharacterStates> _all = new List<CharacterStates>();
        /// <summary>
        /// Short aliases that keep each state declaration below on one line: the shared states list
        /// both, the others list one.
        /// </summary>
        private const CharacterID G = CharacterID.Gilbert, E = CharacterID.EggShooter;

        // shared
        public static readonly CharacterStates None = new CharacterStates(nameof(None), "None", G, E);
        /// <summary>
        /// Numbers follow declaration order: None 0, Idle 1, Run 2, Death 3, JumpStart 4, JumpMid
        /// 5, JumpEnd 6, then GilbertIdle 7. Moving or inserting a field renumbers every state
        /// after it.
        /// </summary>
        public static readonly CharacterStates Idle = new CharacterStates(nameof(Idle), "Idle", G, E);
        public static readonly CharacterStates Run = new CharacterStates(nameof(Run), "Run", G, E);
        public static readonly CharacterStates Death = new CharacterStates(nameof(Death), "Death", G, E);
        public static readonly CharacterStates JumpStart = new CharacterStates(nameof(JumpStart), "Jump_start", G, E);
        public static readonly CharacterStates JumpMid = new CharacterStates(nameof(JumpMid), "Jump_mid", G, E);
        public static readonly CharacterStates JumpEnd = new CharacterStates(nameof(JumpEnd), "Jump_end", G, E);

        // Gilbert
        public static readonly CharacterStates GilbertIdle = new CharacterStates(nameof(GilbertIdle), "Idle", G);
        /// <summary>
        /// GilbertIdle and GilbertRun reuse the trigger names of the shared Idle and Run, as do the
        /// Gilbert jump and death states, so Gilbert's trigger list holds such names twice, each
        /// time with a different number.
        /// </summary>
        public static readonly CharacterStates GilbertRun = new CharacterStates(nameof(GilbertRun), "Run", G);
        public static readonly CharacterStates GilbertRunFlip = new CharacterStates(nameof(GilbertRunFlip), "Run_flip", G);
        public static readonly CharacterStates GilbertJumpStart = new CharacterStates(nameof(GilbertJumpStart), "Jump_start", G);
        public static readonly CharacterStates GilbertJumpMid = new CharacterStates(nameof(GilbertJumpMid), "Jump_mid", G);
        public static readonly CharacterStates GilbertJumpEnd = new CharacterStates(nameof(GilbertJumpEnd), "Jump_end", G);
        public static readonly CharacterStates GilbertJumpRoofImpact = new CharacterStates(nameof(GilbertJumpRoofImpact), "Jump_roofImpact", G);
        public static readonly CharacterStates GilbertIntroJumpLand = new CharacterStates(nameof(GilbertIntroJumpLand), "IntroJump_land", G);
        public static readonly CharacterStates GilbertBounceStart = new CharacterStates(nameof(GilbertBounceStart), "Bounce_start", G);
        public static readonly CharacterStates GilbertBounceMid = new CharacterStates(nameof(GilbertBounceMid), "Bounce_mid", G);
        public static readonly CharacterStates GilbertStunBounce = new CharacterStates(nameof(GilbertStunBounce), "StunBounce", G);
        public static readonly CharacterStates GilbertStunBounceEnd = new CharacterStates(nameof(GilbertStunBounceEnd), "StunBounce_end", G);
        public static readonly CharacterStates GilbertWallIdle = new CharacterStates(nameof(GilbertWallIdle), "WallIdle", G);
        public static readonly CharacterStates GilbertWallSlide = new CharacterStates(nameof(GilbertWallSlide), "WallSlide", G);
        public static readonly CharacterStates GilbertWallSlideJump = new CharacterStates(nameof(GilbertWallSlideJump), "WallSlide_jump", G);
        public static readonly CharacterStates GilbertWallSlideEnd = new CharacterStates(nameof(GilbertWallSlideEnd), "WallSlide_end", G);
        public static readonly CharacterStates GilbertStickyWallStart = new CharacterStates(nameof(GilbertStickyWallStart), "StickyWall_start", G);
        public static readonly CharacterStates GilbertStickyWallJump = new CharacterStates(nameof(GilbertStickyWallJump), "StickyWall_jump", G);
        public static readonly CharacterStates GilbertStickyRoofStart = new CharacterStates(nameof(GilbertStickyRoofStart), "StickyRoof_start", G);
        public static readonly CharacterStates GilbertStickyRoofJump = new CharacterStates(nameof(GilbertStickyRoofJump), "StickyRoof_jump", G);
        public static readonly CharacterStates GilbertArmHangStart = new CharacterStates(nameof(GilbertArmHangStart), "ArmHang_start", G);
        public static readonly CharacterStates GilbertArmHangJump = new CharacterStates(nameof(GilbertArmHangJump), "ArmHang_jump", G);
        public static readonly CharacterStates GilbertEdgeHangStart = new CharacterStates(nameof(GilbertEdgeHangStart), "EdgeHang_start", G);
        public static readonly CharacterStates GilbertSwimmingStart = new CharacterStates(nameof(GilbertSwimmingStart), "Swimming_start", G);
        public static readonly CharacterStates GilbertSwimmingEnd = new CharacterStates(nameof(GilbertSwimmingEnd), "Swimming_end", G);
        public static readonly CharacterStates GilbertJetpackStart = new CharacterStates(nameof(GilbertJetpackStart), "Jetpack_start", G);
        public static readonly CharacterStates GilbertDeath = new CharacterStates(nameof(GilbertDeath), "Death", G);
        public static readonly CharacterStates GilbertWarpIn = new CharacterStates(nameof(GilbertWarpIn), "Warp_in", G);
        public static readonly CharacterStates GilbertWarpOut = new CharacterStates(nameof(GilbertWarpOut), "Warp_out", G);
        public static readonly CharacterStates GilbertEnterNest = new CharacterStates(nameof(GilbertEnterNest), "Nest_enter", G);
        public static readonly CharacterStates GilbertExitNest = new CharacterStates(nameof(GilbertExitNest), "Nest_exit", G);
        public static readonly CharacterStates GilbertNewAbility = new CharacterStates(nameof(GilbertNewAbility), "NewAbility", G);
        public static readonly CharacterStates GilbertEndGameSwirl = new CharacterStates(nameof(GilbertEndGameSwirl), "EndGameSwirl", G);
        public static readonly CharacterStates GilbertHairDefault = new CharacterStates(nameof(GilbertHairDefault), "Hair_default", G);
        public static readonly CharacterStates GilbertHairSticky = new CharacterStates(nameof(GilbertHairSticky), "Hair_sticky", G);
        public static readonly CharacterStates GilbertHairFire = new CharacterStates(nameof(GilbertHairFire), "Hair_fire", G);
        public static readonly CharacterStates GilbertHairRainbow = new CharacterStates(nameof(GilbertHairRainbow), "Hair_rainbow", G);
        public static readonly CharacterStates GilbertHairRainbowJetpack = new CharacterStates(nameof(GilbertHairRainbowJetpack), "Hair_rainbowJetpack", G);
        public static readonly CharacterStates GilbertHairLightning = new CharacterStates(nameof(GilbertHairLightning), "Hair_lightning", G);
        public static readonly CharacterStates GilbertHairLightningAbility = new CharacterStates(nameof(GilbertHairLightningAbility), "Hair_lightningAbility", G);

        // enemies
        public static readonly CharacterStates MegaChickenStompStart = new CharacterStates(nameof(MegaChickenStompStart), "Stomp_start", E);
        /// <summary>
        /// The enemy states are tagged with E only, so they appear in E's lists after its shared
        /// states and never in G's.
        /// </summary>
        public static readonly CharacterStates MegaChickenStompEnd = new CharacterStates(nameof(MegaChickenStompEnd), "Stomp_end", E);
        public static readonly CharacterStates MegaChickenStuck = new CharacterStates(nameof(MegaChickenStuck), "Stuck", E);
        public static readonly CharacterStates PunkerGuyGetHit = new CharacterStates(nameof(PunkerGuyGetHit), "GetHit", E);
        public static readonly CharacterStates PunkerGuyChargeStart = new CharacterStates(nameof(PunkerGuyChargeStart), "Charge_start", E);
        public static readonly CharacterStates PunkerGuyChargeEnd = new CharacterStates(nameof(PunkerGuyChargeEnd), "Charge_end", E);
        public static readonly CharacterStates PunkerGuyUnstuck = new CharacterStates(nameof(PunkerGuyUnstuck), "Unstuck", E);
        public static readonly CharacterStates PunkerGuyHeadbang = new CharacterStates(nameof(PunkerGuyHeadbang), "Headbang", E);
        public static readonly CharacterStates PunkerGuyHeadbangStuck = new CharacterStates(nameof(PunkerGuyHeadbangStuck), "Headbang_stuck", E);

        /// <summary>
        /// Null until Init runs; afterwards it maps each CharacterID to its states in declaration
        /// order. An ID that no state names never gets an entry.
        /// </summary>
        private static Dictionary<CharacterID, List<CharacterStates>> _byCharacter;

        /// <summary>
        /// The Animator trigger name, which is also what ToString returns, so two states with the
        /// same trigger print the same.
        /// </summary>
        public readonly string triggerName;
        /// <summary>
        /// The characters that Init files this state under, kept as passed; an empty array would
        /// leave the state out of every list.
        /// </summary>
        private readonly CharacterID[] _characters;

        /// <summary>
        /// The number given to the base is how many states were registered before this one, and Add
        /// then registers this one, so numbers run 0, 1, 2 and on with no gaps or repeats. That
        /// only works because _all is initialised before the first state field.
        /// </summary>
        private CharacterStates(string name, string triggerName, params CharacterID[] characters) : base(name, _all.Count)
        {
            this.triggerName = triggerName;
            _characters = characters;
            _all.Add(this);
        }

        /// <summary>
        /// Groups the states by the characters that use them; later calls keep the first grouping.
        /// </summary>
        public static void Init()
        {
            // Returns at once after the first call. The grouping cannot go stale, because every
            // state is a static field created before any static method of the class can run.
            if (_byCharacter != null) return;

            _byCharacter = new Dictionary<CharacterID, List<CharacterStates>>();
            // Walks the states in creation order, so each per-character list is sorted by number;
            // for G it starts None 0, Idle 1, Run 2 and reaches GilbertIdle at 7.
            foreach (CharacterStates state in _all)
            {
                foreach (CharacterID id in state._characters)
                {
                    List<CharacterStates> list;
                    // The first state seen for a character creates its list, and the chained
                    // assignment stores the new list in the map and in the local variable in one
                    // step.
                    if (!_byCharacter.TryGetValue(id, out list)) _byCharacter[id] = list = new List<CharacterStates>();
                    list.Add(state);
                }
            }
        }

        /// <summary>
        /// The values of the character's states, in the same order as GetTriggerNames.
        /// </summary>
        public static List<int> GetValues(CharacterID id)
        {
            // This method and GetTriggerNames both map the same internal list with ConvertAll, so
            // index i of one matches index i of the other. The caller gets a new list it can
            // change without touching the grouping.
            return GetStates(id).ConvertAll(s => s.value);
        }

        public static List<string> GetTriggerNames(CharacterID id)
        {
            return GetStates(id).ConvertAll(s => s.triggerName);
        }

        private static List<CharacterStates> GetStates(CharacterID id)
        {
            // Because Init runs lazily here, callers never need to run it first.
            Init();
            List<CharacterStates> list;
            // An ID with no states gets a fresh empty list rather than null, so the public methods
            // return empty lists instead of throwing.
            return _byCharacter.TryGetValue(id, out list) ? list : new List<CharacterStates>();
        }

        public override string ToString()
        {
            // Returns the Animator trigger rather than the field name, so GilbertIdle prints as
            // Idle.
            return triggerName;
        }
    }
}
