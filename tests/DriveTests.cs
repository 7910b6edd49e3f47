/*
 * Tests DriveStore against a temporary folder that is new for each test instance. The tests cover
 * saving and reloading drives, mounting and unmounting, auto-mount on load, shutdown and removal.
 */
using System.IO;
using System.Linq;
using Meltara.CloudMounter.Ui.Model;
using Xunit;

public class DriveTests
{
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	/// <summary>
	/// Writes drives.txt as kind, tab, configured lines before the store is made, so that Load
	/// reads them.
	/// </summary>
	DriveStore Saved(params string[] lines)
	{
		File.WriteAllLines(Path.Combine(folder, "drives.txt"), lines);
		return new DriveStore(folder);
	}

	[Fact]
	public void AddedDrivesAreLoadedAgainWithTheirKindAndConfiguredState()
	{
		var store = new DriveStore(folder);
		store.Add("Dropbox");
		var mounted = store.Add("FTP");
		// Mounting marks FTP as configured and saves. Unmounting saves nothing, so the reload
		// expects Dropbox false and FTP true.
		store.ToggleMountState(mounted);
		store.ToggleMountState(mounted);

		var loaded = new DriveStore(folder);
		loaded.Load(false);
		Assert.Equal(new[] { "Dropbox", "FTP" }, loaded.Drives.Select(drive => drive.Kind));
		Assert.Equal(new[] { false, true }, loaded.Drives.Select(drive => drive.Options.CloudOptions.IsConfigured));
	}

	[Fact]
	public void MountingGivesAFolderThatUnmountingRemoves()
	{
		var store = new DriveStore(folder);
		var drive = store.Add("WebDAV");

		// The first toggle mounts, which creates the folder and marks the drive configured.
		store.ToggleMountState(drive);
		var mountPoint = drive.MountPoint;
		Assert.True(drive.IsMounted);
		Assert.True(Directory.Exists(mountPoint));
		Assert.True(drive.Options.CloudOptions.IsConfigured);

		store.ToggleMountState(drive);
		Assert.False(drive.IsMounted);
		Assert.False(Directory.Exists(mountPoint));
	}

	[Fact]
	public void AutoMountMountsOnlyConfiguredDrives()
	{
		var store = Saved("Dropbox\tFalse", "SFTP\tTrue");
		store.Load(true);

		Assert.Equal(new[] { false, true }, store.Drives.Select(drive => drive.IsMounted));
		// Removes the folder of the SFTP drive that Load mounted.
		store.Shutdown();
	}

	[Fact]
	public void ShutdownUnmountsEveryDrive()
	{
		var store = Saved("FTP\tTrue", "SFTP\tTrue");
		store.Load(true);
		// The mount points are copied first because Unmount sets each to null.
		var mountPoints = store.Drives.Select(drive => drive.MountPoint).ToList();

		store.Shutdown();
		Assert.All(store.Drives, drive => Assert.False(drive.IsMounted));
		Assert.All(mountPoints, mountPoint => Assert.False(Directory.Exists(mountPoint)));
	}

	[Fact]
	public void RemovingAMountedDriveUnmountsAndForgetsIt()
	{
		var store = Saved("Dropbox\tTrue", "FTP\tTrue");
		store.Load(true);
		var drive = store.Drives[0];
		var mountPoint = drive.MountPoint;

		store.Remove(drive);
		Assert.False(Directory.Exists(mountPoint));
		// A fresh store reads the file that Remove rewrote without Dropbox.
		var loaded = new DriveStore(folder);
		loaded.Load(false);
		Assert.Equal(new[] { "FTP" }, loaded.Drives.Select(remaining => remaining.Kind));
		store.Shutdown();
	}
}
