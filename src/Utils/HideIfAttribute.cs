using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Inspector hint: hides the field while the named bool is true.
    /// </summary>
    public class HideIfAttribute : PropertyAttribute
    {
        public HideIfAttribute(string condition) { }
    }
}
