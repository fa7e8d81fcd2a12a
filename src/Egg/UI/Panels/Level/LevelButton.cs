/*
 * Drives one level button on the level-select map: its Animator state, three star balloons, a
 * secret balloon, a padlock and whether it can be tapped. Init reads the live save into
 * _currentSaveData and compares it with a per-level snapshot of what the menu last showed, kept in
 * the static _tempSaveData. SetStaticButtonStates sets resting poses from that comparison and
 * leaves every change to PlayAnimations, which fires the transitions and stores the live data as
 * the new snapshot. TryUnlock and UnlockComplete open the padlock on locked levels. Taps pass
 * through OnClickHandler, ClickAnimation and WaitOneFrame to the base click events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using SimpleJSON;

using SollaVik;

using Egg.Managers;
using Egg.Utils;
using Egg.Messages;
using Egg.UI.Buttons;
using Egg.Helpers;

namespace Egg.UI.Panels.Level
{
	[ RequireComponent( typeof( Animator )) ]
	public class LevelButton : BasicButton 
	{
		#region constants
		/// <summary>
		/// Trigger names on the button's own Animator, passed by string through SetButtonTrigger,
		/// so each must match a parameter in its controller.
		/// </summary>
		private const string TRIGGER_ANIM_ACTIVATE = "Activate";
		private const string TRIGGER_ANIM_COMPLETE = "Complete";
		private const string TRIGGER_ANIM_COMPLETE_DOWN = "CompleteDown";
		private const string TRIGGER_ANIM_START_ACTIVE = "StartActive";
		private const string TRIGGER_ANIM_START_COMPLETE = "StartComplete";
		private const string TRIGGER_ANIM_START_COMPLETE_DOWN = "StartCompleteDown";
		private const string TRIGGER_ANIM_START_DISABLED = "StartDisabled";
		private const string TRIGGER_ANIM_UNLOCK = "Unlock";
		private const string TRIGGER_ANIM_CLICKED = "Clicked";
		
		/// <summary>
		/// Parameter names on the balloon Animators; "Activate" has the same text as the button
		/// trigger above but goes to a different controller.
		/// </summary>
		private const string TRIGGER_BALLOON_ACTIVATE = "Activate";
		private const string BOOL_BALLOON_IS_FULL_STAR = "isFullStar";
		private const string TRIGGER_BALLOON_START_VISIBLE = "StartVisible";
		private const string TRIGGER_BALLOON_START_HIDDEN = "StartHidden";
		#endregion constants

		#region properties
		/// <summary>
		/// Added to the sorting order of child sprites and ManualSortingLayerOrder parts in
		/// Initialise, and of each padlock part in AddPadlock.
		/// </summary>
		public int sortingLayerOffset;
		public Animator balloon1;
        public Animator balloon2;
        public Animator balloon3;
        public Animator balloonSecret;
        public TextMeshPro balloonSecretLabel;
        public Spline splineToNext;
        public Animation PathToLevelAnimation;
		public GameObject padlockPrefab;
		/// <summary>
		/// Created by AddPadlock; ShowComplete, UnlockComplete and the locked branch of
		/// ClickAnimation expect it to exist.
		/// </summary>
		private Animator _padlock;
		private Animator _btnAnimator;
		private List<Animator> _balloons;
		private LevelData _levelData;
		/// <summary>
		/// Last trigger sent by SetButtonTrigger, kept so the same trigger is not sent twice in a
		/// row.
		/// </summary>
		private string _currentTrigger;
		/// <summary>
		/// Set only by AddPadlock and cleared when the padlock opens or a forced unlock hides it;
		/// while true, clicks report a locked tap.
		/// </summary>
		private bool _isLocked;
		/// <summary>
		/// Set when the star requirement differs from the snapshot; it stops PlayAnimations from
		/// activating the level, which the unlock sequence does instead.
		/// </summary>
		private bool _isNewlyUnlocked;
		private bool _hasNewBalloons;
		
		/// <summary>
		/// Live save values; the LevelSaveData defaults of -1 for time and stars read as unplayed
		/// and starless until Init fills them in.
		/// </summary>
		private LevelSaveData _currentSaveData = new LevelSaveData();
		/// <summary>
		/// Static, so every LevelButton shares it and it outlives any one button; each entry, keyed
		/// by levelID, is the state the menu last displayed for that level.
		/// </summary>
		private static Dictionary<string, LevelSaveData> _tempSaveData = new Dictionary<string, LevelSaveData>();
		#endregion properties

		#region messages
		private static readonly AMenuShowHiddenLevel _showHiddenMsg = new AMenuShowHiddenLevel();
		private static readonly AMenuClickLockedLevel _lockClickMsg = new AMenuClickLockedLevel();
		#endregion messages
		
		#region getters
		public int index { get { return levelData.index; } }
		public string levelID { get { return levelData.levelID; } }
		public string sceneID { get { return levelData.sceneID; } }
		public string title { get { return TextManager.GetLevelTitle( levelData.levelID ); } }
		public LevelData levelData { get { return _levelData; } }
		public bool isActiveLevel { get { return _currentSaveData.isActiveLevel; } }
		public bool isLocked { get { return _isLocked; } }
		public bool isNewlyUnlocked { get { return _isNewlyUnlocked; } }
		public bool hasNewBalloons { get { return _hasNewBalloons; } }
		#endregion getters
		
		#region init functions
		/// <summary>
		/// The _isInitialised guard makes this run once per instance, so the sorting offsets below
		/// are added only a single time.
		/// </summary>
		public override void Initialise()
		{
			if( _isInitialised )
				return;
				
			base.Initialise();

			target.localScale = Vector3.one;

        	// The true argument includes inactive children, so sprites switched on later still
        	// carry the offset.
        	SpriteRenderer[] backSprites = GetComponentsInChildren<SpriteRenderer>( true );
        	int length = backSprites.Length;
        	for( int i = 0; i < length; i++ )
        	{
        		SpriteRenderer rend = backSprites[i];
        		rend.sortingOrder += sortingLayerOffset;
			}

			// sort balloons back sheen
        	ManualSortingLayerOrder[] manualSorting = GetComponentsInChildren<ManualSortingLayerOrder>( true );
        	length = manualSorting.Length;
        	for( int i = 0; i < length; i++ )
        	{
        		manualSorting[i].sortingOrder += sortingLayerOffset;
			}

			Messenger.AddListener<NMenuDragToggle>( OnMenuDragToggle, null );
		}
		
		/// <summary>
		/// Builds the button's state for one menu load. isFirstLoad and isForcedUnlocked make the
		/// snapshot equal to the save so nothing animates; isTriggeringSecretLevels hides a gated
		/// level at zero scale for TryUnlock to reveal. Early returns on missing save data or an
		/// unmet gate leave this level's _tempSaveData entry unchanged.
		/// </summary>
		public void Init( LevelData levelData, bool isFirstLoad, bool isTriggeringSecretLevels, bool isForcedUnlocked )
		{
			_levelData = levelData;

			// Balloon order fixes which star each stands for: index i is full when numStars is at
			// least i+1.
			_balloons = new List<Animator>{ balloon1, balloon2, balloon3 };
			_btnAnimator = GetComponent<Animator>();
			_hasNewBalloons = false;

			balloonSecretLabel.text = levelData.baloonLetter;
			
			// A default snapshot (not activated, -1 time and stars) is used when the level was
			// never shown, so everything in the save counts as new.
			LevelSaveData tempSaveData = new LevelSaveData();
			if( _tempSaveData.ContainsKey( levelID ) )
			{
				tempSaveData = _tempSaveData[ levelID ];		// need to set initial static states based on the data the UI model was in from the last load...
			}

			gameObject.SetActive( true );

			// Without a save entry the button stays visible but disabled and the rest of its state
			// is not built.
			JSONNode data = SaveManager.GetLevelData( levelID );
			if( data == null )
			{
				SetEnabled( false );
				return;
			}

			_currentSaveData.isActivated = SaveManager.GetIsActivated( data );
			_currentSaveData.highscoreTime = SaveManager.GetHighscoreTime( data );
			_currentSaveData.numStars = SaveManager.GetNumStars( data );
			_currentSaveData.hasFoundSecret = SaveManager.GetHasFoundSecret( data );
			_currentSaveData.isActiveLevel = SaveManager.GetCurrentActiveLevel() == levelID;
			_currentSaveData.isRequiredLevelCompleted = SaveManager.GetIsRequiredLevelComplete( data );
			_currentSaveData.isRequiredStarsCompleted = SaveManager.GetIsRequiredStarsComplete( data );
			if( !_currentSaveData.isRequiredStarsCompleted )
			{
				_currentSaveData.isRequiredStarsCompleted = ( levelData.numRequiredStars > 0 && SaveManager.GetIsRequiredStarsComplete( data ) );
			}
			
			// On the first load and on a forced unlock nothing is treated as new, so the stored
			// snapshot copies the current save and no unlock or star animation plays.
			if( isFirstLoad || isForcedUnlocked )
			{
				tempSaveData.isActivated = _currentSaveData.isActivated;
				tempSaveData.highscoreTime = _currentSaveData.highscoreTime;
				tempSaveData.numStars = _currentSaveData.numStars;
				tempSaveData.hasFoundSecret = _currentSaveData.hasFoundSecret;
				tempSaveData.isActiveLevel = _currentSaveData.isActiveLevel;
				tempSaveData.isRequiredLevelCompleted = _currentSaveData.isRequiredLevelCompleted;
				tempSaveData.isRequiredStarsCompleted = _currentSaveData.isRequiredStarsCompleted;
			}

			// A non-empty requiredLevelToStart marks a gated level, which gets a padlock until its
			// star requirement is met.
			if( levelData.requiredLevelToStart != null && levelData.requiredLevelToStart != string.Empty )
			{
				if( isForcedUnlocked )
				{
					// A forced unlock acts only on a padlock left by an earlier Init of this
					// instance; without one the normal flow continues.
					if( _padlock != null )
					{
						_padlock.gameObject.SetActive( false );
						_isLocked = false;
						SetButtonTrigger( TRIGGER_ANIM_START_ACTIVE );
						SetEnabled( true );
					}
				}
				else
				{
					// Example: snapshot false and save true still adds the padlock, so TryUnlock
					// can show it opening.
					if( !_currentSaveData.isRequiredStarsCompleted || _currentSaveData.isRequiredStarsCompleted != tempSaveData.isRequiredStarsCompleted )
					{
						AddPadlock();
					}

					// hacky but needed for the ability to dynamically trigger the secret gift levels
					if( isTriggeringSecretLevels )
					{
						AddPadlock();
						// Both scales start at zero; TryUnlock reactivates the object and, with
						// ShowComplete, grows the button and padlock back to full size.
						transform.localScale = Vector3.zero;
						_padlock.transform.localScale = Vector3.zero;
						gameObject.SetActive( false );
						return;
					}
					else if( !_currentSaveData.isRequiredLevelCompleted )
					{
						gameObject.SetActive( false );
						return;
					}
				}
			}
			
			SetStaticButtonStates( tempSaveData );

			// An existing entry is swapped for the snapshot that was used; on every load the
			// enabled state follows it.
			_tempSaveData[ levelID ] = tempSaveData;
			if( _isLocked )
				SetEnabled( true );
			else
				SetEnabled( tempSaveData.isActivated );
		}

		/// <summary>
		/// Puts the animators straight into resting poses without transitions; anything that
		/// differs between snapshot and save is left unshown for PlayAnimations to animate.
		/// </summary>
		private void SetStaticButtonStates( LevelSaveData tempSaveData )
		{
			// no need to do any animations as the button has not been played yet

			if( !_currentSaveData.isActivated )
			{
				SetButtonTrigger( TRIGGER_ANIM_START_DISABLED );
				if( PathToLevelAnimation != null )
					PathToLevelAnimation.Play( "PathDots_StartHidden" );
			}
			else
			{
				if( PathToLevelAnimation != null )
					PathToLevelAnimation.Play( "PathDots_StartVisible" );

				if( _currentSaveData.isActiveLevel )
				{
					// The exception is an active level activated since the snapshot and not yet
					// played (time below 0); PlayAnimations gives it the Complete transition
					// instead.
					if( !( _currentSaveData.highscoreTime < 0 && tempSaveData.isActivated != _currentSaveData.isActivated ) )
					{
						SetButtonTrigger( TRIGGER_ANIM_START_COMPLETE );
					}
				}
				else
				{
					// The star requirement became met since the snapshot: no pose is set here and
					// the flag leaves activation to the unlock sequence.
					if( tempSaveData.isRequiredStarsCompleted != _currentSaveData.isRequiredStarsCompleted )
					{
						_isNewlyUnlocked = true;
					}
					else if( tempSaveData.isActivated || !_currentSaveData.isActivated )
					{
						if( tempSaveData.highscoreTime > 0 )
							SetButtonTrigger( TRIGGER_ANIM_START_COMPLETE_DOWN );
						else
							SetButtonTrigger( TRIGGER_ANIM_START_ACTIVE );
					}
				}
				
				int numBalloons = _balloons.Count;
				Animator balloon;
				for( int i = 0; i < numBalloons; i++ )
				{
					balloon = _balloons[i];
					// Example: snapshot 1 star and save 3 stars make balloon 0 old and balloons 1
					// and 2 new; numStars of -1 leaves every balloon empty.
					bool isTempStar = i+1 <= tempSaveData.numStars;
					bool isCurrentStar = i+1 <= _currentSaveData.numStars;
					bool isNewlyUnlocked = !isTempStar && isCurrentStar;
					if( isNewlyUnlocked )
						_hasNewBalloons = true;
					balloon.SetBool( BOOL_BALLOON_IS_FULL_STAR, isCurrentStar );
					// Old balloons show only if the snapshot had a time; new ones stay hidden
					// until PlayAnimations triggers them.
					if( !isNewlyUnlocked && tempSaveData.highscoreTime > 0 )
					{
						balloon.SetTrigger( TRIGGER_BALLOON_START_VISIBLE );
						StartCoroutine( SetRandomAnimationOffset( balloon ));
					}
				}

				if( _currentSaveData.hasFoundSecret )
				{
					balloonSecret.SetBool( BOOL_BALLOON_IS_FULL_STAR, true );
					// A secret found since the snapshot gets neither trigger here, so
					// PlayAnimations can reveal it.
					if( tempSaveData.hasFoundSecret )
						balloonSecret.SetTrigger( TRIGGER_BALLOON_START_VISIBLE );
				}
				else
					balloonSecret.SetTrigger( TRIGGER_BALLOON_START_HIDDEN );
			}
		}
		#endregion init functions
		
		#region api
		/// <summary>
		/// Plays the transitions from the stored snapshot to the live save, then makes the live
		/// data the snapshot, so a second call finds no differences. Does nothing if no snapshot
		/// was stored for this level.
		/// </summary>
		public void PlayAnimations()
		{
			if( _currentSaveData == null )
				return;

			LevelSaveData tempSaveData = new LevelSaveData();
			if( _tempSaveData.ContainsKey( levelID ) )
				tempSaveData = _tempSaveData[ levelID ];
			else
				return;
			
			// NOTE
			// only trigger animations here if there is a playable change
			// values will be the same as before if no animations are required
			
			if( !_currentSaveData.isActivated )
			{
				SetButtonTrigger( TRIGGER_ANIM_START_DISABLED );
				if( PathToLevelAnimation != null )
					PathToLevelAnimation.Play( "PathDots_StartHidden" );
			}
			else
			{
				if( _currentSaveData.isActiveLevel )
				{
					if( _currentSaveData.highscoreTime < 0 && tempSaveData.isActivated != _currentSaveData.isActivated )
					{
						SetButtonTrigger( TRIGGER_ANIM_COMPLETE );
						if( PathToLevelAnimation != null )
							PathToLevelAnimation.Play( "PathDots_Appear" );
					}
				}
				else
				{
					// Newly unlocked levels are activated by UnlockComplete, so they are skipped
					// here.
					if( !_isNewlyUnlocked && _currentSaveData.isActivated && !tempSaveData.isActivated )
					{
						SetButtonTrigger( TRIGGER_ANIM_ACTIVATE );
						if( PathToLevelAnimation != null )
							PathToLevelAnimation.Play( "PathDots_Appear" );
					}
				}
				
				int numBalloons = _balloons.Count;
				Animator balloon;
				for( int i = 0; i < numBalloons; i++ )
				{
					balloon = _balloons[i];
					bool isTempStar = i+1 <= tempSaveData.numStars;
					bool isCurrentStar = i+1 <= _currentSaveData.numStars;
					bool isNewBalloon = !isTempStar && isCurrentStar;
					// && binds tighter than ||, so a first recorded time (snapshot at or below 0,
					// save above 0) activates all three balloons; otherwise only newly earned
					// stars do. The isFullStar bool set in Init decides whether each looks full.
					if( isNewBalloon || tempSaveData.highscoreTime <= 0 && _currentSaveData.highscoreTime > 0 )
					{
						_hasNewBalloons = true;
						balloon.SetTrigger( TRIGGER_BALLOON_ACTIVATE );
						StartCoroutine( SetRandomAnimationOffset( balloon ));
					}
				}
				
				if( _currentSaveData.hasFoundSecret && !tempSaveData.hasFoundSecret )
				{
					_hasNewBalloons = true;
					balloonSecret.SetTrigger( TRIGGER_BALLOON_ACTIVATE );
				}
			}

			// Stores the live object itself, so later edits such as ToggleActiveLevel's
			// isActiveLevel also change the snapshot.
			_tempSaveData[ levelID ] = _currentSaveData;
			if( _isLocked )
				SetEnabled( true );
			else
				SetEnabled( _currentSaveData.isActivated );
		}
		
		/// <summary>
		/// Ignored while the button is hidden. A trigger is sent on a change or when forcing:
		/// leaving a level activated with time -1 plays Activate, leaving one with a time plays
		/// CompleteDown. isActiveLevel is recorded in every case.
		/// </summary>
		public void ToggleActiveLevel( bool isActive, bool isForcing = false )
		{
			if( !gameObject.activeSelf )
				return;
			
			if( isForcing || _currentSaveData.isActiveLevel != isActive )
			{
				if( isActive )
					SetButtonTrigger( TRIGGER_ANIM_COMPLETE );
				else if( _currentSaveData.isActivated && _currentSaveData.highscoreTime < 0 && !isActive )
					SetButtonTrigger( TRIGGER_ANIM_ACTIVATE );
				else
					SetButtonTrigger( TRIGGER_ANIM_COMPLETE_DOWN );
			}

			_currentSaveData.isActiveLevel = isActive;
		}

		/// <summary>
		/// Same trigger as becoming active; SetButtonTrigger drops it if Complete was the last one
		/// sent.
		/// </summary>
		public void SetJumpState()
		{
			SetButtonTrigger( TRIGGER_ANIM_COMPLETE );
		}

		/// <summary>
		/// Idle pose for the save state: not activated, activated but unplayed (time below 0), or
		/// played.
		/// </summary>
		public void ResetState()
		{
			if( !_currentSaveData.isActivated )
				SetButtonTrigger( TRIGGER_ANIM_START_DISABLED );
			else if( _currentSaveData.highscoreTime < 0 )
				SetButtonTrigger( TRIGGER_ANIM_ACTIVATE );
			else
				SetButtonTrigger( TRIGGER_ANIM_COMPLETE_DOWN );
		}
		
		/// <summary>
		/// Stays disabled while not activated in the stored snapshot, or before this level has a
		/// snapshot, whatever is passed in; a locked button takes the value, so a tap can say it is locked.
		/// </summary>
		public override void SetEnabled( bool isEnabled )
		{
			// Reads the snapshot rather than the save, so a level activated in the save but not
			// yet animated stays disabled until PlayAnimations or UnlockComplete records it.
			if( levelID != null && _tempSaveData.ContainsKey( levelID ) )
			{
				if( !_isLocked )
				{
					LevelSaveData tempSaveData = _tempSaveData[ levelID ];
					if( !tempSaveData.isActivated )
						isEnabled = false;
				}
			}
			else
				isEnabled = false;
			
			base.SetEnabled( isEnabled );
		}
		
		public void InvokeClick()
		{
			ClickAnimation();
		}
		
		/// <summary>
		/// Returns whether the star requirement is met. A visible locked button re-reads it from
		/// the save and schedules UnlockComplete, which does nothing if still unmet; a hidden
		/// secret level is shown and scaled in through ShowComplete.
		/// </summary>
		public bool TryUnlock( float delayToStart )
		{
			bool isUnlocked = false;
			
			if( gameObject.activeSelf )
			{
				if( _isLocked )
				{
					JSONNode data = SaveManager.GetLevelData( levelID );
					_currentSaveData.isRequiredStarsCompleted = ( levelData.numRequiredStars > 0 && SaveManager.GetIsRequiredStarsComplete( data ) );
					isUnlocked = _currentSaveData.isRequiredStarsCompleted;
					// Invoke finds the method by name, so this string must match UnlockComplete.
					Invoke( "UnlockComplete", delayToStart );
				}
			}
			else
			{
				isUnlocked = _currentSaveData.isRequiredStarsCompleted;
				gameObject.SetActive(true);
				
				SetButtonTrigger( TRIGGER_ANIM_START_DISABLED );
				transform.DOKill();
				// Grows from the zero scale set in Init to 0.6 over 0.1 seconds; DOKill first
				// stops any running tween on the transform.
				transform.DOScale(0.6f, 0.1f).SetDelay(delayToStart).SetEase(Ease.InQuad).OnComplete(ShowComplete);
			}

			// Makes sure a snapshot exists for SetEnabled and UnlockComplete to read.
			if( !_tempSaveData.ContainsKey( levelID ))
				_tempSaveData.Add( levelID, _currentSaveData );

			return isUnlocked;
		}
		#endregion api
		
		#region logic 
		/// <summary>
		/// Announces the revealed level, springs the button to full size then runs UnlockComplete,
		/// while the padlock grows from zero after 0.3 seconds.
		/// </summary>
		private void ShowComplete()
		{
			Messenger.Dispatch( _showHiddenMsg );
			transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic).OnComplete(UnlockComplete);
			_padlock.transform.DOScale(1f, 0.2f).SetDelay(0.3f).SetEase(Ease.OutExpo);
		}
		
		/// <summary>
		/// Marks the snapshot and the save activated so SetEnabled lets taps through, then plays
		/// Unlock after a 0.15 second tween.
		/// </summary>
		private void UnlockComplete()
		{
			if( _currentSaveData.isRequiredStarsCompleted )
			{
				if( PathToLevelAnimation != null )
					PathToLevelAnimation.Play( "PathDots_Appear" );

				_padlock.SetTrigger( "Open" );
				_isLocked = false;
				LevelSaveData tempSaveData = new LevelSaveData();
				if( _tempSaveData.ContainsKey( levelID ) )
					tempSaveData = _tempSaveData[ levelID ];
				tempSaveData.isActivated = true;
				_tempSaveData[ levelID ] = tempSaveData;
				
				JSONNode data = SaveManager.GetLevelData( levelID, true );
				SaveManager.SetIsActivated( data, true );
				SetEnabled( true );
				
				transform.DOScale( 1, 0.15f ).SetEase( Ease.Linear ).OnComplete( delegate
				{
					SetButtonTrigger( TRIGGER_ANIM_UNLOCK );
				});
			}
		}
		
		/// <summary>
		/// Fires the delayed click event and re-enables the button that OnClickHandler disabled.
		/// </summary>
		protected override void OnClickAnimationComplete()
		{
			OnClickDelayed( this );
			SetEnabled( true );
		}
		
		/// <summary>
		/// Runs one frame after ClickAnimation: a locked button announces the denied tap instead of
		/// playing its audio event, and OnClickDirect fires either way.
		/// </summary>
		protected override IEnumerator WaitOneFrame() 
		{
			yield return 0;
			
			if( _isLocked == true )
			{
				Messenger.Dispatch( _lockClickMsg );
			}
			else
			{
				if( audioEvent != null && audioEvent != string.Empty )
				{
					AudioManager.PlaySound( audioEvent );
				}
			}
			OnClickDirect( this );
		}
		
		/// <summary>
		/// Polls layer 0 each frame until the idle clip plays, then restarts it at a random
		/// normalized time from 0 to 1 so the balloons' loops are out of step.
		/// </summary>
		private IEnumerator SetRandomAnimationOffset( Animator anim ) 
		{
			// wait till the idle clip is playing, then set a random offset
			AnimatorClipInfo[] aci = anim.GetCurrentAnimatorClipInfo( 0 );
			AnimationClip clip = aci[ 0 ].clip;
			while( clip.name != "StarBalloon_Idle" )
			{
				yield return null;
				aci = anim.GetCurrentAnimatorClipInfo( 0 );
				clip = aci[ 0 ].clip;
			}
			if( clip != null )
			{
				anim.Play( clip.name, -1, UnityEngine.Random.value );
			}
		}
		#endregion logic 

		#region utils
		/// <summary>
		/// Example: two ResetState calls in a row send Activate only once.
		/// </summary>
		private void SetButtonTrigger( string trigger )
		{
			if( _currentTrigger == trigger )
			{
				return;
			}
			_currentTrigger = trigger;
			_btnAnimator.SetTrigger( trigger );
		}
		
		/// <summary>
		/// Both branches use a 0.4 second scale tween as a timer for OnClickAnimationComplete;
		/// SetUpdate(true) runs it on unscaled time, so it finishes even when Time.timeScale is 0.
		/// </summary>
		private void ClickAnimation()
		{
			if( _isLocked )
			{
				_padlock.SetTrigger( "Denied" );
				transform.DOKill();
				transform.DOScale( Vector3.one, 0.4f ).SetEase( Ease.Linear ).SetUpdate( true ).OnComplete( OnClickAnimationComplete );
			}
			else
			{
				SetButtonTrigger( TRIGGER_ANIM_CLICKED );
				transform.DOKill();
				transform.DOScale( Vector3.one, 0.4f ).SetEase( Ease.OutElastic ).SetUpdate( true ).OnComplete( OnClickAnimationComplete );
			}
			StartCoroutine( WaitOneFrame() );
		}
		
		/// <summary>
		/// Returns early if a padlock exists, so repeated Init calls keep one padlock.
		/// </summary>
		private void AddPadlock()
		{
			if( _padlock != null )
				return;
			
			_isLocked = true;
			_padlock = Instantiate( padlockPrefab ).GetComponent<Animator>();
			_padlock.transform.SetParent( transform );
			_padlock.transform.localScale = Vector3.one;
			_padlock.transform.localEulerAngles = Vector3.zero;
			_padlock.transform.localPosition = new Vector3( 0, 0.65f, 0 );
			_padlock.SetTrigger( "Reset" );
			ManualSortingLayerOrder[] manualSorting = _padlock.GetComponentsInChildren<ManualSortingLayerOrder>( true );
        	for( int i = 0, length = manualSorting.Length; i < length; i++ )
        	{
        		manualSorting[ i ].sortingOrder += sortingLayerOffset;
				manualSorting[ i ].ForceUpdate();
			}
			
			TextMeshPro txtStars = _padlock.GetComponentInChildren<TextMeshPro>();
			// Shows SaveManager.numUniqueLevelStars over the requirement, e.g. 12 and 20 give
			// "12/20".
			txtStars.text = SaveManager.numUniqueLevelStars + "/" + levelData.numRequiredStars;
		}
		#endregion utils
		
		#region handlers
		/// <summary>
		/// Disabling first ignores repeated taps until OnClickAnimationComplete enables the button
		/// again.
		/// </summary>
		protected override void OnClickHandler()
		{
			if( !_isEnabled )
				return;
			
			SetEnabled( false );
			ClickAnimation();
		}

		private void OnMenuDragToggle( NMenuDragToggle msg )
		{
			// Re-enabling after a drag still passes through the snapshot rules in SetEnabled.
			SetEnabled(!msg.isDragging);
		}
		#endregion handlers
		
		/// <summary>
		/// Per-level snapshot of save values; highscoreTime below 0 reads as never finished and
		/// numStars of -1 as no stars.
		/// </summary>
		private class LevelSaveData
		{
			public bool isActivated;
			public float highscoreTime = -1;
			public int numStars = -1;
			public bool hasFoundSecret;
			public bool isActiveLevel;
			public bool isRequiredLevelCompleted;
			public bool isRequiredStarsCompleted;
			
			public override string ToString()
			{
				return "LevelData :: isActivated = " + isActivated + "; highscoreTime = " + highscoreTime + "; numStars = " + numStars + "; hasFoundSecret = " + hasFoundSecret  + "; isActiveLevel = " + isActiveLevel + "; isRequiredLevelCompleted = " + isRequiredLevelCompleted  + "; isRequiredStarsCompleted = " + isRequiredStarsCompleted;
			}
		}
	}
}
