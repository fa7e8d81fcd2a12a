using Egg.Messages;
using SollaVik;

namespace Egg
{
    /// <summary>
    /// The level's hidden super secret. Picking it sends NSuperSecretPickup at once (the save marks
    /// the level's secret as found, and it plays its own sound); it is not a coin, so it neither
    /// counts, registers nor sends coin messages.
    /// </summary>
    public class SuperSecretPickup : Pickup
    {
        private static NSuperSecretPickup _secretMsg = new NSuperSecretPickup();

        private bool _isFound;

        /// <summary>
        /// Pickup calls this on touch and again as each piece lands; only the touch counts.
        /// </summary>
        protected override void DispatchPickup()
        {
            if (_isFound) return;
            _isFound = true;
            Messenger.Dispatch(_secretMsg);
        }

        public override void Respawn()
        {
            base.Respawn();
            _isFound = false;
        }

        // The secret's sound comes with NSuperSecretPickup.
        protected override void DispatchAudioPickup() { }

        protected override void DispatchRemove() { }

        protected override void RegisterElement() { }
    }
}
