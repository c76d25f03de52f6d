// Stand-in for the Unity engine: WWW, real HTTP through HttpClient, pointed only at the server named by GAME_NET_HOST.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// A coroutine waits on it with `yield return www`: as an IEnumerator it yields null until the request is done.
	public class WWW : IEnumerator, IDisposable
	{
		// host:port of the server on this machine that stands in for every outside server; unset means no network.
		internal const string HostVariable = "GAME_NET_HOST";

		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task request;
		volatile bool done;
		byte[] body = new byte[0];
		string failure;
		bool yielded;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			string host = Environment.GetEnvironmentVariable(HostVariable);
			if (string.IsNullOrEmpty(host))
			{
				failure = "no network";
				done = true;
				return;
			}
			string target = Redirect(url, host);
			HttpRequestMessage message;
			if (form == null)
			{
				message = new HttpRequestMessage(HttpMethod.Get, target);
			}
			else
			{
				message = new HttpRequestMessage(HttpMethod.Post, target);
				ByteArrayContent content = new ByteArrayContent(form.data);
				foreach (var h in form.headers)
					content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				message.Content = content;
			}
			request = Task.Run(() => Send(message));
		}

		public string url { get; }

		// The request runs on a background task. A request still running when isDone is read is waited for
		// (at most the client timeout), so on simulated time it ends within the frame it is first checked.
		public bool isDone
		{
			get
			{
				if (!done && request != null)
					request.Wait();
				return done;
			}
		}

		public string error { get { return isDone ? failure : null; } }

		public byte[] bytes { get { return isDone ? body : new byte[0]; } }

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public void Dispose()
		{
			cancel.Cancel();
		}

		// The scheme becomes http (the server here speaks plain HTTP), host and port become GAME_NET_HOST,
		// the path and query stay. A URL with no scheme is taken as http.
		static string Redirect(string url, string host)
		{
			if (url.IndexOf("://", StringComparison.Ordinal) < 0)
				url = "http://" + url;
			Uri original = new Uri(url);
			return "http://" + host + original.PathAndQuery;
		}

		async Task Send(HttpRequestMessage message)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token).ConfigureAwait(false))
				{
					body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e is OperationCanceledException ? "request aborted" : e.Message;
			}
			finally
			{
				message.Dispose();
				done = true;
			}
		}

		object IEnumerator.Current { get { return null; } }

		// A coroutine that yields a request resumes on a later frame at the earliest, as in Unity, even when
		// the answer is already here.
		bool IEnumerator.MoveNext()
		{
			if (!yielded)
				return yielded = true;
			return !isDone;
		}

		void IEnumerator.Reset()
		{
		}
	}
}
