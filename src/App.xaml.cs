/*
 * Keeps one instance of the application per logon session, creates the main window (hidden when
 * started with the no-window flag), and drives the license checks. Startup asks the activator for
 * an asynchronous status update, passing UpdateLicenseStatusCallback as its completion handler,
 * and a timer requests another update every six hours. The callback moves to the UI thread,
 * refreshes the main window's bindings and reacts to the license status string with wizards or
 * alert dialogs, some of which retry activation and check the status again. Exit and session end
 * both shut the shared model down and log any failure instead of letting it propagate.
 */
using log4net;
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using Meltara.CloudMounter.Ui.Activator;

namespace Meltara.CloudMounter.Ui
{
	public partial class App : Application
	{
		public const String NOWINDOW_FLAG = "/nowindow";
		/// <summary>
		/// The Local\ prefix scopes the mutex to the current logon session, so each user session
		/// can run its own single instance.
		/// </summary>
		const String MUTEX_NAME = @"Local\CloudMounterMutex";

		Mutex oneInstanceMutex;
		Action updateLicenseStatusCallback;
		/// <summary>
		/// Stays null when a duplicate instance quits before InitLogger runs, which is why the exit
		/// paths call it through ?.
		/// </summary>
		static ILog logger = null;

		VerbService verbService;

		void UpdateLicenseStatusCallback()
		{
			// Dispatcher.Invoke runs the body synchronously on the UI thread, so windows can be
			// touched whichever thread invokes this callback.
			Application.Current.Dispatcher.Invoke(() =>
			{
				// Clearing and then restoring DataContext makes every binding on the main window
				// read the model again, which picks up license-dependent values.
				var oldModel = MainWindow.DataContext;
				MainWindow.DataContext = null;
				MainWindow.DataContext = oldModel;

				var activator = Activator.Activator.Instance;
				// Each pass reads the current status and handles it once. The break at the bottom
				// ends the loop unless a dialog closed with a true result, in which case continue
				// reads the status again after the retried activation.
				while (true)
				{
					var status = activator.LicenseStatus;
					// Success statuses only need action for demo keys. An expired demo gets the
					// expired wizard, an unexpired demo gets the message wizard, and a full key
					// shows nothing.
					if (status == "0" || status == "ALREADY_ACTIVATED")
					{
						if (activator.IsDemoKey)
						{
							WizardWindow wizard = activator.IsExpired ? WizardWindow.ExpiredWindow() : WizardWindow.MessageWindow();
							ShowWizard(wizard);
						}
					}
					else if (status == "DEMO_IS_OVER" || (activator.IsDemoKey && activator.IsExpired))
					{
						ShowWizard(WizardWindow.ExpiredWindow());
					}
					else if (status == "+BACKWARDTIME")
					{
						var alert = new AlertWindow
						{
							Owner = MainWindow,
							FirstLine = "The time on this computer was set back",
							SecondLine = "In the trial version of CloudMounter the drives can be mounted in Read-only mode. Activate the full version for full cloud drive management.",
						};
						// Activate retries online activation in demo mode and closes the dialog
						// with true, so the loop reads the status again. Purchase sets
						// DialogResult to false, which closes the modal dialog and ends the loop.
						alert.SetLeftButton("Activate", () =>
						{
							Activator.Activator.Instance.ActivateOnline("demo");
							alert.EndDialog(true);
						});
						alert.SetRightButton("Purchase now", () =>
						{
							alert.DialogResult = false;
							Url.PURCHASE.Open();
						});
						var res = alert.ShowDialog();
						if (res.HasValue && true == res.Value)
							continue;
					}
					else if (status == "+BADTIME")
					{
						var alert = new AlertWindow {
							Owner = MainWindow,
							FirstLine = "Your local time is set incorrectly",
							SecondLine = "Please make sure that date and time are set correctly on this computer."
						};
						alert.SetRightButton("Try again", () =>
						{
							Activator.Activator.Instance.ActivateOnline("reactivate");
							alert.EndDialog(true);
						});
						var res = alert.ShowDialog();
						if (res.HasValue && true == res.Value)
							continue;
					}
					else if(status == "KEY_BANNED")
					{
						var alert = new AlertWindow
						{
							Owner = MainWindow,
							FirstLine = "This activation code was banned",
							SecondLine = "If you have any questions, send them to support@vendor.example"
						};
						alert.SetLeftButton("Activate", () =>
						{
							alert.Close();
							ShowRegisterWindow();
						});
						alert.SetRightButton("Purchase now", Url.PURCHASE.Open);
						// A banned key never loops. The dialog offers the registration wizard or
						// the purchase page, and then the loop exits.
						alert.ShowDialog();
						break;
					}
					else if (status == "NO_AVAILABLE_ACTIVATIONS")
					{
						var alert = new AlertWindow
						{
							Owner = MainWindow,
							Title = "Couldn't reactivate",
							FirstLine = "The number of activations for this code has reached its maximum.",
							SecondLine = "To update information about your activated systems click on \"{update_info_button}\" button below.".Replace("{update_info_button}", "Update information")
						};
						alert.SetLeftButton("Activate", () =>
						{
							alert.Close();
							ShowRegisterWindow();
						});
						alert.SetRightButton("Update information", Url.CHANGE_HID.Open);
						alert.ShowDialog();
						break;
					}
					else if(status == "+WRONG_HID")
					{
						var alert = new AlertWindow
						{
							Owner = MainWindow,
							Title = "Reactivation required",
							FirstLine = "The application was activated but now it's detected change of hardware ID of your computer.",
							SecondLine = "Failed to reactivate the application. Reactivation is mandatory and usually completes in the background."
						};
						alert.SetLeftButton("Try again", () =>
						{
							Activator.Activator.Instance.ActivateOnline("reactivate");
							alert.EndDialog(true);
						});
						alert.SetRightButton("Update information", () =>
						{
							alert.DialogResult = false;
							Url.CHANGE_HID.Open();
						});
						var res = alert.ShowDialog();
						if (res.HasValue && true == res.Value)
							continue;
					}
					else
					{
						// Any status not matched above lands here, and its raw text goes into the
						// second line. For example, a status of X gives (Activation error: "X").
						var alert = new AlertWindow
						{
							Owner = MainWindow,
							Title = "Your activation code is not valid",
							FirstLine = "Application is currently reverted to trial mode. Try to reactivate it manually with your code. Contact support@vendor.example with all details if needed.",
							SecondLine = "(Activation error: \"{error}\")".Replace("{error}", status),
						};
						alert.SetLeftButton("Try again", () =>
						{
							alert.Close();
							ShowRegisterWindow();
						});
						alert.SetRightButton("Purchase now", Url.PURCHASE.Open);
						alert.ShowDialog();
					}
					break;
				}
			});
		}

