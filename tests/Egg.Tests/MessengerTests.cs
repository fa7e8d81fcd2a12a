/*
 * Checks the messenger's dispatch rules with listeners that write tags to one shared list, which
 * is compared in order at the end.
 */
using System;
using System.Collections.Generic;
using Egg.Messages;
using SollaVik;
using Xunit;

namespace Egg.Tests
{
    public class MessengerTests : EngineTest
    {
        private readonly List<string> calls = new List<string>();

        /// <summary>
        /// Each test starts with no scene listeners, so leftovers from other tests cannot add tags.
        /// </summary>
        public MessengerTests() { Messenger.ResetAllListeners(); }

        [Fact]
        public void DispatchReachesListenersOfTheExactTypeWithAMatchingFilter()
        {
            object owner = new object();
            Messenger.AddListener<NLevelLoaded>(m => calls.Add("loaded"));
            // A listener on the base Message type gets nothing, because dispatch matches the exact
            // type.
            Messenger.AddListener<Message>(m => calls.Add("base"));
            Messenger.AddListener<NLevelCompleted>(m => calls.Add("completed"), owner);

            Messenger.Dispatch(new NLevelLoaded());
            // A listener added with an owner hears only dispatches carrying that same object; a
            // different owner, or none, misses it.
            Messenger.Dispatch(new NLevelCompleted(), new object());
            Messenger.Dispatch(new NLevelCompleted());
            Messenger.Dispatch<NLevelCompleted>(new NLevelCompleted(), owner);

            Assert.Equal(new[] { "loaded", "completed" }, calls);
        }

        [Fact]
        public void PersistentListenersSurviveResetAllListeners()
        {
            Messenger.MessageDelegate<NLevelStarted> persistent = m => calls.Add("persistent");
            Messenger.AddPersistentListener(persistent);
            Messenger.AddListener<NLevelStarted>(m => calls.Add("scene"));

            // ResetAllListeners drops the scene listener but keeps the persistent one, which only
            // RemoveListener takes away.
            Messenger.ResetAllListeners();
            Messenger.Dispatch(new NLevelStarted());
            Messenger.RemoveListener(persistent);
            Messenger.Dispatch(new NLevelStarted());

            Assert.Equal(new[] { "persistent" }, calls);
        }

        [Fact]
        public void ListenersRemovedOrThrowingDuringDispatchDoNotStopTheOthers()
        {
            Messenger.MessageDelegate<NPoolFull> once = null;
            once = m => { calls.Add("once"); Messenger.RemoveListener(once); };
            Messenger.AddListener<NPoolFull>(m => calls.Add("first"));
            Messenger.AddListener(once);
            Messenger.AddListener<NPoolFull>(m => { throw new InvalidOperationException("listener fault"); });

            // The expected order puts once before first, so the listener added later is called
            // earlier. Neither the self-removal nor the throwing listener stops first from being
            // reached.
            Messenger.Dispatch(new NPoolFull());
            Messenger.Dispatch(new NPoolFull());

            Assert.Equal(new[] { "once", "first", "first" }, calls);
        }
    }
}
