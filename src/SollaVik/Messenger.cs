/*
 * Provides a static publish/subscribe hub keyed by the exact runtime type of a message. Each
 * listener is wrapped in an internal delegate that takes the message and the dispatch filter. A
 * lookup table maps the caller's delegate to that wrapper, which lets RemoveListener find it and
 * lets a repeated add be ignored. Non-persistent and persistent listeners are kept in separate
 * tables, and only the non-persistent ones are cleared by ResetAllListeners. Dispatch calls the
 * non-persistent listeners first, then the persistent ones.
 */
using System;
using System.Collections.Generic;

namespace SollaVik
{
    public class Messenger
    {
        public delegate void MessageDelegate<T>(T msg) where T : Message;

        /// <summary>
        /// Internal wrapper signature: it takes the base message and the filter passed to Dispatch,
        /// and decides itself whether to forward them.
        /// </summary>
        private delegate void MessageDelegate(Message msg, object filter);

        private static Dictionary<Type, List<MessageDelegate>> delegatesNonPersistent = new Dictionary<Type, List<MessageDelegate>>(); // clear on scene transitions.
        private static Dictionary<Type, List<MessageDelegate>> delegatesPersistent = new Dictionary<Type, List<MessageDelegate>>();    // keep on scene transitions.
        /// <summary>
        /// Maps each caller's delegate to its wrapper. Delegates compare equal when their target
        /// and method match, so adding the same handler again is detected.
        /// </summary>
        private static Dictionary<Delegate, MessageDelegate> delegateNonPersistentLookup = new Dictionary<Delegate, MessageDelegate>();
        private static Dictionary<Delegate, MessageDelegate> delegatePersistentLookup = new Dictionary<Delegate, MessageDelegate>();

        public static void AddListener<T>(MessageDelegate<T> del, object filter = null) where T : Message
        {
            // A delegate that is already registered as non-persistent is ignored, so adding it
            // twice does not make it fire twice.
            if (delegateNonPersistentLookup.ContainsKey(del))
                return;

            MessageDelegate bufDel;

            if (filter == null)
            {
                bufDel = (msg, fltr) =>
                {
                    // The cast holds because Dispatch only calls the wrappers stored under
                    // msg.GetType(), and that type is T.
                    del((T)msg);
                };
            }
            else
            {
                bufDel = (msg, fltr) =>
                {
                    // Filters are compared by reference. Two separately boxed equal values never
                    // match, and a dispatch with no filter skips every filtered listener.
                    if (fltr == filter)
                        del((T)msg);
                };
            }

            delegateNonPersistentLookup[del] = bufDel;

            List<MessageDelegate> list;
            if (delegatesNonPersistent.TryGetValue(typeof(T), out list))
            {
                list.Add(bufDel);
            }
            else
            {
                delegatesNonPersistent[typeof(T)] = new List<MessageDelegate>() { bufDel };
            }
        }

        public static void AddPersistentListener<T>(MessageDelegate<T> del, object filter = null) where T : Message
        {
            // The persistent lookup is separate, so the same delegate can be registered both
            // persistently and non-persistently.
            if (delegatePersistentLookup.ContainsKey(del))
                return;

            MessageDelegate bufDel;

            if (filter == null)
            {
                bufDel = (msg, fltr) =>
                {
                    del((T)msg);
                };
            }
            else
            {
                bufDel = (msg, fltr) =>
                {
                    if (fltr == filter)
                        del((T)msg);
                };
            }

            delegatePersistentLookup[del] = bufDel;

            List<MessageDelegate> list;
            if (delegatesPersistent.TryGetValue(typeof(T), out list))
            {
                list.Add(bufDel);
            }
            else
            {
                delegatesPersistent[typeof(T)] = new List<MessageDelegate>() { bufDel };
            }
        }

        /// <summary>
        /// Clears only the non-persistent tables, so persistent listeners stay in place.
        /// </summary>
        public static void ResetAllListeners()
        {
            delegatesNonPersistent.Clear();
            delegateNonPersistentLookup.Clear();
        }

        /// <summary>
        /// Checks both tables, so one call removes the delegate from both registrations if it is
        /// present in each.
        /// </summary>
        public static void RemoveListener<T>(MessageDelegate<T> del) where T : Message
        {
            MessageDelegate internalDelegate;
            if (delegateNonPersistentLookup.TryGetValue(del, out internalDelegate))
            {
                List<MessageDelegate> list;
                if (delegatesNonPersistent.TryGetValue(typeof(T), out list))
                {
                    list.Remove(internalDelegate);
                }

                delegateNonPersistentLookup.Remove(del);
            }

            if (delegatePersistentLookup.TryGetValue(del, out internalDelegate))
            {
                List<MessageDelegate> list;
                if (delegatesPersistent.TryGetValue(typeof(T), out list))
                {
                    list.Remove(internalDelegate);
                }

                delegatePersistentLookup.Remove(del);
            }
        }

        public static void Dispatch<T>(T msg, object filter = null) where T : Message
        {
            // The lookup uses the runtime type, not T. A listener registered for a base type does
            // not receive messages of a derived type.
            Dispatch((Message)msg, filter);
        }

        public static void Dispatch(Message msg, object filter = null)
        {
            List<MessageDelegate> list;
            if (delegatesNonPersistent.TryGetValue(msg.GetType(), out list))
            {
                // Runs from the end of the list to the start. A listener that removes itself does
                // not cause the next one to be skipped, and listeners added during dispatch are
                // not called this time. The newest listener runs first.
                for (int i = (list.Count - 1); i >= 0; --i)
                {
                    try
                    {
                        list[i](msg, filter);
                    }
                    catch (Exception e)
                    {
                        // An exception in one listener is logged and does not stop the remaining
                        // listeners from running.
                        D.LogError(e);
                    }
                }
            }

            if (delegatesPersistent.TryGetValue(msg.GetType(), out list))
            {
                for (int i = (list.Count - 1); i >= 0; --i)
                {
                    try
                    {
                        list[i](msg, filter);
                    }
                    catch (Exception e)
                    {
                        D.LogError(e);
                    }
                }
            }
        }
    }
}
