/*
 * Marker message with no payload; no pool reference is carried.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NPoolFull : Message { 
	}
}
