// Stand-in for I2 Localization (I2.Loc.LocalizationManager): English only; terms come from Resources/I2Terms.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		/// <summary>Name of the terms file in the game's Resources folder (a flat JSON object: term → English text).</summary>
		public const string TermsFileName = "I2Terms.json";

		static Dictionary<string, string> _terms;
		static readonly HashSet<string> _missingLogged = new HashSet<string>();

		/// <summary>Only English is shipped.</summary>
		public static string CurrentLanguageCode
		{
			get { return "en"; }
		}

		/// <summary>English text of a term, or null when the terms file does not have it.</summary>
		internal static string GetTermTranslation(string term)
		{
			if (term == null)
				return null;
			string text;
			return Terms.TryGetValue(term, out text) ? text : null;
		}

		internal static void LogMissing(string term)
		{
			if (_missingLogged.Add(term ?? string.Empty))
				Debug.LogWarning("I2: no translation for term '" + term + "'");
		}

		static Dictionary<string, string> Terms
		{
			get
			{
				if (_terms == null)
					_terms = Load();
				return _terms;
			}
		}

		static Dictionary<string, string> Load()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", TermsFileName);
			if (!File.Exists(path))
			{
				Debug.LogWarning("I2: terms file not found at " + path);
				return new Dictionary<string, string>();
			}
			return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
		}
	}
}
