/*
 * Shows a modal trial and activation dialog whose content and three buttons are driven by one of
 * three private view models stored in DataContext. Callers get a window from a factory method and
 * then call ShowWizard, which blocks until the dialog closes. Each click handler forwards to the
 * current view model. That view model may close the window, call Open on a Url entry, or put
 * another view model in DataContext to move between the message, expired and registration steps.
 * The registration step sends the trimmed code to Activator.Instance.ActivateOnline and maps the
 * returned status string to an alert.
 */
using System.Windows;

namespace Meltara.CloudMounter.Ui.Activator {
    public partial class WizardWindow {
        /// <summary>
        /// Private, so windows are only built through the three factory methods, and each one pairs
        /// the window with a fresh view model.
        /// </summary>
        private WizardWindow(ViewModel vm) {
            InitializeComponent();
            DataContext = vm;
        }

        /// <summary>
        /// Starting step for a running trial: its buttons close the window, purchase, or switch to
        /// the registration form.
        /// </summary>
        public static WizardWindow MessageWindow() {
            return new WizardWindow(new MessageViewModel());
        }

        public static WizardWindow ExpiredWindow() {
            return new WizardWindow(new ExpiredViewModel());
        }

        public static WizardWindow RegisterWindow() {
            return new WizardWindow(new RegisterViewModel());
        }

        /// <summary>
        /// Shows and activates the main window first, because WPF refuses to set Owner to a window
        /// that has never been shown. With a null mainWindow both calls are skipped and the dialog
        /// has no owner. ShowDialog blocks the caller until this window closes.
        /// </summary>
        public void ShowWizard(Window mainWindow) {
            mainWindow?.Show();
            mainWindow?.Activate();
            Owner = mainWindow;
            ShowDialog();
        }

        /// <summary>
        /// The click handlers read this on every click, so assigning a new view model to
        /// DataContext changes what all later clicks do. It throws if DataContext holds anything
        /// other than a ViewModel.
        /// </summary>
        private ViewModel Model => (ViewModel)DataContext;

        /// <summary>
        /// One step of the wizard. Each subclass sets exactly one of the three Show…Tab flags to
        /// true, and supplies a label and an action for each of the left, default and right
        /// buttons.
        /// </summary>
        private abstract class ViewModel
        {
            /// <summary>
            /// Shared labels, so the purchase and enter-code buttons read the same in the message
            /// and expired steps.
            /// </summary>
            protected const string PURCHASE = "Purchase now";
            protected const string ENTER_CODE = "Enter code";

            public abstract string Title { get; }

            public abstract void OnDefaultButtonClick(WizardWindow window);
            public abstract void OnLeftButtonClick(WizardWindow window);
            public abstract void OnRightButtonClick(WizardWindow window);

            public abstract bool ShowMessageTab { get; }
            public abstract bool ShowExpiredTab { get; }
            public abstract bool ShowRegistrationFormTab { get; }
            public abstract string LeftButton { get; }
            public abstract string DefaultButton { get; }
            public abstract string RightButton { get; }

            /// <summary>
            /// Takes the window only to match the other button actions. It leaves the dialog open
            /// after calling Open.
            /// </summary>
            protected void Purchase(WizardWindow window)
            {
                Url.PURCHASE.Open();
            }

            /// <summary>
            /// Closing the window ends the ShowDialog call in ShowWizard and returns control to its
            /// caller.
            /// </summary>
            protected void ContinueDemo(WizardWindow window)
            {
                window.Close();
            }
        }

        private sealed class MessageViewModel : ViewModel
        {
            public override string Title
            {
                // Read from Activator.Instance each time the property is read, so a DaysLimit of 5
                // gives "You have 5 days of free trial left".
                get { return $"You have {Activator.Instance.DaysLimit} days of free trial left"; }
            }

            public override bool ShowMessageTab
            {
                get { return true; }
            }

            public override bool ShowExpiredTab
            {
                get { return false; }
            }

            public override bool ShowRegistrationFormTab
            {
                get { return false; }
            }

            public override string LeftButton
            {
                get { return "Continue Demo"; }
            }

