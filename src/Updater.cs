using System;
using System.Diagnostics;
using System.Reflection;
using Meltara.CloudMounter.Ui.Properties;
using Meltara.Updater;

namespace Meltara.CloudMounter.Ui
{
	/// <summary>
	/// Checks the update feed that the UpdateFeed setting names.
	/// </summary>
	public class Updater : IDisposable
	{
		public enum InitResult
		{
			Ready,
			Installing,
		}

		public static readonly Updater instance = new Updater(Settings.Default.UpdateFeed);

		readonly UpdateClient client;

		public Updater(string feed)
		{
			client = new UpdateClient(feed);
		}

		/// <summary>
		/// No update is ever installed in the background, so the start goes on.
		/// </summary>
		public InitResult Init(Action shutdown)
		{
			return InitResult.Ready;
		}

		/// <summary>
		/// A newer version opens its download page.
		/// </summary>
		public void ManualCheck(Action noUpdates, Action<UInt32> error)
		{
			(Version Version, string DownloadPage) newest;
			try
			{
				newest = client.Check();
			}
			catch (Exception e)
			{
				error((UInt32)e.HResult);
				return;
			}

			if (newest.Version > Assembly.GetExecutingAssembly().GetName().Version)
				Process.Start(newest.DownloadPage);
			else
				noUpdates();
		}

		public void Dispose()
		{
			client.Dispose();
		}
	}
}
