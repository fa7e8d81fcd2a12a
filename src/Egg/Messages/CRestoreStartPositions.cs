/*
 * Empty Message subclass; it carries no positions, only its own type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CRestoreStartPositions : Message { 
	}
}
