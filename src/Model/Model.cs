using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Meltara.CloudMounter.Ui.Properties;

namespace Meltara.CloudMounter.Ui.Model
{
	/// <summary>
	/// What the main window binds. The drives themselves are kept and mounted by DriveStore.
	/// </summary>
	public class Model : INotifyPropertyChanged
	{
		/// <summary>
		/// The kinds of drive, a group an array.
		/// </summary>
		static readonly String[][] Kinds =
		{
			new[] { "Google Drive", "Dropbox", "OneDrive", "Amazon S3" },
			new[] { "FTP", "SFTP", "WebDAV" },
		};

		public static Model Instance { get; } = new Model();

		readonly DriveStore store = new DriveStore(Logs.DataFolder);
		Drive selectedDrive;
		Visibility logMenuVisibility = Visibility.Collapsed;

		public event PropertyChangedEventHandler PropertyChanged;

		public ObservableCollection<Drive> Drives
		{
			get { return store.Drives; }
		}

		public Drive SelectedDrive
		{
			get { return selectedDrive; }
			set
			{
				selectedDrive = value;
				OnPropertyChanged();
			}
		}

		public Visibility LogMenuVisibility
		{
			get { return logMenuVisibility; }
			set
			{
				logMenuVisibility = value;
				OnPropertyChanged();
			}
		}

		public void Load()
		{
			store.Load(Settings.Default.AutoMount);
		}

		/// <summary>
		/// A button a kind, with null between groups. A click adds a drive of that kind and selects
		/// it.
		/// </summary>
		public IEnumerable<Button> GetButtons()
		{
			for (var group = 0; group < Kinds.Length; group++)
			{
				if (group > 0)
					yield return null;

				foreach (var kind in Kinds[group])
				{
					var button = new Button { Content = kind };
					button.Click += (sender, e) => SelectedDrive = store.Add(kind);
					yield return button;
				}
			}
		}

		public void RemoveDrive(Drive drive, bool ask)
		{
			if (ask && !Alert.Confirm(String.Format(L.Text("Do you want to remove the drive for {0}?"), drive.Kind), MessageBoxImage.Question))
				return;

			store.Remove(drive);
		}

		public void RemoveSelectedDrive()
		{
			RemoveDrive(SelectedDrive, true);
		}

		public void ToggleMountState(Drive drive)
		{
			store.ToggleMountState(drive);
		}

		public void ToggleSelectedDriveMountState()
		{
			ToggleMountState(SelectedDrive);
		}

		public void Shutdown()
		{
			store.Shutdown();
		}

		void OnPropertyChanged([CallerMemberName] String name = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
