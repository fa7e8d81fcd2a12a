using Egg.Managers;

namespace Egg.UI
{
    /// <summary>
    /// A font size used for one language in place of the default.
    /// </summary>
    [System.Serializable]
    public class LanguageToFontSizeData
    {
        public Languages language;
        public int fontSize;
    }
}
