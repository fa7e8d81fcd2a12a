/*
 * Marker message with no fields; its type alone is the whole signal.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CClearedWorldPuke : Message { 
	}
}
