/*
 * Gives every test a fresh program: invariant culture, a reset engine and log, its own temporary
 * data folder, random seed 1 and the registered scenes. The promo address points at loopback port
 * 1 until StartServer swaps in a live server. Dispose stops the server, resets the engine and
 * deletes the folder. Tests run one at a time because this state is static.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>A fresh run of the program: an empty scene, its own data folder, a fixed seed, the host's scenes.</summary>
public abstract class Play : IDisposable
{
	protected readonly string DataDir = Path.Combine (Path.GetTempPath (), "slots-test-" + Guid.NewGuid ().ToString ("N"));
	protected PromoServer Server;
	/// <summary>
	/// These bytes are served as banner.png and compared byte for byte with what the game saves.
	/// </summary>
	protected static readonly byte[] BannerBytes = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };

	protected Play ()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset ();
		Engine.Log.Clear ();
		Engine.Output = null;
		Directory.CreateDirectory (DataDir);
		Application.persistentDataPath = DataDir;
		UnityEngine.Random.InitState (1);
		Setting.ServerUrl = "http://127.0.0.1:1/crosspromo/";
		Scenes.Register ();
	}

	/// <summary>Starts the promo-server stand-in on a free loopback port with this config, and points the game at it.</summary>
	protected void StartServer (string _ConfigJson)
	{
		// Binding port 0 lets the OS pick a free port, which is read and then released for the
		// server.
		TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop ();
		File.WriteAllText (Path.Combine (DataDir, "promo.json"), _ConfigJson);
		File.WriteAllBytes (Path.Combine (DataDir, "banner.png"), BannerBytes);
		Server = new PromoServer (Path.Combine (DataDir, "promo.json"), port);
		Server.Start ();
		Setting.ServerUrl = Server.Url + "crosspromo/";
	}

	protected void Run (params string[] _Commands)
	{
		foreach (string command in _Commands)
			Commands.Execute (command);
	}

	protected static GameObject Obj (string _Name)
	{
		foreach (GameObject go in Engine.Objects)
			if (go.name == _Name)
				return go;
		// Null means no object has that name, which tests use to check that a part is absent.
		return null;
	}

	protected static bool Printed (string _Line)
	{
		return Engine.Log.Contains (_Line);
	}

	public virtual void Dispose ()
	{
		if (Server != null)
			Server.Stop ();
		Engine.Reset ();
		Directory.Delete (DataDir, true);
	}
}
