/*
 * Marker message with no fields; its type alone signals the event.
 */
using UnityEngine;
using SollaVik;
using Egg.Characters;

namespace Egg.Messages {
	public class NPlayerSticking : Message { 
	}
}