            public override void OnLeftButtonClick(WizardWindow window)
            {
                ContinueDemo(window);
            }

            public override string DefaultButton
            {
                get { return PURCHASE; }
            }

            public override void OnDefaultButtonClick(WizardWindow window)
            {
                Purchase(window);
            }

            public override string RightButton
            {
                get { return ENTER_CODE; }
            }

            public override void OnRightButtonClick(WizardWindow window)
            {
                EnterCode(window);
            }

            /// <summary>
            /// Swaps the step in place; the window stays open and now shows the registration form.
            /// </summary>
            private void EnterCode(WizardWindow window)
            {
                window.DataContext = new RegisterViewModel();
            }
        }

        /// <summary>
        /// Same buttons and actions as the message step. Only the title and the visible tab differ.
        /// </summary>
        private sealed class ExpiredViewModel : ViewModel
        {
            public override string Title
            {
                get { return "14 days of free trial have expired"; }
            }

            public override bool ShowMessageTab
            {
                get { return false; }
            }

            public override bool ShowExpiredTab
            {
                get { return true; }
            }

            public override bool ShowRegistrationFormTab
            {
                get { return false; }
            }

            public override string LeftButton
            {
                get { return "Continue"; }
            }

            public override void OnLeftButtonClick(WizardWindow window)
            {
                ContinueDemo(window);
            }

            public override string DefaultButton
            {
                get { return PURCHASE; }
            }

            public override void OnDefaultButtonClick(WizardWindow window)
            {
                Purchase(window);
            }

            public override string RightButton
            {
                get { return ENTER_CODE; }
            }

            public override void OnRightButtonClick(WizardWindow window)
            {
                EnterCode(window);
            }

            private void EnterCode(WizardWindow window)
            {
                window.DataContext = new RegisterViewModel();
            }
        }

        /// <summary>
        /// Registration form step: left opens purchase, default tries online activation, right
        /// closes the window without activating.
        /// </summary>
        private sealed class RegisterViewModel : ViewModel
        {
            public override string Title
            {
                get { return "Please enter your Activation info"; }
            }

            public override bool ShowMessageTab
            {
                get { return false; }
            }

            public override bool ShowExpiredTab
            {
                get { return false; }
            }

            public override bool ShowRegistrationFormTab
            {
                get { return true; }
            }

            public override string LeftButton
            {
                get { return PURCHASE; }
            }

            public override void OnLeftButtonClick(WizardWindow window)
            {
                Purchase(window);
            }

            public override string DefaultButton
            {
                get { return "Activate"; }
            }

            public override void OnDefaultButtonClick(WizardWindow window)
            {
                Activate(window);
            }

            public override string RightButton
            {
                get { return "Activate later"; }
            }

            public override void OnRightButtonClick(WizardWindow window)
            {
                ActivateLater(window);
            }

            private void ActivateLater(WizardWindow window)
            {
                ContinueDemo(window);
            }

