/*
 * Marker message with no fields; no camera position is carried along.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NCameraMoved : Message { 
	}
}
