using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the host does (its own scene builder), on a fresh data folder, and
/// drives it with the host's commands.
/// </summary>
public static class TestGame
{
	public const string NoServer = "http://127.0.0.1:9";

	public static string DataDir { get; private set; }

	/// <summary>
	/// The game's (and its libraries') static fields as a new process has them, put back before each start so one
	/// test's events and singletons don't reach the next.
	/// </summary>
	static System.Collections.Generic.List<(System.Reflection.FieldInfo field, object value)> _statics;

	static void ResetStatics()
	{
		if (_statics == null)
		{
			_statics = typeof(MenuManager).Assembly.GetTypes()
				.Concat(typeof(Engine).Assembly.GetTypes().Where(t => t.Namespace == null || !t.Namespace.StartsWith("UnityEngine")))
				.Where(t => !t.IsGenericTypeDefinition)
				.SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral && !f.IsInitOnly)
				.Select(f => (f, f.GetValue(null))).ToList();
		}
		foreach (var s in _statics) s.field.SetValue(null, s.value);
	}

	public static void Start(string server = NoServer, string dataDir = null)
	{
		Engine.Reset();
		ResetStatics();
		DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "darts-test-" + Guid.NewGuid().ToString("N"));
		Program.Start(server, DataDir);
	}

	/// <summary>Starts again on the same data folder, as a restart of the program would.</summary>
	public static void Restart(string server = NoServer)
	{
		Program.Quit();
		Start(server, DataDir);
	}

	public static void Wait(float seconds)
	{
		Engine.Run(seconds);
	}

	public static string Screen()
	{
		return Program.ScreenText();
	}

	public static string Do(string command)
	{
		return Program.Command(command);
	}

	/// <summary>Waits (in game time) until the screen shows the text, or fails.</summary>
	public static string WaitFor(string text, float seconds = 20f)
	{
		for (float t = 0f; t < seconds; t += 0.25f)
		{
			string screen = Screen();
			if (screen.Contains(text)) return screen;
			Engine.Run(0.25f);
		}
		string last = Screen();
		Assert.Fail("'" + text + "' not shown; screen:\n" + last);
		return last;
	}
}

/// <summary>The server stand-in, in-process on a free loopback port.</summary>
public sealed class TestServer : IDisposable
{
	readonly WebApplication _app;
	public string Url { get; }

	public TestServer()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Url = "http://127.0.0.1:" + port;
		_app = StubServer.ServerApp.Build(new[] { "--urls", Url });
		_app.StartAsync().GetAwaiter().GetResult();
	}

	public void Dispose()
	{
		_app.StopAsync().GetAwaiter().GetResult();
	}
}
