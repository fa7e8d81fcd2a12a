/*
 * Message type with no payload at all; only the type itself is informative.
 */
using SollaVik;
namespace Egg.Messages {
	public class AMenuShowHiddenLevel : Message { 
	}
}
