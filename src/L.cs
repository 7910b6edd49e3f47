using Meltara.CloudMounter.Ui.Properties;

namespace Meltara.CloudMounter.Ui
{
	public static class L
	{
		/// <summary>
		/// The text's translation for the current UI culture, else the text itself.
		/// </summary>
		public static string Text(string text)
		{
			return Resources.ResourceManager.GetString(text, Resources.Culture) ?? text;
		}
	}
}
