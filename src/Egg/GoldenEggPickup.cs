using Egg.Messages;
using SollaVik;

namespace Egg
{
    /// <summary>
    /// A golden egg in the level: picked like a coin, but each of its pieces fills the golden egg
    /// eggIndex in the game UI, and a respawn empties that egg again. It counts as an Egg for the
    /// completionist stats.
    /// </summary>
    public class GoldenEggPickup : Pickup
    {
        public int eggIndex;

        private static NGoldenEggPiecePickup _pieceMsg = new NGoldenEggPiecePickup();
        private static AGoldenEggPickup _audioMsg = new AGoldenEggPickup();
        private static NGoldenEggRemove _removeMsg = new NGoldenEggRemove();

        protected override void DispatchPickup()
        {
            _pieceMsg.eggIndex = eggIndex;
            _pieceMsg.isFirstPiece = !_isFirstPieceAnimComplete;
            Messenger.Dispatch(_pieceMsg);
        }

        protected override void DispatchAudioPickup()
        {
            _audioMsg.target = transform;
            Messenger.Dispatch(_audioMsg);
        }

        protected override void DispatchRemove()
        {
            if (!_isFirstPieceAnimComplete) return;
            _removeMsg.eggIndex = eggIndex;
            Messenger.Dispatch(_removeMsg);
        }

        protected override void RegisterElement()
        {
            _registerMsg.type = Managers.CompletionistTypes.Egg;
            Messenger.Dispatch(_registerMsg);
        }
    }
}
