using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Meltara.CloudMounter.Ui.Crypto;
using Meltara.CloudMounter.Ui.Properties;

namespace Meltara.CloudMounter.Ui.Activator
{
	/// <summary>
	/// The 14-day trial and the online activation. The licence is kept in license.txt in the data
	/// folder, a name=value a line: trial (when the trial started), seen (the last time the program
	/// saw), and once a code is activated, code and hid (the hardware ID it was activated on).
	/// </summary>
	public class Activator
	{
		const int TRIAL_DAYS = 14;
		const string DEMO = "demo";

		public static Activator Instance { get; } = new Activator(Logs.DataFolder, Settings.Default.LicenseServer);

		readonly string file;
		readonly string server;
		readonly string hid = Hash.HardwareId();
		readonly Dictionary<string, string> licence;
		Action callback;

		public Activator(string folder, string server)
		{
			file = Path.Combine(folder, "license.txt");
			this.server = server;
			if (File.Exists(file))
			{
				licence = File.ReadAllLines(file).Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair[1]);
			}
			else
			{
				licence = new Dictionary<string, string>();
				licence["trial"] = licence["seen"] = DateTime.UtcNow.ToString("o");
				Save();
			}
		}

		public string LicenseStatus { get; private set; }

		public int DaysLimit
		{
			get { return Math.Max(0, TRIAL_DAYS - (int)(DateTime.UtcNow - Time("trial")).TotalDays); }
		}

		public bool IsExpired
		{
			get { return DaysLimit == 0; }
		}

		public bool IsDemoKey
		{
			get { return !licence.TryGetValue("code", out var code) || code == DEMO; }
		}

		/// <summary>
		/// "reactivate" sends the activated code again, "demo" asks for the demo key. Only a success
		/// keeps the code as the licence.
		/// </summary>
		public string ActivateOnline(string code)
		{
			if (code == "reactivate")
				code = licence.TryGetValue("code", out var activated) ? activated : DEMO;

			string answer;
			try
			{
				using (var client = new WebClient())
				{
					answer = Encoding.UTF8.GetString(client.UploadValues(server, new NameValueCollection
					{
						{ "hid", hid },
						{ "key_code", code },
						{ "product_id", "CloudMounter" },
						{ "product_version", Assembly.GetExecutingAssembly().GetName().Version.ToString() },
					})).Trim();
				}
			}
			catch (WebException)
			{
				answer = "+OFFLINE";
			}

			if (answer == "0" || answer == "ALREADY_ACTIVATED" || answer == "+BADTIME")
			{
				licence["code"] = code;
				licence["hid"] = hid;
				Save();
			}
			return LicenseStatus = answer;
		}

		public void UpdateStatus()
		{
			var now = DateTime.UtcNow;
			if (now < Time("seen"))
			{
				// The time seen stays, so setting the clock back keeps showing.
				LicenseStatus = "+BACKWARDTIME";
			}
			else
			{
				LicenseStatus = IsDemoKey || licence["hid"] == hid ? "0" : "+WRONG_HID";
				licence["seen"] = now.ToString("o");
				Save();
			}
			callback?.Invoke();
		}

		public void UpdateStatusAsync(Action callback)
		{
			this.callback = callback;
			Task.Run(UpdateStatus);
		}

		DateTime Time(string name)
		{
			return DateTime.Parse(licence[name], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllLines(file, licence.Select(pair => pair.Key + "=" + pair.Value));
		}
	}
}