            /// <summary>
            /// Always ends by closing the wizard, whatever status comes back, after at most one
            /// alert per attempt. Only the offline case can run the request again.
            /// </summary>
            private void Activate(WizardWindow window)
            {
                // Shows a blocking alert with a single OK button. The activation flow continues
                // only after the user dismisses it.
                void ShowOkAlert(string firstLine, string secondLine)
                {
                    var okAlert = new AlertWindow { Owner = window, FirstLine = firstLine, SecondLine = secondLine };
                    okAlert.SetRightButton("OK", okAlert.Close);
                    okAlert.ShowDialog();
                }

                // Surrounding whitespace is removed before sending, so " ABC-123 " is sent as
                // "ABC-123".
                var regCode = window.RegCode.Text.Trim();

                // The loop exists only for the offline retry. Every other case reaches the break
                // at the bottom after one pass.
                while (true)
                {
                    var alert = new AlertWindow { Owner = window };
                    // A null or unlisted status string falls through to the default case.
                    switch (Activator.Instance.ActivateOnline(regCode))
                    {
                        // EndDialog(true) from "Try again" makes ShowDialog return true, which
                        // continues the loop with a new request. "Activate later", or closing the
                        // alert with no result (null, read as false), leaves the loop.
                        case "+OFFLINE":
                            alert.FirstLine = "Activation failed";
                            alert.SecondLine = "Activation server cannot be reached. Check your Internet connection and/or Firewall settings.";
                            alert.SetLeftButton("Activate later", () => { alert.EndDialog(false); });
                            alert.SetRightButton("Try again", () => { alert.EndDialog(true); });
                            if (alert.ShowDialog().GetValueOrDefault())
                            {
                                continue;
                            }
                            // This break leaves only the switch. The break after the switch then
                            // ends the loop.
                            break;
                        case "KEY_BANNED":
                            ShowOkAlert("Activation error", "This activation code was banned.\nFeel free to send questions to support@vendor.example");
                            break;
                        case "CANT_FIND_KEY_CODE":
                            ShowOkAlert("Activation error", "Can't activate application with this code.\nThe activation code you are using is not valid.\nFeel free to contact us at support@vendor.example");
                            break;
                        case "KEY_NOT_FOR_THIS_VERSION":
                        case "UNKNOWN_PRODUCT":
                            ShowOkAlert("Activation error", "Can't activate application with this code.\nThis activation code is intended for a different product or version.\nFeel free to send questions to support@vendor.example");
                            break;
                        // All of these statuses share one generic message that tells the user to
                        // contact support.
                        case "NO_REQUEST_HID":
                        case "NO_REQUEST_KEY_CODE":
                        case "NO_REQUEST_PRODUCT_ID":
                        case "NO_REQUEST_PRODUCT_VERSION":
                        case "UNKNOWN_LICENSE":
                        case "CANT_SAVE_ACTIVATION_RECORD":
                        case "CANT_UPDATE_ACTIVATION_RECORD":
                            ShowOkAlert("Activation error", "Can't activate application.\nPlease email us at support@vendor.example");
                            break;
                        case "NO_AVAILABLE_ACTIVATIONS":
                            // This is the only case that sets a title on the alert.
                            alert.Title = "Activation failed";
                            alert.FirstLine = "The number of activations for current code has reached its maximum.";
                            // The placeholder is replaced with the right button's label, so the
                            // text names the "Update information" button the user sees.
                            alert.SecondLine = "To update information about your activated systems click on \"{update_info_button}\" button below.".Replace("{update_info_button}", "Update information");
                            alert.SetLeftButton("Activate later", () => { alert.EndDialog(false); });
                            alert.SetRightButton("Update information", () => { alert.EndDialog(true); });
                            // Opens the CHANGE_HID link only when the user picks "Update
                            // information". Either way, the wizard then closes.
                            if (alert.ShowDialog().GetValueOrDefault())
                            {
                                Url.CHANGE_HID.Open();
                            }
                            break;
                        // A "0" status is handled the same as ALREADY_ACTIVATED and shows the
                        // success message.
                        case "0":
                        case "ALREADY_ACTIVATED":
                            ShowOkAlert("Activation successful!", "Thank you for activating full version of CloudMounter. You can now enjoy all great features it offers.");
                            break;
                        // Treated as a successful activation that carries a clock warning, not as
                        // an error.
                        case "+BADTIME":
                            ShowOkAlert("Activation", "The application is activated successfully.\n\nHowever activation server has detected that local time on your computer is set incorrectly. Please make sure that date and time are set correctly on this computer.\n\nFeel free to send questions to support@vendor.example");
                            break;
                        // Sets the expired step as DataContext, but the window still closes after
                        // the loop.
                        case "DEMO_IS_OVER":
                            window.DataContext = new ExpiredViewModel();
                            break;
                        default:
                            ShowOkAlert("Activation error", "Can't activate application. Check your activation code.\nFeel free to send questions to support@vendor.example");
                            break;
                    }

                    // Ends the loop after any case that did not continue.
                    break;
                }

                window.Close();
            }
        }

        /// <summary>
        /// The hyperlink does the same thing as the default button in every step.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Model.OnDefaultButtonClick(this);
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            Model.OnDefaultButtonClick(this);
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            Model.OnRightButtonClick(this);
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            Model.OnLeftButtonClick(this);
        }
    }
}
