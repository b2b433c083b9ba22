using System;
using System.Net;
using System.Diagnostics;


namespace Engine.Sgml
{
	/// <summary>
	/// Provides a simple settings for the HTTP request.
	/// </summary>
	public class HttpRequestSettings
	{
		/// <summary>
		/// A default HTTP method for the request.
		/// </summary>
		public static string DefaultMethod
		{
			get { return "GET"; }
		}

		/// <summary>
		/// A default request timeout in milliseconds.
		/// </summary>
		public static int DefaultTimeout
		{
			// 100000 ms is 100 seconds.
			get { return 100000; }
		}

		/// <summary>
		/// A default user agent string.
		/// </summary>
		public static string DefaultUserAgent
		{
			get { return @"Mozilla/4.0 (compatible;);"; }
		}

		/// <summary>
		/// Gets or sets the default settings for the HTTP request.
		/// </summary>
		public static HttpRequestSettings DefaultSettings { get; private set; }

        static HttpRequestSettings()
        {
            // One shared instance. Changing it affects every caller that uses the default
            // settings, such as UrlResolver.GetEntity(Uri).
            DefaultSettings = new HttpRequestSettings();
        }

		/// <summary>
		/// Initializes the new instance of the HttpRequestSettings.
		/// </summary>
		public HttpRequestSettings()
		{
			timeout = DefaultTimeout;
			method = DefaultMethod;
			UserAgent = DefaultUserAgent;
		}

		/// <summary>
		/// Gets the user agent for the HTTP request.
		/// </summary>
		public string UserAgent { get; set; }

		/// <summary>
		/// Gets or sets a storage for ‘Set-Cookie’ data.
		/// </summary>
		public CookieContainer CookieContainer { get; set; }

		/// <summary>
		/// Gets or sets the proxy server to use with the operation.
		/// </summary>
		public IWebProxy WebProxy { get; set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int timeout;

		/// <summary>
		/// Gets or sets the time-out value in milliseconds for the HTTP request.
		/// </summary>
		public int Timeout
		{
			get { return timeout; }
			set
			{
				// -1 is allowed as an infinite timeout, as HttpWebRequest accepts it. Any other
				// negative value throws.
				if (value < 0 && value != -1)
					throw new ArgumentOutOfRangeException("value");
				timeout = value;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string method;

		/// <summary>
		/// Gets or sets the method for the HTTP request.
		/// </summary>
		public string Method
		{
			get { return method; }
			set
			{
				// Null is rejected. The value is compared case-insensitively when the request is
				// built.
				Guard.ArgumentNotNull(value, "value");
				method = value;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string contentType;

		/// <summary>
		/// Gets or sets the MIME content type of the request.
		/// </summary>
		public string ContentType
		{
			get { return contentType; }
			set
			{
				// Starts out null, but once set it cannot be set back to null.
				Guard.ArgumentNotNull(value, "value");
				contentType = value;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string content;

		/// <summary>
		/// Gets or sets the request body.
		/// </summary>
		public string Content
		{
			get { return content; }
			set
			{
				// Null is allowed and is sent as an empty POST body.
				content = value;
			}
		}
	}
}
