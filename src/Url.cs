/*
 * Holds the program's fixed web pages as static instances and opens one in the default browser.
 * The constructor is private, so these four are the only instances.
 */
using System.Diagnostics;

namespace Meltara.CloudMounter.Ui
{
	public sealed class Url
	{
		public static readonly Url PURCHASE = new Url("https://vendor.example/cloudmounter/purchase");
		public static readonly Url MANUAL = new Url("https://vendor.example/cloudmounter/help");
		public static readonly Url HOME_PAGE = new Url("https://vendor.example/cloudmounter");
		public static readonly Url CHANGE_HID = new Url("https://vendor.example/cloudmounter/activations");

		readonly string address;

		Url(string address)
		{
			this.address = address;
		}

		/// <summary>
		/// Opens the page in the default browser.
		/// </summary>
		public void Open()
		{
			Process.Start(address);
		}
	}
}
