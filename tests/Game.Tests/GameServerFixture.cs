using System;
using System.IO;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>One server stand-in process (stubs/GameServer) for the tests of a collection, as Start runs it.</summary>
	public sealed class GameServerFixture : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "cmt-server-" + Guid.NewGuid().ToString("N"));
		private readonly ServerProcess m_Server;

		public string Url { get { return m_Server.Url; } }

		public GameServerFixture()
		{
			m_Server = new ServerProcess(m_Dir, Path.Combine(Resources.Folder, "Bundles"));
		}

		public void Dispose()
		{
			m_Server.Dispose();
			try { Directory.Delete(m_Dir, true); } catch (IOException) { }
		}
	}

	[CollectionDefinition("GameServer")]
	public class GameServerCollection : ICollectionFixture<GameServerFixture> { }
}
