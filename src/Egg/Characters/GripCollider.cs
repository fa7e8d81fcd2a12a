/*
 * Empty component that only ensures a BoxCollider2D exists on its object.
 */
using UnityEngine;
using Egg.Messages;
using SollaVik;

namespace Egg.Characters {
	[RequireComponent(typeof(BoxCollider2D))]
	public class GripCollider : MonoBehaviour
	{

	}
}
