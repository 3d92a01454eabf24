// Stand-in for the Unity engine: a real HTTP request; the setting GAME_SERVER_URL replaces the scheme and host of every URL.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		/// <summary>
		/// A request that runs past 60 seconds ends with the error "Request timeout", while Unity's
		/// WWW sets no time limit of its own.
		/// </summary>
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		/// <summary>
		/// Not part of Unity's WWW: counts the requests that have started and not yet finished,
		/// raised in the constructor before sending and lowered in the finally block of Send.
		/// </summary>
		internal static int s_inFlight;

		string m_url;
		Task m_task;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			m_url = url;
			HttpRequestMessage request = new HttpRequestMessage(form != null ? HttpMethod.Post : HttpMethod.Get, Redirect(url));
			if (form != null)
			{
				request.Content = form.ToContent();
			}
			System.Threading.Interlocked.Increment(ref s_inFlight);
			m_task = Send(request);
		}

		public static string Redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			Uri uri;
			if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				return url;
			}
			return server.TrimEnd('/') + uri.PathAndQuery;
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_error = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
			finally
			{
				System.Threading.Interlocked.Decrement(ref s_inFlight);
			}
		}

		public override bool keepWaiting
		{
			get { return !m_task.IsCompleted; }
		}

		public bool isDone
		{
			get { return m_task.IsCompleted; }
		}

		// Nothing reports partial progress here: 0 until the answer is in, then 1.
		public float progress
		{
			get { return m_task.IsCompleted ? 1f : 0f; }
		}

		public string url
		{
			get { return m_url; }
		}

		public string error
		{
			get { return m_task.IsCompleted ? m_error : null; }
		}

		public byte[] bytes
		{
			get { return m_task.IsCompleted ? m_bytes : new byte[0]; }
		}

		public string text
		{
			get { return m_task.IsCompleted ? Encoding.UTF8.GetString(m_bytes) : ""; }
		}

		// The answer is read whole as it comes: nothing is held to release.
		public void Dispose()
		{
		}
	}
}
