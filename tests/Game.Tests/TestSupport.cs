/*
 * Gives each engine test a fresh engine loop and its own temporary persistent-data folder, removed
 * again on Dispose. LocalHttpServer stands in for the game server: bodies are registered per path
 * with Serve, answered from a background thread, and every request is recorded for later
 * assertions. Parallel test runs are turned off for the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh engine loop and data folder for each test.</summary>
	public abstract class EngineTest : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own GUID-named folder, so stored user data from one test
		/// cannot leak into another.
		/// </summary>
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "cmt-test-" + Guid.NewGuid().ToString("N"));

		protected EngineTest()
		{
			Engine.Reset();
			Engine.LogWriter = null;
			// Persistent data is redirected to DataDir before any test code runs.
			Application.SetPersistentDataPath(DataDir);
		}

		public virtual void Dispose()
		{
			Engine.Reset();
			// A folder that cannot be deleted is left behind rather than failing the test.
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}

	/// <summary>A small HTTP server on 127.0.0.1 that serves fixed bodies by path, counts the hits and keeps each request's path and query.</summary>
	public sealed class LocalHttpServer : IDisposable
	{
		private readonly HttpListener m_Listener = new HttpListener();
		private readonly Dictionary<string, byte[]> m_Bodies = new Dictionary<string, byte[]>();
		/// <summary>
		/// Hits is raised with Interlocked because the serving thread writes it while the test
		/// thread reads it.
		/// </summary>
		public int Hits;
		public readonly List<string> Requests = new List<string>();
		public string BaseUrl { get; }

		public LocalHttpServer()
		{
			// Ports are tried from a start point tied to the process id, for example process 12345
			// starts at 40345. The loop moves one port up after each HttpListenerException and
			// stops at the first port that starts.
			for (int port = 40000 + Environment.ProcessId % 1000; ; port++)
			{
				try
				{
					BaseUrl = "http://127.0.0.1:" + port + "/";
					// Clearing the prefixes drops the prefix of the port that just failed to
					// start.
					m_Listener.Prefixes.Clear();
					m_Listener.Prefixes.Add(BaseUrl);
					m_Listener.Start();
					break;
				}
				catch (HttpListenerException) { }
			}
			// A background thread does not keep the process alive after the tests end.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>
		/// A later body for the same path replaces the earlier one, even while the server is
		/// running.
		/// </summary>
		public void Serve(string path, byte[] body) { lock (m_Bodies) m_Bodies[path] = body; }

		private void Serve()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext ctx;
				// GetContext throws once the listener is stopped, and that ends the thread.
				try { ctx = m_Listener.GetContext(); } catch (Exception) { return; }
				lock (Requests) Requests.Add(ctx.Request.Url.PathAndQuery);
				Interlocked.Increment(ref Hits);
				byte[] body;
				// Bodies are looked up by path alone, while Requests keeps path and query. So
				// "/v1/init/exec?api0=user_init" is answered with the body served for
				// "/v1/init/exec".
				lock (m_Bodies) m_Bodies.TryGetValue(ctx.Request.Url.AbsolutePath, out body);
				// A path with no body gets an empty 404.
				ctx.Response.StatusCode = body == null ? 404 : 200;
				if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
		}

		/// <summary>
		/// Errors while stopping are ignored so that disposing never throws.
		/// </summary>
		public void Dispose() { try { m_Listener.Stop(); m_Listener.Close(); } catch (Exception) { } }
	}
}
