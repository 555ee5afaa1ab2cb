using System;
using System.Diagnostics;
using System.IO;

namespace Start
{
	/// <summary>The game's server stand-in (stubs/GameServer) as a child process on 127.0.0.1.</summary>
	public sealed class ServerProcess : IDisposable
	{
		private readonly Process m_Process;

		/// <summary>Its address, e.g. http://127.0.0.1:40123</summary>
		public string Url { get; }

		/// <summary>Starts GameServer.dll (beside this program) on the port (0: a free one) with its state in dataDir, serving the bundles under bundleDir.</summary>
		public ServerProcess(string dataDir, string bundleDir, int port = 0)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "GameServer.dll"), "--port", port.ToString(), "--data", dataDir, "--bundles", bundleDir, "--quiet", "1" })
				info.ArgumentList.Add(a);
			m_Process = Process.Start(info);
			string line = m_Process.StandardOutput.ReadLine();
			const string prefix = "listening ";
			if (line == null || !line.StartsWith(prefix))
			{
				Dispose();
				throw new InvalidOperationException("GameServer did not start: " + line);
			}
			Url = line.Substring(prefix.Length).TrimEnd('/');
		}

		public void Dispose()
		{
			try { if (!m_Process.HasExited) m_Process.Kill(true); m_Process.WaitForExit(5000); } catch (InvalidOperationException) { }
			m_Process.Dispose();
		}
	}
}
