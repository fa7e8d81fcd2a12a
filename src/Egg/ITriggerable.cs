namespace Egg
{
    /// <summary>
    /// A level object that waits for a trigger (such as TriggerByPlayerDistance) before it acts.
    /// </summary>
    public interface ITriggerable
    {
        void ActivateTrigger();
    }
}
