using System;
using System.IO;
using System.Net;
using System.Text;
using System.Diagnostics;

using Engine.Sgml.Decoding;

namespace Engine.Sgml
{
	/// <summary>
	/// Provides a support of a URL redirection.
	/// </summary>
	internal sealed class UrlResolver
	{
		/// <summary>
		/// Creates new instance of the UrlResolver class.
		/// </summary>
		public UrlResolver()
		{
			// On .NET Framework, Encoding.Default is the system ANSI code page.
			Credentials = CredentialCache.DefaultCredentials;
			DefaultEncoding = Encoding.Default;
		}

		/// <summary>
		/// Gets or sets the network credentials that are sent to the host and used to authenticate the request.
		/// </summary>
		public ICredentials Credentials { get; set; }

		/// <summary>
		/// Gets or sets a resolved URL.
		/// </summary>
		public Uri ResolvedUrl { get; private set; }

		/// <summary>
		/// Gets or sets a default character encoding.
		/// </summary>
		public Encoding DefaultEncoding { get; set; }

		/// <summary>
		/// Resolves the specified relative URL by using the specified base URI.
		/// </summary>
		/// <param name="baseUrl">The base URI used to resolve the relative URI.</param>
		/// <param name="relativeUrl">The URI to resolve. The URI can be absolute or relative.</param>
		/// <returns>The absolute URI.</returns>
		public static Uri ResolveUrl(Uri baseUrl, string relativeUrl)
		{
			// An absolute string is returned without using baseUrl. A null relativeUrl makes the
			// Uri constructor throw.
			Uri url = new Uri(relativeUrl, UriKind.RelativeOrAbsolute);
			if (url.IsAbsoluteUri) return url;
            else
            {
                if (baseUrl == null) throw new InvalidOperationException("Could not resolve URL because specified address is relative and base URL is null.");
                return new Uri(baseUrl, url);
            }
        }

        /// <summary>
        /// Returns entity of the absolute URI.
        /// </summary>
        /// <param name="absoluteUri">The absolute URI.</param>
        /// <returns>The entity of the specified URI.</returns>
		public SgmlStream GetEntity(Uri absoluteUri)
		{
			string contentType;
			return GetEntity(absoluteUri, HttpRequestSettings.DefaultSettings, out contentType);
		}

		/// <summary>
		/// Returns entity of the absolute URI with specified settings.
		/// </summary>
		/// <param name="absoluteUri">The absolute URI.</param>
		/// <param name="settings">The settings of the HTTP request.</param>
		/// <param name="contentType">The MIME type of the Internet resource.</param>
		/// <returns>The entity of the specified URI.</returns>
		public SgmlStream GetEntity(Uri absoluteUri, HttpRequestSettings settings, out string contentType)
		{
			Guard.ArgumentNotNull(absoluteUri, "absoluteUri");
			if (!absoluteUri.IsAbsoluteUri) throw new ArgumentException("The Uniform resource identifier is not absolute.");
			Debug.Assert(DefaultEncoding != null, "The DefaultEncoding is null.");
			SgmlStream stream;

			switch(absoluteUri.Scheme)
			{
				case @"file":
					ResolvedUrl = absoluteUri;
					contentType = null;
					// A file is opened read-only and still readable by others. It has no content
					// type and is always decoded with DefaultEncoding.
					stream = new SgmlStream(new FileStream(absoluteUri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read), DefaultEncoding, SgmlStream.BufferSize);
					break;

				case @"http":
				case @"https":
					HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(absoluteUri);
					request.UserAgent = settings.UserAgent;
					request.Timeout = settings.Timeout;
					request.Proxy = settings.WebProxy;
					request.CookieContainer = settings.CookieContainer;
					// Credentials are sent only after the server challenges.
					request.PreAuthenticate = false;
					request.Credentials = Credentials;
					
					// Is it a POST method?
					if (settings.Method.Equals(@"POST", StringComparison.OrdinalIgnoreCase))
					{
						request.ContentType = settings.ContentType;
						request.Method = settings.Method;

						byte[] data = null;
						if (settings.Content == null)
						{
							data = new byte[0];
						}
						else data = DefaultEncoding.GetBytes(settings.Content);
						// The body is encoded with DefaultEncoding, whatever charset ContentType
						// names.
						Stream requestStream = request.GetRequestStream();
						requestStream.Write(data, 0, data.Length);
						requestStream.Close();
					}

					// If an Internet resource was found.
					WebResponse response = request.GetResponse();
					contentType = response.ContentType;
					// ResponseUri reflects any redirects that were followed, so ResolvedUrl can
					// differ from the requested URI.
					ResolvedUrl = response.ResponseUri;
					try
					{
						// The charset from Content-Type is used when it can be detected. Otherwise
						// DefaultEncoding applies.
						Encoding encoding = Detector.DetectEncoding(response.ContentType);
						if (encoding == null) encoding = DefaultEncoding;
						stream = new SgmlStream(response.GetResponseStream(), encoding, SgmlStream.BufferSize);
					}
					catch (SystemException error)
					{
						throw new WebException(@"An error occurred while returns the data stream from Internet resource.", error);
					}
					break;

				default: throw new NotSupportedException(string.Format(@"The scheme '{0}' is not supported.", absoluteUri.Scheme));
			}
			return stream;
		}
	}
}
