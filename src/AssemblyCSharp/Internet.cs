/*
 * Reports whether the internet is reachable by reading from a fixed public site and checking that
 * response headers came back; any exception counts as unreachable.
 */
using System.Net;

namespace AssemblyCSharp
{
	public static class Internet
	{
		public static bool IsReachable
		{
			get
			{
				WebClient client = null;
				System.IO.Stream stream = null;
				try
				{
					client = new WebClient();
					stream = client.OpenRead("http://www.google.com");
					return client.ResponseHeaders != null && client.ResponseHeaders.Count > 0;
				}
				catch
				{
					return false;
				}
				finally
				{
					if(client != null) client.Dispose();
					if(stream != null) stream.Dispose();
				}
			}
		}
	}
}
