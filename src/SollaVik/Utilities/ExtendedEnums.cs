/*
 * ExtendedEnumHelperClass only pairs a name with an integer. EnumHelper converts enum values to
 * their names and names back to values, and throws ArgumentException when T is not an enum.
 */
using System;

namespace SollaVik.Utilities
{
    public class ExtendedEnumHelperClass
    {
        public string name;
        public int value;

        public ExtendedEnumHelperClass(string name, int value)
        {
            this.name = name;
            this.value = value;
        }
    }

    public class EnumHelper
    {
        public static string GetStringFromEnum<T>(T value) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            // GetName returns null for a value with no single named member, such as a combination
            // of flags.
            return Enum.GetName(typeof(T), value);
        }

        public static T? GetEnumFromString<T>(string value) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            try
            {
                // Parse accepts a case-sensitive member name or a numeric string. A number such as
                // "5" parses even when no member has that value.
                return (T)Enum.Parse(typeof(T), value);
            }
            catch { }

            // Any parse failure, such as a null, empty or unknown name, is caught and gives null
            // instead of an exception.
            return null;
        }
    }
}
