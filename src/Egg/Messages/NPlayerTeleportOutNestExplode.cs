/*
 * Field-less Message subclass carrying no data beyond its own type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NPlayerTeleportOutNestExplode : Message { 
	}
}
