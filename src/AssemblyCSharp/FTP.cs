/*
 * Uploads one local file to an FTP server in binary mode and blocks until the server replies,
 * reporting success only for a 2xx status code.
 */
using UnityEngine;
using System.IO;
using System.Net;

namespace AssemblyCSharp
{
	public static class FTP
	{
		public static bool UploadFileSync(string url, string username, string password, string sourceFilePath, string destFilePath, out FtpStatusCode resultCode, int port = 21)
		{
			// Stays 0 when the source file is missing, because that path returns before any
			// request is made.
			resultCode = 0;

			// verify the file exists
			if(!File.Exists(sourceFilePath))
			{
				return false;
			}

			// create the request
			string urlAndPort = string.Format("ftp://{0}:{1}{2}", url, port, destFilePath);
			FtpWebRequest request = (FtpWebRequest)WebRequest.Create(urlAndPort);
			request.Method = WebRequestMethods.Ftp.UploadFile;

			// credentials
			request.UseBinary = true;
      		request.Credentials = new NetworkCredential(username, password); 

			// read the file into memory
			byte[] fileContents = File.ReadAllBytes(sourceFilePath);
			request.ContentLength = fileContents.Length;
			Stream requestStream = request.GetRequestStream();
			requestStream.Write(fileContents, 0, fileContents.Length);
			requestStream.Close();

			// send the request and check the status
			FtpWebResponse response = (FtpWebResponse)request.GetResponse();
			response.Close();
			resultCode = response.StatusCode;
			// CommandOK is 200, so this accepts codes 200 through 299.
			return resultCode >= FtpStatusCode.CommandOK && (int)resultCode < 300;
		}
	}
}
