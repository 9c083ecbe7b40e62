// Stand-in for Crosstales Bad Word Filter (Crosstales.BadWord.BadWordManager): checks text against a small shipped English word list.
using System.Text;
using UnityEngine;

namespace Crosstales.BadWord
{
	public static class BadWordManager
	{
		/// <summary>Found anywhere in the text, also inside longer words of it ("xfuckx", "shithead").</summary>
		static readonly string[] Anywhere =
		{
			"fuck", "shit", "cunt", "bitch", "bastard", "wanker", "twat", "bollock", "asshole", "arsehole", "nigger", "faggot", "whore", "slut", "motherf"
		};

		/// <summary>Only as whole words, since they also occur inside harmless words ("class", "cocktail", "Dickens").</summary>
		static readonly string[] WholeWord =
		{
			"ass", "arse", "cock", "dick", "piss", "tit", "tits", "fag", "prick", "crap", "dickhead", "knob", "wank"
		};

		/// <summary>True when the text contains a word from the list (case-insensitive; common letter swaps like 0→o, 1→i, 3→e, 4→a, 5→s, @→a, $→s are undone).</summary>
		public static bool Contains(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;

			string[] words = Normalise(text).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			foreach (string word in words)
			{
				if (Listed(word))
				{
					Debug.Log("BadWord: \"" + text + "\" contains a listed word");
					return true;
				}
			}
			return false;
		}

		static bool Listed(string word)
		{
			foreach (string bad in Anywhere)
			{
				if (word.Contains(bad))
					return true;
			}
			return System.Array.IndexOf(WholeWord, word) >= 0;
		}

		/// <summary>Lower case, look-alike digits and symbols turned into letters, everything else a space.</summary>
		static string Normalise(string text)
		{
			StringBuilder result = new StringBuilder(text.Length);
			foreach (char c in text.ToLowerInvariant())
			{
				switch (c)
				{
					case '0': result.Append('o'); break;
					case '1': case '!': result.Append('i'); break;
					case '3': result.Append('e'); break;
					case '4': case '@': result.Append('a'); break;
					case '5': case '$': result.Append('s'); break;
					case '7': result.Append('t'); break;
					default: result.Append(char.IsLetter(c) ? c : ' '); break;
				}
			}
			return result.ToString();
		}
	}
}
