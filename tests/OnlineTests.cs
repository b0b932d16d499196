/*
 * Runs the game's online features against a local ASP.NET Core app built by WebServer.Create.
 * xUnit creates one webServer for this test class and hands it to every test, so they all share
 * one port and one running app. The port goes into http_proxy before the app starts, so the game's
 * requests are routed to it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static game;

// The web stand-in on a free port of this machine, reached through http_proxy as the game does.
public class webServer : IDisposable
{
	readonly int port;
	WebApplication app;

	public webServer()
	{
		// Binding port 0 makes the system pick a free loopback port; the listener is stopped at
		// once so the app can bind that port itself.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		start();
	}

	public void start()
	{
		// A new app is built on each call, so start can bring the server back on the same port
		// after Dispose.
		app = WebServer.Create(new[] { "--urls", "http://127.0.0.1:" + port });
		app.Start();
	}

	public void Dispose() => app.StopAsync().Wait();
}

public class OnlineTests : IClassFixture<webServer>
{
	readonly webServer server;

	public OnlineTests(webServer server)
	{
		this.server = server;
	}

	[Fact]
	public void register_and_login_store_the_account_encrypted()
	{
		start("set Account/register/email ann@example.com", "set Account/register/pass secret", "set Account/register/repass secret", "send Account register");
		Assert.Equal("Success", text("Account/title"));
		// Kept so the end of the test can check that logging in leaves this value unchanged.
		string dlc = PlayerPrefs.GetString("campaing_dlc");
		play("send Account register");
		Assert.Equal("Error", text("Account/title"));
		foreach (string repass in new[] { "other", "sec" })
		{
			// The password gets the first three letters of each repeat value, and the mismatch
			// message is checked after each register.
			play("set Account/register/pass " + repass.Substring(0, 3), "set Account/register/repass " + repass, "send Account register");
			Assert.Equal("Passwords mismatch!", text("Account/message"));
		}

		play("set Account/login/email ann@example.com", "set Account/login/pass wrong", "send Account login");
		Assert.Equal(("Error", "Wrong password"), (text("Account/title"), text("Account/message")));
		play("set Account/login/pass secret", "send Account login");
		Assert.Equal("ann@example.com", text("Account/title"));
		// The probe goes through ZPlayerPrefs with the same text as the email, so equal raw
		// PlayerPrefs strings show the email was saved through ZPlayerPrefs too.
		ZPlayerPrefs.SetString("probe", "ann@example.com");
		Assert.Equal(PlayerPrefs.GetString("probe"), PlayerPrefs.GetString("email"));
		Assert.NotEqual("", PlayerPrefs.GetString("campaing_money"));
		Assert.Equal(dlc, PlayerPrefs.GetString("campaing_dlc"));
	}

	[Fact]
	public void the_leaderboard_lists_registered_players_and_takes_the_stats_sent()
	{
		start("send Leaderboard checkIfSteamID");
		Assert.True(shown("Leaderboard/unregistered"));
		play("send Leaderboard openRegister");

		play("set Leaderboard/register/id 76561190000000002", "send Leaderboard verifyRegister");
		Assert.True(shown("Leaderboard/board"));
		Assert.StartsWith("UNUSUALS: ", text("Leaderboard/board/ranks/1/stat"));
		// Counts the rows, of the ten ranks, whose nick is not "Empty Slot"; four must be filled.
		Assert.Equal(4, Enumerable.Range(1, 10).Count(i => text("Leaderboard/board/ranks/" + i + "/nick") != "Empty Slot"));
		Assert.NotNull(at("Leaderboard/board/ranks/1/avatar").GetComponent<Image>().sprite);

		// The store purchase is made before category 1 is requested, and the top row must then
		// show the money stat.
		play("active Coordinator/store true", "click Coordinator/store/items/glacier_crate", "send Coordinator doPurchase", "set Leaderboard/board/category 1", "send Leaderboard startRequest");
		Assert.Equal(("KeyTurner", "MONEY: $5"), (text("Leaderboard/board/ranks/1/nick"), text("Leaderboard/board/ranks/1/stat")));

		play("set Leaderboard/register/id 42", "send Leaderboard verifyRegister");
		Assert.Equal("", PlayerPrefs.GetString("steamid"));

		// Set before restart so the new start reads it; with ten rows on a page, page 2 begins at
		// position 11.
		PlayerPrefs.SetInt("RankPage", 2);
		restart("set Leaderboard/register/id 76561190000000002", "send Leaderboard verifyRegister");
		Assert.Equal("#11", text("Leaderboard/board/ranks/1/pos"));
	}

	[Fact]
	public void the_price_of_an_item_comes_from_the_market()
	{
		start();
		give("harbor_wrench", "frost_bow");
		play("click Coordinator/main/inventory/grid/0", "send Coordinator/options/price startPerform");
		Assert.Equal("$0.12", text("Coordinator/options/price"));
		play("click Coordinator/main/inventory/grid/1", "send Coordinator/options/price startPerform");
		Assert.Equal("Not Found :(", text("Coordinator/options/price"));

		// Stopping the server checks that a failed request also shows "Not Found :("; finally
		// starts it again for later tests that share the fixture.
		server.Dispose();
		try
		{
			play("click Coordinator/main/inventory/grid/0", "send Coordinator/options/price startPerform");
			Assert.Equal("Not Found :(", text("Coordinator/options/price"));
		}
		finally
		{
			server.start();
		}
	}
}
