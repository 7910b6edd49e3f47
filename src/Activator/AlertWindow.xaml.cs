/*
 * A dialog with two text lines and up to two buttons. SetLeftButton and SetRightButton each set a
 * caption, attach a click action and make their button visible. EndDialog sets the dialog result,
 * which closes a window shown with ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltara.CloudMounter.Ui.Activator
{
	/// <summary>
	/// Two lines of text and up to two buttons. A button that is not set stays hidden.
	/// </summary>
	public partial class AlertWindow : Window
	{
		public AlertWindow()
		{
			InitializeComponent();
		}

		public string FirstLine
		{
			get { return FirstLineText.Text; }
			set { FirstLineText.Text = value; }
		}

		public string SecondLine
		{
			get { return SecondLineText.Text; }
			set { SecondLineText.Text = value; }
		}

		public void SetLeftButton(string caption, Action action)
		{
			SetButton(LeftButton, caption, action);
		}

		public void SetRightButton(string caption, Action action)
		{
			SetButton(RightButton, caption, action);
		}

		public void EndDialog(bool result)
		{
			DialogResult = result;
		}

		static void SetButton(Button button, string caption, Action action)
		{
			button.Content = caption;
			// Each call adds another handler, so a button set twice runs both actions on a click.
			button.Click += (sender, e) => action();
			button.Visibility = Visibility.Visible;
		}
	}
}
