// Stands in for UnityEngine.WWW: fetches file:// addresses and http:// addresses of this machine (loopback),
// at once (isDone is true when the constructor returns). Any other address answers an error, as with no
// network. The image is not decoded: LoadImageIntoTexture leaves the texture as it is.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly string m_Error;
		readonly byte[] m_Bytes = new byte[0];

		public WWW(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				m_Error = "Malformed URL: " + url;
			else if (uri.IsFile)
			{
				if (File.Exists(uri.LocalPath))
					m_Bytes = File.ReadAllBytes(uri.LocalPath);
				else
					m_Error = "Couldn't open file " + uri.LocalPath;
			}
			else if ((uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback)
			{
				try
				{
					using (HttpResponseMessage response = s_Client.GetAsync(uri).GetAwaiter().GetResult())
					{
						m_Bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if (!response.IsSuccessStatusCode)
							m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					m_Error = e.Message;
				}
			}
			else
				m_Error = "Could not resolve host: " + uri.Host;
		}

		public bool isDone { get { return true; } }
		public string error { get { return m_Error; } }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }

		public Texture2D texture { get { return new Texture2D(2, 2); } }

		public void LoadImageIntoTexture(Texture2D tex)
		{
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}
}
