using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine and its own persistent folder.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Reset();
		Directory.CreateDirectory(m_DataPath);
		Application.persistentDataPath = m_DataPath;
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(m_DataPath, true);
	}
}
