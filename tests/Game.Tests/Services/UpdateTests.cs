/*
 * Runs UpdateManager's startup check against a free local port with nothing listening, and against
 * a small HttpListener. The listener answers every path with version 3 and serves a one-file zip.
 * Between starts, Engine.Reset and ResetGameStatics clear in-memory state, while files under
 * DataPath and saved prefs remain, so each second run shows what persisted. TARGET_URL is set
 * again after each reset, before the check runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Game.Base;
using Game.Base.Configs;
using UnityEngine;
using Xunit;

namespace Services
{
	// M19 (issue 8): the shipped configs put in place under persistentDataPath, the update check against the update
	// server (a tiny local one here), a newer version taken, and the shop config handed to ShopManager.
	public class UpdateTests : ServicesTest
	{
		static int FreePort()
		{
			// Port 0 lets the OS pick a free port, which is read and then released for the caller
			// to bind or leave unbound.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		// Answers every version request with version 3 at <url>x.zip, and serves the archive there.
		sealed class UpdateServer : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			/// <summary>
			/// The URL ends with "/" because HttpListener prefixes must.
			/// </summary>
			public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
			public readonly List<string> Requests = new List<string>();

			public UpdateServer(byte[] archive)
			{
				listener.Prefixes.Add(Url);
				listener.Start();
				// The serving loop runs as a background task so the test thread can keep stepping
				// the engine.
				Task.Run(async () =>
				{
					while (listener.IsListening)
					{
						HttpListenerContext context;
						// Dispose closes the listener, which makes the pending GetContextAsync
						// throw and ends the loop.
						try { context = await listener.GetContextAsync(); }
						catch (Exception) { return; }
						string path = context.Request.Url.AbsolutePath;
						// The list is written from the serving task, hence the lock.
						lock (Requests) Requests.Add(path);
						// Only /x.zip gets the archive. Any other path, such as
						// /knights/gameConfigs/0, gets the version JSON pointing back at x.zip.
						byte[] body = path == "/x.zip" ? archive
							: Encoding.UTF8.GetBytes("{\"latestVersion\":\"3\",\"latestVersionURL\":\"" + Url + "x.zip\"}");
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				});
			}

			public void Dispose() => listener.Close();
		}

		static string ShippedShopConfig => Resources.Load<TextAsset>("Configs/GameConfigs/ShopConfig").text;

		/// <summary>
		/// leaveOpen keeps the MemoryStream usable after the archive is disposed, which is when the
		/// zip is finished. ToArray therefore runs after both using blocks.
		/// </summary>
		static byte[] Zip(string name, string text)
		{
			var bytes = new MemoryStream();
			using (var archive = new ZipArchive(bytes, ZipArchiveMode.Create, true))
			using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
				writer.Write(text);
			return bytes.ToArray();
		}

		[Fact]
		public void FirstStartPutsConfigsInPlaceAndTheNextKeepsThemWhenTheServerCantBeReached()
		{
			// Nothing listens on this port, so the web check fails at once.
			string unreachable = "http://127.0.0.1:" + FreePort() + "/knights";
			WaitForUpdateInfoDownload.TARGET_URL = unreachable;

			Assert.True(RunStartupCheck());

			string shopConfig = Path.Combine(DataPath, "GameConfigs", "ShopConfig.xml");
			// One placed file is expected per config asset in Resources.
			Assert.Equal(Resources.LoadAll<TextAsset>("Configs/GameConfigs").Length, Directory.GetFiles(Path.Combine(DataPath, "GameConfigs")).Length);
			Assert.Equal(Resources.LoadAll<TextAsset>("Configs/Levels").Length, Directory.GetFiles(Path.Combine(DataPath, "Levels")).Length);
			// No update was taken, so the version stays at 0.
			Assert.Equal(0, UpdateManager.Instance.CurrentVersions.gameConfigs);
			Assert.Equal(15, ShopManager.Instance.OneLifePrice);
			// A failed check is tried again at the next start.
			Assert.Equal(DateTime.MinValue, PlayerParams.GetLastWebUpdateCheckTime(UpdateManager.GAME_CONFIGS_TYPE));

			// The placed file is edited to 16; the second start must keep it rather than copy the
			// shipped 15 over it.
			File.WriteAllText(shopConfig, ShippedShopConfig.Replace("<oneLifePrice>15<", "<oneLifePrice>16<"));
			Engine.Reset();
			ResetGameStatics();
			WaitForUpdateInfoDownload.TARGET_URL = unreachable;

			Assert.True(RunStartupCheck());
			Assert.Equal(16, ShopManager.Instance.OneLifePrice);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void NewerVersionFromTheServerIsTakenAndHandedToTheShopThenNotAskedAgainInsideTheInterval()
		{
			using var server = new UpdateServer(Zip("ShopConfig.xml", ShippedShopConfig.Replace("<oneLifePrice>15<", "<oneLifePrice>25<")));
			WaitForUpdateInfoDownload.TARGET_URL = server.Url + "knights";

			Assert.True(RunStartupCheck());

			// Each config type asks from version 0 and then fetches the archive, gameConfigs
			// before locationForest, and the same zip serves both.
			Assert.Equal(new[] { "/knights/gameConfigs/0", "/x.zip", "/knights/locationForest/0", "/x.zip" }, server.Requests);
			Assert.Equal(25, ShopManager.Instance.OneLifePrice);
			Assert.Equal(3, UpdateManager.Instance.CurrentVersions.gameConfigs);
			Assert.Equal(3, UpdateManager.Instance.CurrentVersions.locationForest);
			Assert.Contains("<oneLifePrice>25<", File.ReadAllText(Path.Combine(DataPath, "GameConfigs", "ShopConfig.xml")));

			// The next start, inside updateCheckIntervalInHours: no request, the taken versions stay.
			PlayerPrefs.Save();
			Engine.Reset();
			ResetGameStatics();
			WaitForUpdateInfoDownload.TARGET_URL = server.Url + "knights";

			Assert.True(RunStartupCheck());
			// Still four requests: the second start made none.
			Assert.Equal(4, server.Requests.Count);
			Assert.Equal(3, UpdateManager.Instance.CurrentVersions.gameConfigs);
			Assert.Equal(25, ShopManager.Instance.OneLifePrice);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
