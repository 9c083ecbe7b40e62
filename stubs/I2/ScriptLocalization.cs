// Stand-in for I2 Localization (I2.Loc.ScriptLocalization): looks terms up in the shipped English terms file.
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		/// <summary>English text of the term; an unknown term comes back as the term itself (and is logged once).</summary>
		public static string Get(string Term)
		{
			string text = LocalizationManager.GetTermTranslation(Term);
			if (text == null)
			{
				LocalizationManager.LogMissing(Term);
				return Term;
			}
			return text;
		}
	}
}
