using Egg.Messages;
using Egg.Puke;
using SollaVik;
using UnityEngine;

namespace Egg.Characters
{
    /// <summary>
    /// An enemy that carries a new ability. Beaten like any enemy (the player lands on it), it hands
    /// the player the puke type pukeTypeTarget for pukeDuration seconds (CTriggerNewPlayerAbility):
    /// the player flies into its egg, which cracks open when the player rises out of it.
    /// </summary>
    public class AbilityEnemy : Enemy
    {
        public PukeType pukeTypeTarget = PukeType.Rocket;
        public float pukeDuration = 5f;
        [Tooltip("Restart the countdown at pukeDuration; otherwise the paused countdown resumes")]
        public bool isResettingGameTimer = true;

        private static CTriggerNewPlayerAbility _abilityMsg = new CTriggerNewPlayerAbility();

        private bool _isGivingAbility;

        public override void InitListeners()
        {
            base.InitListeners();
            Messenger.AddListener<CTriggerAbilityEggCrack>(OnEggCrack);
        }

        protected override void OnTriggerEnter2D(Collider2D other)
        {
            bool wasDead = _isDead;
            base.OnTriggerEnter2D(other);
            if (wasDead || !_isDead) return;

            _isGivingAbility = true;
            _abilityMsg.abilityEnemy = this;
            Messenger.Dispatch(_abilityMsg);
        }

        public override void Respawn(bool resetAnimator)
        {
            base.Respawn(resetAnimator);
            _isGivingAbility = false;
        }

        /// <summary>
        /// The crack clip raises AbilityEggCrackOpenTop for its sound.
        /// </summary>
        private void OnEggCrack(CTriggerAbilityEggCrack msg)
        {
            if (!_isGivingAbility) return;
            _isGivingAbility = false;
            _animator.SetTrigger("Crack");
        }
    }
}
