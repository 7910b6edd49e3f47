using System.ComponentModel;

namespace Meltara.CloudMounter.Ui.Model
{
	public class Drive : INotifyPropertyChanged
	{
		bool isMounted;

		public Drive(string kind)
		{
			Kind = kind;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string Kind { get; }

		public DriveOptions Options { get; } = new DriveOptions();

		public string MountPoint { get; set; }

		public bool IsMounted
		{
			get { return isMounted; }
			set
			{
				isMounted = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsMounted)));
			}
		}

		/// <summary>
		/// The Connections menu lists drives with no template.
		/// </summary>
		public override string ToString()
		{
			return Kind;
		}
	}

	public class DriveOptions
	{
		public CloudOptions CloudOptions { get; } = new CloudOptions();
	}

	public class CloudOptions
	{
		/// <summary>
		/// False for a new drive, true once it has mounted.
		/// </summary>
		public bool IsConfigured { get; set; }
	}
}
