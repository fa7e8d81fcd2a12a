/*
 * Applies the inspector-set sorting layer name and order to one renderer on the same GameObject.
 * Awake finds the candidate renderers once and then writes the values. ForceUpdate rewrites them
 * using that cached lookup, so changes to the public fields at runtime take effect only after it
 * is called.
 */
namespace Egg.Helpers
{
	using System;
	using UnityEngine;

	[Serializable]
	public class ManualSortingLayerOrder : MonoBehaviour
	{
		[SerializeField]
		public string sortingLayer;
		[SerializeField]
		public int sortingOrder;

		private SkinnedMeshRenderer _skinnedRenderer;
		private LineRenderer _lineRenderer;
		private MeshRenderer _meshRenderer;
		private ParticleSystemRenderer _particleSystemRenderer;
		private bool _isTargetFound;
		private string[] _sortingLayerNames;

		private void Awake()
		{
			GetTarget();
			SetOrder();
		}

		public void ForceUpdate()
		{
			SetOrder();
		}

		private void GetTarget()
		{
			if (_isTargetFound)
			{
				return;
			}

			_isTargetFound = true;

			if (_skinnedRenderer == null)
			{
				_skinnedRenderer = GetComponent<SkinnedMeshRenderer>();
			}

			if (_lineRenderer == null)
			{
				_lineRenderer = GetComponent<LineRenderer>();
			}

			if (_meshRenderer == null)
			{
				_meshRenderer = GetComponent<MeshRenderer>();
			}

			if (_particleSystemRenderer == null)
			{
				ParticleSystem particles = GetComponent<ParticleSystem>();

				if (particles != null)
				{
					_particleSystemRenderer = particles.GetComponent<Renderer>().GetComponent<ParticleSystemRenderer>();
				}
			}
		}

		private void SetOrder()
		{
			// An empty layer name skips the update, so the renderer keeps whatever layer and order
			// it already had.
			if (sortingLayer == string.Empty)
			{
				return;
			}

			Renderer target = null;

			// Only the first renderer found gets the values, in the order skinned, line, mesh,
			// particle, and any others on the object keep theirs.
			if (_skinnedRenderer != null)
			{
				target = _skinnedRenderer;
			}
			else if (_lineRenderer != null)
			{
				target = _lineRenderer;
			}
			else if (_meshRenderer != null)
			{
				target = _meshRenderer;
			}
			else if (_particleSystemRenderer != null)
			{
				target = _particleSystemRenderer;
			}

			if (target != null)
			{
				target.sortingLayerName = sortingLayer;
				target.sortingOrder = sortingOrder;
			}
		}
	}
}
