namespace SollaVik
{
    /// <summary>
    /// Lets static classes run coroutines; MonoSingleton creates it the first time it is asked for.
    /// </summary>
    public class CoroutineHelper : MonoSingleton<CoroutineHelper>
    {
    }
}
