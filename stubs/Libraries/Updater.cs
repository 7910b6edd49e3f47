// Stand-in for the vendor's updater library, which is not served: it reads the update feed, a
// text whose first line is the newest version and whose second line is its download page, from
// the address it is given (an http, https or file address).
using System;
using System.Net;

namespace Meltara.Updater
{
	public sealed class UpdateClient : IDisposable
	{
		readonly WebClient client = new WebClient();
		readonly string feed;

		public UpdateClient(string feed)
		{
			this.feed = feed;
		}

		/// <summary>
		/// Throws when the feed can't be read.
		/// </summary>
		public (Version Version, string DownloadPage) Check()
		{
			var lines = client.DownloadString(feed).Split('\n');
			return (Version.Parse(lines[0].Trim()), lines[1].Trim());
		}

		public void Dispose()
		{
			client.Dispose();
		}
	}
}
