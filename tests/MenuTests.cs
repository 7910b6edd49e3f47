/*
 * Tests log zipping, text lookup and manual update checks. The update feed is a local file
 * addressed by a file URI, whose first line is the version and second line the download page.
 */
using System;
using System.IO;
using System.IO.Compression;
using Meltara.CloudMounter.Ui;
using Xunit;

public class MenuTests
{
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	[Fact]
	public void ZipHoldsTheLoggedLineAndReplacesAFileThatIsThere()
	{
		var line = Guid.NewGuid().ToString();
		// Logs a unique line so the zip can be searched for it.
		Logs.InitRootLogger().Info(line);
		var zip = Path.Combine(folder, "logs.zip");
		// The non-zip content checks that FileMode.Create truncates an existing file.
		File.WriteAllText(zip, "not a zip");

		Logs.Zip(zip);
		using var archive = ZipFile.OpenRead(zip);
		Assert.Contains(archive.Entries, entry => new StreamReader(entry.Open()).ReadToEnd().Contains(line));
	}

	[Fact]
	public void ZipIntoAMissingFolderThrows()
	{
		// FileStream does not create the missing folder and throws DirectoryNotFoundException,
		// which is an IOException.
		Assert.ThrowsAny<IOException>(() => Logs.Zip(Path.Combine(folder, "missing", "logs.zip")));
	}

	[Fact]
	public void TextWithNoTranslationIsItself()
	{
		Assert.Equal("There are no updates available at this time", L.Text("There are no updates available at this time"));
	}

	[Fact]
	public void FeedNamingTheRunningVersionHasNoUpdates()
	{
		var feed = Path.Combine(folder, "update.txt");
		// An equal version makes the greater-than check false, so noUpdates runs.
		File.WriteAllLines(feed, new[] { typeof(Updater).Assembly.GetName().Version.ToString(), "https://vendor.example/download" });
		var noUpdates = false;

		using (var updater = new Updater(new Uri(feed).AbsoluteUri))
			updater.ManualCheck(() => noUpdates = true, code => Assert.Fail($"error {code}"));
		Assert.True(noUpdates);
	}

	[Fact]
	public void FeedThatCannotBeReadIsAnError()
	{
		uint? error = null;

		// The missing file makes Check throw, and ManualCheck passes that exception's HResult to
		// the error action.
		using (var updater = new Updater(new Uri(Path.Combine(folder, "missing.txt")).AbsoluteUri))
			updater.ManualCheck(() => Assert.Fail("no updates"), code => error = code);
		Assert.NotNull(error);
	}
}
