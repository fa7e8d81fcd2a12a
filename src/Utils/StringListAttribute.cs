using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Inspector hint: picks the string from the list the named member gives.
    /// </summary>
    public class StringListAttribute : PropertyAttribute
    {
        public StringListAttribute(string listName) { }
    }
}
