/*
 * Marker message with no fields; its type is the whole signal.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NSuperSecretPickup : Message { 
	}
}
