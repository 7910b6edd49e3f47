// Stand-in for the file-system driver that mounts a cloud drive, a device driver that can't be
// had here: mounting gives the drive a new empty folder as its mount point, unmounting removes it.
using System;
using System.IO;

namespace FileSystemDriver
{
	public static class Driver
	{
		public static string Mount(string kind)
		{
			var mountPoint = Path.Combine(Path.GetTempPath(), "CloudMounter", kind + " " + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(mountPoint);
			return mountPoint;
		}

		public static void Unmount(string mountPoint)
		{
			Directory.Delete(mountPoint, true);
		}
	}
}
