/*
 * Base behaviour for objects that can be killed and respawned. Awake records the transform, and
 * Respawn restores it, reactivates the object and reverses the kill-time toggling of linked
 * objects. Kill flips two lists of linked objects, raises a UnityEvent, and then leaves the object
 * active or disables it at once or after a delay. Enable and Disable broadcast shared static
 * messages naming the entity. The reference utilities remap linked transforms from one hierarchy
 * onto a matching one by rebuilding each child's name path.
 */
using System.Collections;
using System.Collections.Generic;
using Utils;
using UnityEngine;
using SollaVik;
using Egg.Messages;
using Egg.Utils;
using UnityEngine.Events;

namespace Egg
{
	public class Entity : ExposedBehaviour, IRespawnable
	{
		#region Members

		/// <summary>
		/// Static scratch values used by GetNewTransform while it builds a path, shared by all
		/// entities.
		/// </summary>
		static string path;
		static Transform parent;

		static Animator newAnim;

		/// <summary>
		/// When false, Kill marks the entity dead but leaves its object active.
		/// </summary>
		public bool disableOnKill = true;
		
		protected Vector3 awakePosition;
		protected Quaternion awakeRotation;
		protected Vector3 awakeScale;

		protected static NEntityEnabled enabledMessage = new NEntityEnabled();
		protected static NEntityDisabled disabledMessage = new NEntityDisabled();

		public Transform[] activateOnKillObjects;
		public Transform[] deactivateOnKillObjects;

		[ShowIf("disableOnKill")]
		public float killDisableTimer;

		/// <summary>
		/// Guards Kill against running twice and is cleared by Respawn.
		/// </summary>
		protected bool _isDead;

		public UnityEvent OnEntityKill;
		
		#endregion

		#region Properties

		public bool IsDead
		{
			get { return _isDead; }
		}
		#endregion

		#region Initialization

		protected virtual void Awake ()
		{
			awakePosition = transform.position;
			awakeRotation = transform.rotation;
			awakeScale = transform.localScale;
			_isDead = false;
		}

		/// <summary>
		/// Makes the current transform the respawn point, replacing what Awake recorded.
		/// </summary>
		public virtual void ResetStartPosition()
		{
			awakePosition = transform.position;
			awakeRotation = transform.rotation;
			awakeScale = transform.localScale;
		}
		#endregion

		#region Public methods

		[Button(ButtonAttribute.Mode.PlayOnly)]
		public virtual void Respawn()
		{
			// Cancels a pending KillRoutine so a delayed Disable cannot hide the respawned object.
			// It also stops every other coroutine on this behaviour.
			StopAllCoroutines();

			foreach (Transform t in activateOnKillObjects)
			{
				t.gameObject.SetActive(false);
			}
			foreach (Transform t in deactivateOnKillObjects)
			{
				t.gameObject.SetActive(true);
			}

			// Enable puts the transform back at the recorded values and reactivates the object.
			Enable();
			_isDead = false;
		}

		[Button(ButtonAttribute.Mode.PlayOnly)]
		public virtual void Kill()
		{
			if (_isDead) return;

			foreach (Transform t in activateOnKillObjects)
			{
				t.gameObject.SetActive(true);
			}
			foreach (Transform t in deactivateOnKillObjects)
			{
				t.gameObject.SetActive(false);
			}

			// Listeners run before _isDead is set, so IsDead still reads false inside them.
			OnEntityKill.Invoke();

			_isDead = true;
			if (!disableOnKill) return;

			if (killDisableTimer > 0)
			{
				StartCoroutine(KillRoutine());
			}
			else
			{
				Disable();
			}
		}

		public void ActivateDelayed(float time)
		{
			// The coroutine runs on the CoroutineHelper singleton, so it can be started while this
			// object is inactive and is not cancelled by Respawn's StopAllCoroutines.
			MonoSingleton<CoroutineHelper>.instance.StartCoroutine(SetActiveDelayedRoutine(time, true));
		}

		public void DeactivateDelayed(float time)
		{
			MonoSingleton<CoroutineHelper>.instance.StartCoroutine(SetActiveDelayedRoutine(time, false));
		}

		IEnumerator SetActiveDelayedRoutine(float time, bool state)
		{
			yield return new WaitForSeconds(time);
			gameObject.SetActive(state);
		}

		#endregion

		#region Private methods

		IEnumerator KillRoutine()
		{
			yield return new WaitForSeconds(killDisableTimer);
			Disable();
		}

		protected virtual void Enable()
		{
			transform.position = awakePosition;
			transform.rotation = awakeRotation;
			transform.localScale = awakeScale;

			gameObject.SetActive(true);
			// The messages are static and shared, so each dispatch names its entity.
			enabledMessage.entity = this;
			// Dispatched after activation, so listeners see an active object.
			Messenger.Dispatch(enabledMessage);
		}

		protected virtual void Disable()
		{
			// Dispatched before deactivation, while the object is still active.
			disabledMessage.entity = this;
			Messenger.Dispatch(disabledMessage);
			gameObject.SetActive(false);
		}

		protected virtual void Destroy()
		{
			// This call resolves to Unity's static Object.Destroy, because the argument does not
			// fit the parameterless method.
			Destroy(gameObject);
		}
		#endregion

		#region REFERENCE UTILS
		/// <summary>
		/// Both arrays are rebuilt entry by entry. Entries outside oldTarget are kept, nulls stay
		/// null, and entries with no counterpart under newTarget become null.
		/// </summary>
		public virtual void UpdateReferenceObjects(Transform newTarget, Transform oldTarget)
		{
			int length = activateOnKillObjects.Length;
			Transform[] newactivateOnKillObjects = new Transform[length];

			for (int i = 0; i < length; i++)
			{
				Transform t = activateOnKillObjects[i];
				newactivateOnKillObjects[i] = GetNewTransform(newTarget, oldTarget, t);
			}

			activateOnKillObjects = newactivateOnKillObjects;

			length = deactivateOnKillObjects.Length;
			Transform[] newdeactivateOnKillObjects = new Transform[length];

			for (int i = 0; i < length; i++)
			{
				Transform t = deactivateOnKillObjects[i];
				newdeactivateOnKillObjects[i] = GetNewTransform(newTarget, oldTarget, t);
			}

			deactivateOnKillObjects = newdeactivateOnKillObjects;
		}

		protected static T GetNewTransform<T>(Transform newTarget, Transform oldTarget, T oldComponent) where T : Component
		{
			if (oldComponent == null) return null;

			// Components outside oldTarget's hierarchy are returned as they are.
			if (!oldComponent.transform.IsChildOf(oldTarget)) return oldComponent;

			Transform newTransform = GetNewTransform(newTarget, oldTarget, oldComponent.transform);
			return newTransform == null ? null : newTransform.GetComponent<T>();
		}

		protected static Transform GetNewTransform(Transform newTarget, Transform oldTarget, Transform oldTransform)
		{
			if (oldTransform == null) return null;

			// IsChildOf is also true for oldTarget itself, which is why that case is checked next.
			if (!oldTransform.IsChildOf(oldTarget)) return oldTransform;
			if (oldTransform == oldTarget) return newTarget;

			path = string.Empty;
			parent = oldTransform.parent;

			// Worked example: for Root/Arm/Hand with oldTarget Root, the loop adds "Arm/" and
			// stops at Root, so "Arm/Hand" is looked up under newTarget.
			while (parent != oldTarget)
			{
				path = parent.name + "/" + path;
				parent = parent.parent;
			}

			return newTarget.FindChild(path + oldTransform.name);
		}

		#endregion
	}
}
