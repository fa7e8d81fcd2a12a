/*
 * Message describing a puke particle collision: type, particle system, position, velocity, normal
 * and collider.
 */
using UnityEngine;
using SollaVik;
using Egg.Puke;

namespace Egg.Messages {
	public class NPukeCollision : Message { 
		public PukeType pukeType;
		public ParticleSystem system;
		public Vector2 position;
		public Vector2 velocity;
		public Vector2 normal;
		public Collider2D collider;
	}
}
