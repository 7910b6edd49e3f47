using System;
using System.IO;
using System.IO.Compression;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace Meltara.CloudMounter.Ui
{
	public static class Logs
	{
		/// <summary>
		/// The program's data folder: the licence, the drives and the logs folder.
		/// </summary>
		public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CloudMounter");

		static readonly string Folder = Path.Combine(DataFolder, "logs");

		public static ILog InitRootLogger()
		{
			var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
			layout.ActivateOptions();
			var appender = new RollingFileAppender
			{
				File = Path.Combine(Folder, "CloudMounter.log"),
				Layout = layout,
				MaximumFileSize = "10MB",
				MaxSizeRollBackups = 3,
			};
			appender.ActivateOptions();
			BasicConfigurator.Configure(LogManager.GetRepository(typeof(Logs).Assembly), appender);
			return LogManager.GetLogger("CloudMounter");
		}

		/// <summary>
		/// Writes the logs folder into a zip at path, replacing a file that is there.
		/// </summary>
		public static void Zip(string path)
		{
			using (var zip = new ZipArchive(new FileStream(path, FileMode.Create), ZipArchiveMode.Create))
			{
				foreach (var file in Directory.GetFiles(Folder))
				{
					// The log file is still open for writing.
					using (var input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using (var entry = zip.CreateEntry(Path.GetFileName(file)).Open())
					{
						input.CopyTo(entry);
					}
				}
			}
		}
	}
}
