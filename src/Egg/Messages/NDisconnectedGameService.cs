/*
 * Marker message without payload; its type alone is the signal sent.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NDisconnectedGameService : Message { 
	}
}
