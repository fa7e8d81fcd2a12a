using Egg.Messages;
using SimpleJSON;
using SollaVik;
using UnityEngine;

namespace Egg.Managers
{
	/// <summary>
	/// Holds the texts of the current language, read from Resources/Languages/&lt;language&gt;.
	/// </summary>
	public static class TextManager
	{
		private const string TEXTS_PATH = "Languages/";
		private const string NODE_LEVEL_TITLES = "levelTitles";

		private static JSONNode _textData;
		private static Languages _currentLanguage = Languages.GBR;
		private static bool _hasLoaded = false;
		private static NTextManagerLoadComplete _loadCompleteMsg = new NTextManagerLoadComplete();

		public static Languages currentLanguage { get { return _currentLanguage; } }
		public static bool hasLoaded { get { return _hasLoaded; } }

		/// <summary>
		/// Loads the language kept in the save, or the given one when the save names none.
		/// </summary>
		public static void Init(Languages defaultLanguage)
		{
			if (_hasLoaded)
				return;

			var saved = SollaVik.Utilities.EnumHelper.GetEnumFromString<Languages>(SaveManager.settingsLanguage);
			LoadNewLanguage(saved.HasValue ? saved.Value : defaultLanguage);
		}

		public static void LoadNewLanguage(Languages language)
		{
			_textData = JSON.Parse(Resources.Load<TextAsset>(TEXTS_PATH + language).text);
			_currentLanguage = language;
			_hasLoaded = true;

			Messenger.Dispatch(_loadCompleteMsg);
		}

		public static JSONNode GetTextData()
		{
			return _textData;
		}

		public static string GetLevelTitle(string levelID)
		{
			return _textData[NODE_LEVEL_TITLES][levelID];
		}
	}
}
