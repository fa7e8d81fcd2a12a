/*
 * Holds the sawblade Animator, which PunkerGuy reads from its animator's object and triggers.
 */
using UnityEngine;

namespace Egg.Characters.Punker
{
    public class PunkerGuyAnimator : MonoBehaviour
	{
		public Animator sawblade;
	} 
}
