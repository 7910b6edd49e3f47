/*
 * Tests Activator's licence rules against a temporary folder. Each test writes license.txt
 * directly to set trial, seen, code and hid. Activation is pointed either at an unused loopback
 * port or at a LicenseServer that refuses every code.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Activator = Meltara.CloudMounter.Ui.Activator.Activator;
using Xunit;

public class LicenceTests
{
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	static string Address(int port) => $"http://127.0.0.1:{port}/";

	/// <summary>
	/// A loopback port that nothing listens on.
	/// </summary>
	static int FreePort()
	{
		// Port 0 lets the system pick a free port. Stopping the listener releases the port, so
		// connections to it are refused.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	Activator WithLicence(params string[] lines)
	{
		File.WriteAllLines(Path.Combine(folder, "license.txt"), lines);
		return new Activator(folder, Address(FreePort()));
	}

	[Fact]
	public void FirstRunIsTheDemoKeyWithTheWholeTrial()
	{
		var activator = new Activator(folder, Address(FreePort()));
		var called = new ManualResetEventSlim();
		// The callback runs on a task after UpdateStatus, so waiting for it makes the asserts see
		// the new status.
		activator.UpdateStatusAsync(called.Set);

		Assert.True(called.Wait(TimeSpan.FromSeconds(10)));
		Assert.Equal("0", activator.LicenseStatus);
		Assert.True(activator.IsDemoKey);
		// A new licence starts the trial now, so 14 minus 0 whole days gives 14.
		Assert.Equal(14, activator.DaysLimit);
		Assert.False(activator.IsExpired);
	}

	[Fact]
	public void TrialStartedFifteenDaysAgoIsExpired()
	{
		// Fifteen days back gives 14 - 15 = -1, which Math.Max clamps to 0.
		var start = DateTime.UtcNow.AddDays(-15).ToString("o");
		var activator = WithLicence("trial=" + start, "seen=" + start);

		Assert.Equal(0, activator.DaysLimit);
		Assert.True(activator.IsExpired);
	}

	[Fact]
	public void ClockEarlierThanTheLastTimeSeenIsBackwardTime()
	{
		// Seen is a day ahead, so UpdateStatus reports backward time and leaves seen unchanged.
		var activator = WithLicence("trial=" + DateTime.UtcNow.ToString("o"), "seen=" + DateTime.UtcNow.AddDays(1).ToString("o"));
		activator.UpdateStatus();

		Assert.Equal("+BACKWARDTIME", activator.LicenseStatus);
	}

	[Fact]
	public void CodeActivatedOnAnotherComputerIsWrongHid()
	{
		var now = DateTime.UtcNow.ToString("o");
		var activator = WithLicence("trial=" + now, "seen=" + now, "code=ABCD-1234", "hid=ANOTHER");
		activator.UpdateStatus();

		Assert.False(activator.IsDemoKey);
		Assert.Equal("+WRONG_HID", activator.LicenseStatus);
	}

	[Fact]
	public void ActivationWithNoServerIsOffline()
	{
		var activator = new Activator(folder, Address(FreePort()));

		// The refused connection raises a WebException, which ActivateOnline maps to +OFFLINE.
		Assert.Equal("+OFFLINE", activator.ActivateOnline("ABCD-1234"));
		Assert.Equal("+OFFLINE", activator.LicenseStatus);
	}

	[Fact]
	public void RefusalOfTheServerIsTheStatusAndLeavesTheLicence()
	{
		var port = FreePort();
		Task.Run(() => LicenseServer.Main(new[] { port.ToString() }));
		var activator = new Activator(folder, Address(port));
		// The file is read before activation so that the final assert can compare it.
		var licence = File.ReadAllText(Path.Combine(folder, "license.txt"));

		// The stand-in may still be starting.
		Assert.True(SpinWait.SpinUntil(() => activator.ActivateOnline("ABCD-1234") != "+OFFLINE", TimeSpan.FromSeconds(10)));
		Assert.Equal("CANT_FIND_KEY_CODE", activator.LicenseStatus);
		Assert.True(activator.IsDemoKey);
		// CANT_FIND_KEY_CODE is not a success answer, so license.txt is not rewritten.
		Assert.Equal(licence, File.ReadAllText(Path.Combine(folder, "license.txt")));
	}
}
