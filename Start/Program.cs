using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Start
{
	/// <summary>
	/// Starts the game as Unity would: the data folder, the server stand-in on this machine, the scenes, the Title scene,
	/// then the frame loop until Application.Quit or the given number of frames.
	/// Usage: Start [--data DIR] [--frames N]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Path.GetTempPath(), "cmt-data");
			int frames = -1;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": data = Path.GetFullPath(args[i + 1]); break;
					case "--frames": frames = int.Parse(args[i + 1]); break;
					default: Console.Error.WriteLine("usage: Start [--data DIR] [--frames N]"); return 2;
				}
			}
			Directory.CreateDirectory(data);
			Application.SetPersistentDataPath(data);
			Console.WriteLine("data folder " + data);

			using (ServerProcess server = GameScenes.StartServer(data))
			{
				Console.WriteLine("server stand-in " + server.Url);
				GameScenes.Register();
				SceneManager.LoadScene(GameScenes.FIRST_SCENE);
				while (!Engine.QuitRequested && (frames < 0 || Engine.FrameCount < frames))
				{
					Engine.Frame();
					Thread.Sleep(1);
				}
			}
			return 0;
		}
	}
}
