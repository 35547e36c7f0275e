// Stand-in for SmartLocalization's LanguageManager: the texts of the default language, read from
// Resources/Localization/<language>.txt beside the program as KEY=text lines ('#' starts a comment).
using System;
using System.Collections.Generic;
using System.IO;

namespace SmartLocalization
{
	public class LanguageManager
	{
		static LanguageManager instance;
		readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		public string defaultLanguage = "en";

		public static LanguageManager Instance
		{
			get { return instance ?? (instance = new LanguageManager()); }
		}

		LanguageManager()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", defaultLanguage + ".txt");
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq < 0) continue;
				texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
			}
		}

		public string GetTextValue(string key)
		{
			string text;
			return key != null && texts.TryGetValue(key, out text) ? text : null;
		}
	}
}
