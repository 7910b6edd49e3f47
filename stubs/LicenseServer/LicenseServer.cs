// Stand-in for the activation server, which can't be had here: an HTTP server on 127.0.0.1, on
// the port given as its argument, that answers every activation request with a refusal.
using System.IO;
using System.Net;
using System.Text;
using System.Web;

public static class LicenseServer
{
	public static void Main(string[] args)
	{
		var listener = new HttpListener();
		listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
		listener.Start();
		while (true)
		{
			var context = listener.GetContext();
			var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
			var answer = Encoding.UTF8.GetBytes(
				string.IsNullOrEmpty(form["hid"]) ? "NO_REQUEST_HID" :
				string.IsNullOrEmpty(form["key_code"]) ? "NO_REQUEST_KEY_CODE" :
				string.IsNullOrEmpty(form["product_id"]) ? "NO_REQUEST_PRODUCT_ID" :
				string.IsNullOrEmpty(form["product_version"]) ? "NO_REQUEST_PRODUCT_VERSION" :
				"CANT_FIND_KEY_CODE");
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}
	}
}
