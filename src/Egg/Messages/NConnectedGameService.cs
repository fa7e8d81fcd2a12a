/*
 * Marker message with no fields; only its type carries meaning.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NConnectedGameService : Message { 
	}
}
