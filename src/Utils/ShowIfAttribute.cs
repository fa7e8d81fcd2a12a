using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Inspector hint: shows the field only while the named bool is true.
    /// </summary>
    public class ShowIfAttribute : PropertyAttribute
    {
        public ShowIfAttribute(string condition) { }
    }
}
