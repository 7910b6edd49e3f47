/*
 * Shows the about window, filling its version text with the running assembly's version.
 */
using System.Reflection;
using System.Windows;

namespace Meltara.CloudMounter.Ui
{
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			InitializeComponent();
			VersionText.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
		}
	}
}
