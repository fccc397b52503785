using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>A fresh run of the program: an empty scene, its own data folder, a fixed seed.</summary>
public abstract class Play : IDisposable
{
	protected readonly string DataDir = Path.Combine (Path.GetTempPath (), "slots-test-" + Guid.NewGuid ().ToString ("N"));

	protected Play ()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset ();
		Engine.Log.Clear ();
		Engine.Output = null;
		Directory.CreateDirectory (DataDir);
		Application.persistentDataPath = DataDir;
		UnityEngine.Random.InitState (1);
	}

	public virtual void Dispose ()
	{
		Engine.Reset ();
		Directory.Delete (DataDir, true);
	}
}
