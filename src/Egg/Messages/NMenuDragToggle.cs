/*
 * Message with one bool, isDragging, so drag start and end share a type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NMenuDragToggle : Message { 
		public bool isDragging;
	}
}
