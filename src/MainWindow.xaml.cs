/*
 * Hosts the main window, whose data context is the shared model singleton, together with a system
 * tray icon that stays available while the window is hidden. Closing the window only hides it. A
 * real close happens only after the tray Quit command, which records the request by hiding the
 * tray icon. Tray context menu items take their drive from their own DataContext and call
 * EnsureVisible before acting. Mount and add actions first check the activator's demo state, and
 * the model's drive buttons are laid out in a two-column grid. A small Alert helper wraps message
 * boxes for notices and yes/no confirmations.
 */
using Microsoft.Win32;
using Meltara.CloudMounter.Ui.Activator;
using Meltara.CloudMounter.Ui.Model;
using Meltara.CloudMounter.Ui.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltara.CloudMounter.Ui
{
	/// <summary>
	/// Message boxes with no caption. Confirm returns true only for Yes, and every other result
	/// counts as false.
	/// </summary>
	public static class Alert
	{
		public static void Notify(string message, MessageBoxImage image)
		{
			MessageBox.Show(message, null, MessageBoxButton.OK, image);
		}

		public static bool Confirm(string message, MessageBoxImage image)
		{
			return MessageBoxResult.Yes == MessageBox.Show(message, null, MessageBoxButton.YesNo, image);
		}
	}

	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			DataContext = Model;

			Model.Load();

			notifier.MouseClick += Notifier_MouseClick;
			notifier.MouseDoubleClick += Notifier_MouseDoubleClick;

			AddDriveButtons();
		}


		/// <summary>
		/// Field initializers run before the constructor body, so the tray icon already exists and
		/// is visible when the window is built. Its Visible flag also backs QuitRequested.
		/// </summary>
		private readonly System.Windows.Forms.NotifyIcon notifier = new System.Windows.Forms.NotifyIcon
		{
			Icon = MenuIcon,
			Visible = true
		};

		private Model.Model Model
		{
			get { return Ui.Model.Model.Instance; }
		}

		private void Notifier_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				ContextMenu menu = (ContextMenu)FindResource("TrayMenu");
				menu.DataContext = Model;
				menu.IsOpen = true;
			}
		}

		private void Notifier_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
				EnsureVisible();
		}

		private static System.Drawing.Icon MenuIcon
		{
			// Windows major versions below 10 get the TrayIcon_Rest7 variant.
			get { return LoadIcon(Environment.OSVersion.Version.Major < 10 ? "TrayIcon_Rest7.ico" : "TrayIcon_Rest.ico"); }
		}

		private static System.Drawing.Icon LoadIcon(string name)
		{
			// Loads the .ico file from the application's images resources through a pack URI. The
			// resource stream is closed once the Icon has been built.
			using (Stream stream = Application.GetResourceStream(new Uri($"pack://application:,,,/images/{name}"))
				.Stream)
			{
				return new Icon(stream);
			}
		}

		/// <summary>
		/// A null button adds a 32 px spacer row and restarts at the left. Buttons go in pairs in
		/// columns 0 and 2, with column 1 as a 16 px gap. 2 - column alternates 0, 2, 0.
		/// </summary>
		private void AddDriveButtons()
		{
			// For example, with buttons A, B, C, null, D: A opens row 0 at column 0, B joins it at
			// column 2, C opens row 1, null adds spacer row 2 and resets to column 0, and D opens
			// row 3.
			var column = 0;
			var row = 0;

			int AddRow(GridLength height)
			{
				DriveButtonsGrid.RowDefinitions.Add(new RowDefinition { Height = height});
				// Returns the index of the row just appended.
				return DriveButtonsGrid.RowDefinitions.Count - 1;
			}

			foreach (var button in Model.GetButtons()) {
				if (null == button){
					AddRow(new GridLength(32));
					column = 0;
				}else{
					// A new auto-height row is opened only for the left button of each pair.
					if (0 == column) {
						row = AddRow(GridLength.Auto);
					}

					button.SetValue(Grid.ColumnProperty, column);
					button.SetValue(Grid.RowProperty, row);
					// Gives 24 px outer padding on the left of column 0 and on the right of column
					// 2, plus 8 px above every button.
					button.Margin = new Thickness(0 == column ? 24 : 0, 8, 2 == column ? 24 : 0, 0);
					DriveButtonsGrid.Children.Add(button);
					column = 2 - column;
				}
			}
		}

		private void AddDriveButton_Click(Object sender, RoutedEventArgs e)
		{
			var activator = Activator.Activator.Instance;
			// An expired demo key shows the expired wizard, but execution continues and the
			// selection is still cleared afterwards.
			if (activator.IsDemoKey && activator.IsExpired)
			{
				WizardWindow.ExpiredWindow().ShowWizard(this);
			}

			Model.SelectedDrive = null;
		}

		private void RemoveButton_Click(Object sender, RoutedEventArgs e)
		{
			Model.RemoveSelectedDrive();
		}

		private void DrivesList_SelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
			// RemovedItems holds the drive being left, and only its first entry is considered.
			var drive = e.RemovedItems.OfType<Drive>().FirstOrDefault();
			// The prompt appears only for a drive still in the model's list, so a drive that was
			// already removed is not asked about.
			if (drive != null && !drive.Options.CloudOptions.IsConfigured && Model.Drives.Contains(drive))
			{
				if (Alert.Confirm(String.Format(L.Text("The drive for {0} is not configured properly. Switching to another drive will lead to the drive removal. Do you want to continue?"), drive.Kind), MessageBoxImage.Warning))
				{
					Model.RemoveDrive(drive, false);
				}
				else
				{
					// Declining restores the previous selection, so the unconfigured drive stays
					// selected.
					Model.SelectedDrive = drive;
				}
			}
		}

		private void MountButton_Click(object sender, RoutedEventArgs e)
		{
			var activator = Activator.Activator.Instance;
			if (activator.IsDemoKey && activator.IsExpired)
			{
				WizardWindow.ExpiredWindow().ShowWizard(this);
			}

			Model.ToggleSelectedDriveMountState();
		}

		private void Menu_Quit(Object sender, RoutedEventArgs e)
		{
			// Setting QuitRequested hides the tray icon and lets Window_Closing allow this close.
			QuitRequested = true;
			Close();
		}

		private void Menu_NewDrive(object sender, RoutedEventArgs e)
		{
			EnsureVisible();
			Model.SelectedDrive = null;
		}

		private void Menu_About(object sender, RoutedEventArgs e)
		{
			EnsureVisible();
			var about = new AboutWindow
			{
				Owner = this
			};
			about.ShowDialog();
		}

		private void Menu_CheckForUpdates(object sender, RoutedEventArgs e)
		{
			Updater.instance.ManualCheck(NotifyNoUpdates, NotifyUpdateError);
		}

		private void Menu_Activate(object sender, RoutedEventArgs e)
		{
			WizardWindow.RegisterWindow().ShowWizard(this);
		}

		private void Menu_Purchase(object sender, RoutedEventArgs e)
		{
			Url.PURCHASE.Open();
		}

		private void NotifyNoUpdates()
		{
			Alert.Notify(L.Text("There are no updates available at this time"), MessageBoxImage.Information);
		}

		private void NotifyUpdateError(UInt32 ignored)
		{
			Alert.Notify(L.Text("An error occurred while checking for updates. Please try again later. In case the problem persists, email us at support@vendor.example or check for updates on our website."), MessageBoxImage.Error);
		}

		private void Window_Closing(Object sender, CancelEventArgs e)
		{
			if (QuitRequested)
			{
				return;
			}

			// Any other close is cancelled and the window is only hidden, so the app keeps running
			// in the tray.
			e.Cancel = true;
			Hide();
		}

		private Boolean QuitRequested
		{
			// There is no separate field. A hidden tray icon means that quit was requested.
			get { return !notifier.Visible; }
			set { notifier.Visible = !value; }
		}

		private void MenuItem_Help(object sender, RoutedEventArgs e)
		{
			Url.MANUAL.Open();
		}

		private void MenuItem_ToggleMount(object sender, RoutedEventArgs e)
		{
			EnsureVisible();
			Model.ToggleMountState(GetMenuItemDrive(sender));
		}

		private Drive GetMenuItemDrive(Object sender)
		{
			// The cast throws if sender is not a MenuItem, and a null DataContext yields a null
			// drive.
			return (Drive)((MenuItem)sender).DataContext;
		}

		public void EnsureVisible()
		{
			// Show followed by Activate brings a hidden or background window to the front before a
			// tray action works on it.
			Show();
			Activate();
		}

		private void MenuItem_ShowInExplorer(object sender, RoutedEventArgs e)
		{
			EnsureVisible();
			var drive = GetMenuItemDrive(sender);
			// A null drive or one that is not mounted is ignored.
			if (drive?.IsMounted != true)
				return;

			try
			{
				// Starting the mount point path asks the shell to open it. A Win32Exception from a
				// failed start is ignored.
				System.Diagnostics.Process.Start(drive.MountPoint);
			}
			catch (Win32Exception)
			{
			}
		}

		private void MenuItem_EditDrive(object sender, RoutedEventArgs e)
		{
			EnsureVisible();
			Model.SelectedDrive = GetMenuItemDrive(sender);
		}

		private void MenuItem_RemoveDrive(object sender, RoutedEventArgs e)
		{
			EnsureVisible();
			var drive = GetMenuItemDrive(sender);
			Model.RemoveDrive(drive, true);
		}

		private void MenuItem_ToggleAutoMount(object sender, RoutedEventArgs e)
		{
			// Only persists the user-scoped settings, such as AutoMount.
			Settings.Default.Save();
		}

		private void MenuItem_Homepage(object sender, RoutedEventArgs e)
		{
			Url.HOME_PAGE.Open();
		}

		private void MenuItem_SaveLogs(object sender, RoutedEventArgs e)
		{
			var dialog = new SaveFileDialog
			{
				FileName = "CloudMounterLogs",
				AddExtension = true,
				DefaultExt = ".zip",
				Filter = "Zip archives (.zip)|*.zip"
			};
			// ShowDialog returns bool?, so == true treats both false and null as cancelled.
			if (dialog.ShowDialog() == true)
			{
				try
				{
					// Any exception while zipping is swallowed and reported with a generic
					// message.
					Logs.Zip(dialog.FileName);
				}
				catch
				{
					Alert.Notify("Failed to save logs", MessageBoxImage.Error);
				}
			}
		}

		private void MenuItem_Preferences_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			// The log menu is shown only when Shift is the sole modifier held as the Preferences
			// submenu opens. Shift with Ctrl, for example, hides it.
			Model.LogMenuVisibility = Keyboard.Modifiers == ModifierKeys.Shift ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
