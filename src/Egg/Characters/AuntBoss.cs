using System;
using System.Collections.Generic;
using Egg.Characters.Objects;
using Egg.Characters.Player;
using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg.Characters
{
    /// <summary>
    /// The aunt, the last boss. Once the intro enables her she plays the attack sequence of her
    /// current face damage over and over: egg volleys, homing eggs and rainbow eggs from her
    /// muzzles. Eggs the player knocks back into her call Kill, which is a hit: the first glassHits
    /// crack her glass, each later one hurts her face and starts the next sequence, and the hit
    /// after the last sequence kills her into the outro. The player's death restarts the fight.
    /// </summary>
    public class AuntBoss : Enemy
    {
        public enum AttackType { Egg, Homing, Rainbow }

        [Serializable]
        public class Attack
        {
            public AttackType type;
            [Tooltip("Eggs in the volley, fanned out around the aim at the player")]
            public int count = 1;
            [Tooltip("Degrees between the eggs of a volley")]
            public float spread = 15f;
            [Tooltip("Seconds until the next attack")]
            public float wait = 1f;
        }

        [Serializable]
        public class AttackSequence
        {
            public Attack[] attacks = new Attack[0];
        }

        public static AuntBoss Instance;

        [Header("Aunt")]
        public int glassHits = 3;
        [Tooltip("One per face hit she can take; the next hit kills her")]
        public AttackSequence[] sequences = new AttackSequence[0];
        public float startDelay = 1f;
        public Transform[] muzzles = new Transform[0];
        public AuntEggBullet eggPrefab;
        public AuntEggHomingBullet homingPrefab;
        public RainbowEggBullet rainbowPrefab;
        public AuntBossIntroController intro;
        public AuntBossOutroController outro;

        private int _glassDamage;
        private int _faceDamage;
        private int _attackIndex;
        private int _muzzleIndex;
        private float _nextAttackTime;
        private bool _isFighting;
        private bool _areLivesShown;

        private readonly Dictionary<Bullet, Stack<Bullet>> _pools = new Dictionary<Bullet, Stack<Bullet>>();
        private readonly List<Bullet> _liveBullets = new List<Bullet>();

        private AAuntGetHit _getHitMsg = new AAuntGetHit();
        private AAuntGlassBreak _glassBreakMsg = new AAuntGlassBreak();
        private AAuntFaceBreak _faceBreakMsg = new AAuntFaceBreak();
        private AAuntStateChanged _stateChangedMsg = new AAuntStateChanged();
        private AAuntSequenceChanged _sequenceChangedMsg = new AAuntSequenceChanged();
        private AAuntDeath _deathMsg = new AAuntDeath();
        private static AAuntBulletFire _bulletFireMsg = new AAuntBulletFire();
        private static CBossLivesShowUI _showLivesMsg = new CBossLivesShowUI();
        private static CBossLivesUpdateUI _updateLivesMsg = new CBossLivesUpdateUI();

        public int GetFaceDamage { get { return _faceDamage; } }

        public int GetGlassDamage { get { return _glassDamage; } }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            _getHitMsg.aunt = _glassBreakMsg.aunt = _faceBreakMsg.aunt = gameObject;
            _stateChangedMsg.aunt = _sequenceChangedMsg.aunt = _deathMsg.aunt = gameObject;
        }

        public override void InitListeners()
        {
            base.InitListeners();
            Messenger.AddListener<CRestoreStartPositions>(OnPlayerRespawn);
        }

        public override void Initialise()
        {
            base.Initialise();
            if (intro == null) intro = FindObjectOfType<AuntBossIntroController>();
            if (outro == null) outro = FindObjectOfType<AuntBossOutroController>();
            ResetFight();
        }

        /// <summary>
        /// The intro enables her once she has flown in: her first frame starts the fight, later
        /// ones fire the attacks on time. She stays where the intro put her.
        /// </summary>
        protected override void Update()
        {
            if (!_isInitialised || _isDead) return;

            if (!_isFighting)
            {
                _isFighting = true;
                _nextAttackTime = Time.time + startDelay;
                ShowLives();
                Messenger.Dispatch(_stateChangedMsg);
            }

            if (Time.time >= _nextAttackTime && _faceDamage < sequences.Length) NextAttack();
        }

        /// <summary>
        /// A hit. Only counts while she fights.
        /// </summary>
        public override void Kill()
        {
            if (_isDead || !_isFighting) return;

            if (_glassDamage < glassHits)
            {
                _glassDamage++;
                Messenger.Dispatch(_getHitMsg);
                Messenger.Dispatch(_glassBreakMsg);
                _animator.SetTrigger("GetHit");
                return;
            }

            _faceDamage++;
            Messenger.Dispatch(_getHitMsg);
            Messenger.Dispatch(_faceBreakMsg);
            UpdateLives();

            if (_faceDamage >= sequences.Length)
            {
                Die();
                return;
            }

            _animator.SetTrigger("GetHit");
            _attackIndex = 0;
            Messenger.Dispatch(_stateChangedMsg);
        }

        public override void Respawn(bool resetAnimator)
        {
            base.Respawn(resetAnimator);
            ResetFight();
        }

        private void ResetFight()
        {
            RecycleBullets();
            _glassDamage = 0;
            _faceDamage = 0;
            _attackIndex = 0;
            _isFighting = false;
            UpdateLives();
        }

        private void Die()
        {
            RecycleBullets();
            Messenger.Dispatch(_deathMsg);
            base.Kill();
            _animator.SetTrigger(CharacterStates.Death.triggerName);
            if (outro != null) outro.BeginOutro();
        }

        /// <summary>
        /// The player died during the fight: the intro rebuilds it, which respawns her too.
        /// </summary>
        private void OnPlayerRespawn(CRestoreStartPositions msg)
        {
            if (_isFighting && !_isDead && intro != null) intro.OnRespawn();
        }

        private void NextAttack()
        {
            Attack[] attacks = sequences[_faceDamage].attacks;
            if (attacks.Length == 0) return;
            if (_attackIndex >= attacks.Length)
            {
                _attackIndex = 0;
                Messenger.Dispatch(_sequenceChangedMsg);
            }

            Attack attack = attacks[_attackIndex++];
            _nextAttackTime = Time.time + attack.wait;
            Fire(attack);
        }

        private void Fire(Attack attack)
        {
            Transform muzzle = muzzles.Length > 0 ? muzzles[_muzzleIndex++ % muzzles.Length] : transform;
            Bullet prefab = attack.type == AttackType.Homing ? homingPrefab : attack.type == AttackType.Rainbow ? (Bullet)rainbowPrefab : eggPrefab;
            if (prefab == null) return;

            Vector2 toPlayer = PlayerController.instance != null ? (Vector2)(PlayerController.instance.transform.position - muzzle.position) : Vector2.down;
            float aim = Mathf.Atan2(toPlayer.y, toPlayer.x) * Mathf.Rad2Deg;

            // A volley of 3 with spread 15 flies at aim - 15, aim and aim + 15.
            for (int i = 0; i < attack.count; i++)
            {
                float angle = aim + (i - (attack.count - 1) * 0.5f) * attack.spread;
                Spawn(prefab, muzzle.position, Quaternion.Euler(0f, 0f, angle));
            }

            _bulletFireMsg.muzzle = muzzle.gameObject;
            Messenger.Dispatch(_bulletFireMsg);
        }

        /// <summary>
        /// Bullets are pooled per prefab; a despawned one is hidden and reused for the next shot.
        /// </summary>
        private void Spawn(Bullet prefab, Vector3 position, Quaternion rotation)
        {
            Stack<Bullet> pool = GetPool(prefab);
            Bullet bullet;
            if (pool.Count > 0)
            {
                bullet = pool.Pop();
                bullet.transform.position = position;
                bullet.transform.rotation = rotation;
            }
            else
            {
                bullet = Instantiate(prefab, position, rotation);
            }
            bullet.gameObject.SetActive(true);

            bullet.OnDespawn = b => Recycle(prefab, b);
            _liveBullets.Add(bullet);
            bullet.Begin();
        }

        private void Recycle(Bullet prefab, Bullet bullet)
        {
            _liveBullets.Remove(bullet);
            bullet.gameObject.SetActive(false);
            GetPool(prefab).Push(bullet);
        }

        private void RecycleBullets()
        {
            foreach (Bullet bullet in _liveBullets.ToArray()) bullet.Despawn();
        }

        private Stack<Bullet> GetPool(Bullet prefab)
        {
            Stack<Bullet> pool;
            if (!_pools.TryGetValue(prefab, out pool)) _pools[prefab] = pool = new Stack<Bullet>();
            return pool;
        }

        /// <summary>
        /// Her face lives in the boss hearts: shown once, then updated (full again on a restart).
        /// </summary>
        private void ShowLives()
        {
            if (_areLivesShown) return;
            _areLivesShown = true;
            _showLivesMsg.totalNumLives = sequences.Length;
            Messenger.Dispatch(_showLivesMsg);
        }

        private void UpdateLives()
        {
            if (!_areLivesShown) return;
            _updateLivesMsg.numLives = sequences.Length - _faceDamage;
            _updateLivesMsg.totalNumLives = sequences.Length;
            Messenger.Dispatch(_updateLivesMsg);
        }
    }
}
