/// <summary>
/// The one name every file logs through: Egg.Logging.DebugLogger.
/// </summary>
public class D : Egg.Logging.DebugLogger
{
}