		void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			Activator.Activator.Instance.UpdateStatus();
		}

		static void InitLogger()
		{
			logger = Logs.InitRootLogger();
			logger.Info("Started");
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			Boolean createdNew;
			// Requesting initial ownership means the first instance holds the mutex until OnExit.
			// createdNew is false when the mutex already exists in this session.
			oneInstanceMutex = new Mutex(true, MUTEX_NAME, out createdNew);
			if (!createdNew)
			{
				// A duplicate instance drops its handle and shuts down before the logger or any
				// window is created.
				oneInstanceMutex.Dispose();
				oneInstanceMutex = null;
				Shutdown();
				return;
			}

			InitLogger();
			base.OnStartup(e);

			MainWindow = new MainWindow();
			// Arguments are lower-cased before the comparison, so /NoWindow or /NOWINDOW also
			// start the app hidden in the tray.
			if (e.Args.Select(s => s.ToLowerInvariant()).Contains(NOWINDOW_FLAG))
			{
				MainWindow.Hide();
			}
			else
			{
				MainWindow.Show();
			}

			// Init is given Shutdown as a callback. When it reports Installing, shutdown is also
			// requested here.
			if (Updater.instance.Init(Shutdown) == Updater.InitResult.Installing)
			{
				Shutdown();
			}
			updateLicenseStatusCallback = UpdateLicenseStatusCallback;
			Activator.Activator.Instance.UpdateStatusAsync(updateLicenseStatusCallback);

			System.Timers.Timer aTimer = new System.Timers.Timer();
			aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
			// Six hours is 21,600,000 ms. Elapsed fires on a thread-pool thread, and OnTimedEvent
			// only asks the activator to refresh its status.
			aTimer.Interval = TimeSpan.FromHours(6).TotalMilliseconds;
			aTimer.Enabled = true;

			verbService = new VerbService(LogManager.GetLogger("verb"));
		}

		protected override void OnExit(ExitEventArgs e)
		{
			base.OnExit(e);
			// This is null when this process was the duplicate instance, so only the instance that
			// owns the mutex releases it.
			if (oneInstanceMutex != null)
			{
				oneInstanceMutex.ReleaseMutex();
				oneInstanceMutex.Dispose();
			}

			Updater.instance.Dispose();
			logger?.Info("shutting down...");
			try
			{
				// Exceptions from the model shutdown are logged and swallowed so the rest of the
				// exit sequence completes.
				Model.Model.Instance.Shutdown();
			}
			catch (Exception ex)
			{
				logger?.Error("exception while shutdown", ex);
			}
		}

		private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
		{
			logger?.Info($"Session ending (reason: {e.ReasonSessionEnding})");
			try
			{
				// Runs the same model shutdown as OnExit when Windows logs off or shuts down. The
				// event is not cancelled.
				Model.Model.Instance.Shutdown();
			}
			catch (Exception ex)
			{
				logger?.Error("exception while ending session", ex);
			}
		}

		void ShowWizard(WizardWindow wizard)
		{
			wizard.ShowWizard(MainWindow);
		}

		void ShowRegisterWindow()
		{
			ShowWizard(WizardWindow.RegisterWindow());
		}
	}
}
