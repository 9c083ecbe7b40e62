using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Live matches: the engine is one per process, so each player is a host process of its own
/// (Host.dll from this test's output folder) on its own data folder, driven by the host's commands,
/// both against the in-process server stand-in and its Photon relay.
/// </summary>
public class LiveTests
{
	const string T20 = "0 1.02", T19 = "-0.315 -0.97", D12 = "-0.97 1.335", Miss = "3 3";

	/// <summary>One host process; Do sends a command and returns its answer.</summary>
	sealed class Player : IDisposable
	{
		readonly string _server, _data;
		Process _process;
		readonly StringBuilder _log = new StringBuilder();
		public readonly string Name;

		public Player(string server, string name)
		{
			_server = server;
			Name = name;
			_data = Path.Combine(Path.GetTempPath(), "darts-live-" + Guid.NewGuid().ToString("N"));
			Launch();
		}

		void Launch()
		{
			var info = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--server", _server, "--data", _data }) info.ArgumentList.Add(a);
			_process = Process.Start(info);
			_process.ErrorDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
			_process.BeginErrorReadLine();
		}

		/// <summary>The host answers an unknown command with one line, which marks the end of the answer before it.</summary>
		public string Do(string command)
		{
			_process.StandardInput.WriteLine(command);
			_process.StandardInput.WriteLine("end-of-answer");
			var answer = new StringBuilder();
			while (true)
			{
				var read = _process.StandardOutput.ReadLineAsync();
				if (!read.Wait(TimeSpan.FromSeconds(60)) || read.Result == null) Assert.Fail(Name + ": no answer to " + command + Log());
				if (read.Result == "unknown command: end-of-answer") return answer.ToString();
				answer.AppendLine(read.Result);
			}
		}

		public string Screen()
		{
			return Do("screen");
		}

		public string WaitFor(string text, float seconds = 30f, Player other = null)
		{
			for (float t = 0f; t < seconds; t += 0.5f)
			{
				string screen = Screen();
				if (screen.Contains(text)) return screen;
				Do("wait 0.5");
				if (other != null) other.Do("wait 0.5");
			}
			Assert.Fail(Name + ": '" + text + "' not shown; screen:\n" + Screen() + Log());
			return null;
		}

		string Log()
		{
			lock (_log) { string s = _log.ToString(); return "\nlog:\n" + s.Substring(Math.Max(0, s.Length - 3000)); }
		}

		/// <summary>
		/// Signs up, then starts again logged in (the sign-up's closing popup and the home page's first
		/// popup overlap in MenuManager's popup list, so a fresh start is the clean home page).
		/// </summary>
		public void SignUp()
		{
			WaitFor("page: LoginPage");
			Do("click LoginPage LoginSydalor_OnClick");
			Do("click LoginPopup SydalorSignup_OnClick");
			Do("type Signup_Email " + Name.ToLower() + "@example.com");
			Do("type Signup_Username " + Name);
			Do("type Signup_Password pw12345");
			Do("click LoginPopup Signup_OnClick");
			WaitFor("Username: " + Name);
			Do("wait 2");
			Quit();
			Launch();
			WaitFor("Username: " + Name);
			Do("wait 2");
		}

		public void GoLive()
		{
			Do("click HomePage PageRequiresOnline LiveLocationPage");
			Do("wait 1");
			Do("click LiveLocationPage LocationItem_OnClick LocalLocation");
		}

		/// <summary>Three darts; the other side steps along so it shows the same darts.</summary>
		public void Turn(Player other, params string[] darts)
		{
			foreach (string dart in darts)
			{
				Do("throw " + dart);
				Do("wait 0.6");
				other.Do("wait 0.6");
			}
			for (int i = 0; i < 6; i++) { Do("wait 0.5"); other.Do("wait 0.5"); }
		}

		void Quit()
		{
			_process.StandardInput.WriteLine("quit");
			if (!_process.WaitForExit(20000)) _process.Kill(true);
		}

		public void Dispose()
		{
			if (!_process.HasExited) Quit();
			_process.Dispose();
			try { Directory.Delete(_data, true); } catch (IOException) { }
		}
	}

	/// <summary>Both sign up; Alice searches first and opens the room, Bob joins it; both pay in and the leg starts.</summary>
	static (Player alice, Player bob) Match(TestServer server)
	{
		var alice = new Player(server.Url, "Alice");
		var bob = new Player(server.Url, "Bob");
		alice.SignUp();
		bob.SignUp();
		alice.GoLive();
		alice.WaitFor("Looking for opponents");
		alice.Do("wait 3");
		bob.GoLive();
		bob.WaitFor("PlayerScore2: 501", 40f, alice);
		alice.WaitFor("PlayerScore2: 501", 10f, bob);
		// The venue's intro cinematic, then Alice's turn.
		for (int i = 0; i < 10; i++) { alice.Do("wait 0.5"); bob.Do("wait 0.5"); }
		return (alice, bob);
	}

	static void Has(string screen, string text)
	{
		Assert.True(screen.Contains(text), "'" + text + "' not shown; screen:\n" + screen);
	}

	static JObject Admin(TestServer server, string path, int index = 0)
	{
		using (var http = new HttpClient())
		{
			JToken json = JToken.Parse(http.GetStringAsync(server.Url + path).Result);
			return (JObject)(json is JArray ? json[index] : json);
		}
	}

