using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using FileSystemDriver;

namespace Meltara.CloudMounter.Ui.Model
{
	/// <summary>
	/// The drives, mounted through the file-system driver. They are kept in drives.txt in the data
	/// folder, a drive a line: its kind, a tab, and whether it is configured.
	/// </summary>
	public class DriveStore
	{
		readonly string file;

		public DriveStore(string folder)
		{
			file = Path.Combine(folder, "drives.txt");
		}

		public ObservableCollection<Drive> Drives { get; } = new ObservableCollection<Drive>();

		/// <summary>
		/// With autoMount, each configured drive is mounted.
		/// </summary>
		public void Load(bool autoMount)
		{
			if (!File.Exists(file))
				return;

			foreach (var line in File.ReadAllLines(file))
			{
				var fields = line.Split('\t');
				var drive = new Drive(fields[0]);
				drive.Options.CloudOptions.IsConfigured = Boolean.Parse(fields[1]);
				Drives.Add(drive);
				if (autoMount && drive.Options.CloudOptions.IsConfigured)
					Mount(drive);
			}
		}

		public Drive Add(string kind)
		{
			var drive = new Drive(kind);
			Drives.Add(drive);
			Save();
			return drive;
		}

		public void Remove(Drive drive)
		{
			if (drive.IsMounted)
				Unmount(drive);
			Drives.Remove(drive);
			Save();
		}

		public void ToggleMountState(Drive drive)
		{
			if (drive.IsMounted)
				Unmount(drive);
			else
				Mount(drive);
		}

		/// <summary>
		/// Unmounting changes nothing that is saved, so nothing is written here: a second instance,
		/// which exits through here without loading the drives, leaves the list as it is.
		/// </summary>
		public void Shutdown()
		{
			foreach (var drive in Drives.Where(drive => drive.IsMounted))
				Unmount(drive);
		}

		void Mount(Drive drive)
		{
			drive.MountPoint = Driver.Mount(drive.Kind);
			drive.IsMounted = true;
			// Load mounts configured drives only, so it never saves a half-read list.
			if (!drive.Options.CloudOptions.IsConfigured)
			{
				drive.Options.CloudOptions.IsConfigured = true;
				Save();
			}
		}

		void Unmount(Drive drive)
		{
			Driver.Unmount(drive.MountPoint);
			drive.MountPoint = null;
			drive.IsMounted = false;
		}

		void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllLines(file, Drives.Select(drive => drive.Kind + "\t" + drive.Options.CloudOptions.IsConfigured));
		}
	}
}
