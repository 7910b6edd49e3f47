using System;
using System.Security.Cryptography;
using System.Text;

namespace Meltara.CloudMounter.Ui.Crypto
{
	public static class Hash
	{
		/// <summary>
		/// This computer's hardware ID: a hash of its name and processor count.
		/// </summary>
		public static string HardwareId()
		{
			using (var sha = SHA256.Create())
			{
				var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.ProcessorCount));
				return BitConverter.ToString(hash).Replace("-", "");
			}
		}
	}
}
