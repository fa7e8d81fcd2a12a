/*
 * Records every static field of the game's assembly on first use and replays those values on each
 * Reset. Dictionaries and growable lists are refilled in place with their captured entries, so
 * objects holding the same collection see the restore. Other writable fields get their captured
 * value set back. Readonly fields of any other kind are left alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Egg.Tests
{
    /// <summary>
    /// Puts the game's static state back as a fresh start of the program has it, so each test is a
    /// new launch: values are captured once, before any test runs the game.
    /// </summary>
    public static class GameStatics
    {
        private static List<Action> resets;

        public static void Reset()
        {
            // Capture runs lazily on the first Reset, so whatever the statics hold at that moment
            // becomes the baseline.
            if (resets == null) Capture();
            foreach (Action reset in resets) reset();
        }

        private static void Capture()
        {
            resets = new List<Action>();
            foreach (Type type in typeof(Egg.Utils.StringUtils).Assembly.GetTypes())
            {
                // Open generic types have no static storage to read, so GetValue would fail on
                // them.
                if (type.ContainsGenericParameters) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral) continue;
                    object initial = f.GetValue(null);
                    if (initial is IDictionary dict)
                    {
                        var items = new ArrayList(dict.Keys);
                        var values = new ArrayList(dict.Values);
                        // The field is read again at reset time, so the dictionary it holds then
                        // is the one refilled with the captured keys and values.
                        resets.Add(() => { var d = (IDictionary)f.GetValue(null); d.Clear(); for (int i = 0; i < items.Count; i++) d[items[i]] = values[i]; });
                    }
                    else if (initial is IList list && !list.IsFixedSize)
                    {
                        var items = new ArrayList(list);
                        resets.Add(() => { var l = (IList)f.GetValue(null); l.Clear(); foreach (object o in items) l.Add(o); });
                    }
                    else if (!f.IsInitOnly)
                    {
                        // Arrays land here because they are fixed-size lists: the array reference
                        // is put back, not its elements.
                        resets.Add(() => f.SetValue(null, initial));
                    }
                }
            }
        }
    }
}