	[Fact]
	public void TwoPlayersMeetPlayALegInTurnAndTheWinnerTakesThePrize()
	{
		using (var server = new TestServer())
		{
			var (alice, bob) = Match(server);
			using (alice)
			using (bob)
			{
				JObject live = Admin(server, "/admin/live");
				Assert.Equal(200, (int)live["prize"]);
				Assert.False((bool)live["closed"]);

				// The room's master (Alice, who opened it) throws first; each screen shows both scores.
				bob.Do("throw " + T20);
				alice.Turn(bob, T20, T20, T20);
				string a = alice.Screen(), b = bob.Screen();
				Has(a, "PlayerScore1: 321");
				Has(a, "PlayerScore2: 501");
				Has(b, "PlayerScore1: 501");
				Has(b, "PlayerScore2: 321");
				bob.Turn(alice, T20, T20, Miss);
				Has(alice.Screen(), "PlayerScore2: 381");
				Has(bob.Screen(), "PlayerScore1: 381");
				alice.Turn(bob, T20, T20, T20);
				bob.Turn(alice, T20, T20, T20);
				alice.Turn(bob, T20, T19, D12);

				a = alice.WaitFor("YouWin: You Win!", 20f, bob);
				Has(a, "CoinText: 200");
				alice.WaitFor("CongratsText: Congratulations!", 10f, bob);
				alice.WaitFor("BalanceText: 300", 5f);
				b = bob.WaitFor("CongratsText: Better luck next time!", 10f);
				Has(b, "BalanceText: 100");
				// Alice levels up; closing that popup goes on to close the live game and raise her score.
				alice.WaitFor("popup: LevelUpPopup", 10f, bob);
				alice.Do("wait 2");
				alice.Do("click LevelUpPopup ClosePopup");
				alice.WaitFor("Perfect 501 Games", 10f, bob);
				alice.Do("wait 2");
				live = Admin(server, "/admin/live");
				Assert.True((bool)live["closed"]);
				Assert.Equal(live["master_uuid"], live["winner_uuid"]);
				JObject state = Admin(server, "/admin/state");
				Assert.Equal(200, (int)state["accounts"][0]["week_score"]);
				Assert.Equal(0, (int)state["accounts"][1]["week_score"]);

				// A rematch in the same room: asked by one, accepted by the other, paid again.
				alice.Do("click GameResultsOverlay RematchGame_OnClick");
				bob.WaitFor("Speech2Text: Rematch?", 5f, alice);
				bob.Do("click GameResultsOverlay RematchGame_OnClick");
				bob.WaitFor("PlayerScore1: 501", 40f, alice);
				a = alice.WaitFor("PlayerScore2: 501", 10f, bob);
				Has(a, "PlayerScore1: 501");
			}
		}
	}

	[Fact]
	public void APlayerWhoForfeitsMidMatchGivesTheOtherTheWin()
	{
		using (var server = new TestServer())
		{
			var (alice, bob) = Match(server);
			using (alice)
			using (bob)
			{
				alice.Turn(bob, T20, T20, T20);
				// Alice, the room's master, forfeits on Bob's turn.
				alice.Do("click X01UI(Clone) PauseButton_OnClick");
				alice.Do("click X01UI(Clone) LeaveButton_OnClick");
				alice.Do("click GeneralMessagePopup Button2_OnClick");

				string b = bob.WaitFor("YouWin: You Win!", 20f, alice);
				Has(b, "CoinText: 200");
				b = bob.WaitFor("CongratsText: Congratulations!", 10f, alice);
				Has(b, "Speech2Text: I have to go. Bye!");
				bob.WaitFor("BalanceText: 300", 5f);
				string a = alice.WaitFor("CongratsText: Better luck next time!", 10f);
				Has(a, "BalanceText: 100");

				// The master's results close the live game with Bob as the winner; Bob's raise his score.
				alice.Do("wait 6");
				bob.WaitFor("popup: LevelUpPopup", 10f, alice);
				bob.Do("wait 2");
				bob.Do("click LevelUpPopup ClosePopup");
				bob.Do("wait 3");
				JObject live = Admin(server, "/admin/live");
				Assert.True((bool)live["closed"]);
				Assert.Equal(live["opponent_uuid"], live["winner_uuid"]);
				Assert.Equal(200, (int)Admin(server, "/admin/state")["accounts"][1]["week_score"]);
			}
		}
	}

	[Fact]
	public void AVenueThePlayerCannotAffordOffersCoinsInsteadOfAMatch()
	{
		using (var server = new TestServer())
		{
			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginSydalor_OnClick");
			TestGame.Do("click LoginPopup SydalorSignup_OnClick");
			TestGame.Do("type Signup_Email cy@example.com");
			TestGame.Do("type Signup_Username Cy");
			TestGame.Do("type Signup_Password pw12345");
			TestGame.Do("click LoginPopup Signup_OnClick");
			TestGame.WaitFor("BalanceText: 200");
			TestGame.Wait(2f);
			TestGame.Do("click HomePage PageRequiresOnline LiveLocationPage");
			TestGame.Wait(1f);
			TestGame.Do("click LiveLocationPage LocationItem_OnClick GracelandLocation");
			string screen = TestGame.WaitFor("popup: GeneralMessagePopup", 5f);
			Assert.Contains("page: LiveLocationPage", screen);
			Assert.Contains("BalanceText: 200", screen);
			TestGame.Do("click GeneralMessagePopup Button2_OnClick");
			TestGame.WaitFor("overlay: CoinsOverlay", 5f);
		}
	}
}
