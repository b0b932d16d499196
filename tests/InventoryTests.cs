/*
 * Plays the inventory, store, paging, delete, sort, stats, settings, pause and ad features through
 * the player's text commands. Each test calls start, sometimes with commands whose printed output
 * it returns, then feeds more commands with play. It checks texts, slot contents, data rows,
 * PlayerPrefs and the printed output. restart is used to check what survives into a second run,
 * and Advertisement.result is set directly to make the rewarded video come back skipped.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static game;

public class InventoryTests
{
	const string grid = "Coordinator/main/inventory/grid/";
	/// <summary>
	/// The page label reads current/unlocked pages, as in "1/2".
	/// </summary>
	const string pages = "Coordinator/main/inventory/pages/label";

	[Fact]
	public void first_start_then_second_start_keeps_items_and_version()
	{
		string screen = start("show");
		// The show output prints a Text as its quoted string, so the page label appears as label
		// "1/2".
		Assert.Contains("label \"1/2\"", screen);
		// A fresh page has twenty empty slots.
		Assert.Equal(20, Enumerable.Range(0, 20).Count(i => slot(i).item_name == ""));
		Assert.Contains("versioner", screen);
		Assert.Contains("Slider(1)", play("show Coordinator/settings"));

		give("harbor_crate", "rusty_compass");
		// quit ends the run, so restart starts the game again over the same saved state; the
		// version prompt must then stay hidden.
		play("send Coordinator updateVersion", "quit");
		restart();
		Assert.False(shown("Coordinator/versioner"));
		Assert.Equal(new[] { "harbor_crate", "rusty_compass" }, new[] { slot(0).item_name, slot(1).item_name });
	}

	[Fact]
	public void store_buys_crate_and_key_and_gives_a_free_purchase_every_20()
	{
		start("active Coordinator/store true", "send Coordinator checkIfVideo", "click Coordinator/store/items/glacier_crate");
		Assert.Equal("$4.99", text("Coordinator/checkingOut/main/mini/top/ITEM_PRICE"));
		Assert.Equal("Glacier Crate", text("Coordinator/checkingOut/main/mini/top/ITEM_NAME"));

		play("send Coordinator doPurchase");
		Assert.Equal(new[] { "glacier_crate", "glacier_key" }, names());
		Assert.Contains("$4.99", text("Coordinator/store/spent"));

		// Together with the first purchase, this makes five crate purchases, and the free panel
		// must then be showing.
		for (int i = 0; i < 4; i++)
		{
			play("click Coordinator/store/items/glacier_crate", "send Coordinator doPurchase");
		}
		Assert.True(shown("Coordinator/freePanel"));
		play("click Coordinator/store/items/harbor_key");
		Assert.Equal("FREE", text("Coordinator/checkingOut/main/ITEM_PRICE_B"));
		play("send Coordinator doPurchase");
		// 5 × $4.99 = $24.95: the free key adds nothing to the amount spent.
		Assert.Contains("$24.95", text("Coordinator/store/spent"));

		// With checkout set, a click buys at once. Rows: 5 purchases × 2 = 10, plus the free key =
		// 11, plus this crate and key = 13.
		play("send Coordinator setCheckOut true", "click Coordinator/store/items/harbor_crate");
		Assert.Equal(13, names().Length);
	}

	[Fact]
	public void a_full_inventory_buys_nothing()
	{
		start();
		// 38 rows plus one bought key makes 39; the second purchase must then add nothing.
		give(Enumerable.Repeat("rusty_compass", 38).ToArray());
		play("active Coordinator/store true", "click Coordinator/store/items/harbor_key", "send Coordinator doPurchase");
		Assert.Equal(39, names().Length);
		play("click Coordinator/store/items/harbor_key", "send Coordinator doPurchase");
		Assert.Equal(39, names().Length);
	}

	[Fact]
	public void pages_show_the_next_items_and_stay_within_the_unlocked_ones()
	{
		start();
		// Twenty-one rows: twenty fill page 1 and glacier_lantern starts page 2.
		give(Enumerable.Repeat("rusty_compass", 20).Append("glacier_lantern").ToArray());
		play("send Coordinator movePage 1");
		Assert.Equal("2/2", text(pages));
		Assert.Equal("glacier_lantern", slot(0).item_name);
		Assert.Equal("", slot(1).item_name);
		play("send Coordinator movePage 1");
		Assert.Equal("2/2", text(pages));
		// Paging is clamped to the unlocked pages: forward from 2/2 stays at 2/2, and -5 stops at
		// 1/2.
		play("send Coordinator movePage -5");
		Assert.Equal("1/2", text(pages));
	}

	[Fact]
	public void delete_asks_first_then_deletes_at_once_when_told_not_to_ask()
	{
		start();
		give("rusty_compass", "glacier_lantern", "harbor_crate");
		play("send Coordinator doDelete");
		// In delete mode, slot frames turn red.
		Assert.Equal("#BA1D1DFF", at(grid + "0/frame").GetComponent<Image>().color.ToString());
		play("click " + grid + "0");
		Assert.True(shown("Coordinator/deletePanel"));
		Assert.Equal(3, names().Length);
		// Nothing is removed until deleteObject confirms the delete.
		play("send Coordinator deleteObject");
		Assert.Equal(new[] { "glacier_lantern", "harbor_crate" }, names());

		// After the first delete, harbor_crate sits at slot 1; with confirmation off, clicking it
		// deletes it at once.
		play("send Coordinator setDelete false", "click " + grid + "1");
		Assert.Equal(new[] { "glacier_lantern" }, names());
		// Once delete mode is left, a click opens the item options instead of deleting.
		play("send Coordinator disableDelete", "click " + grid + "0");
		Assert.Single(names());
		Assert.True(shown("Coordinator/options"));
	}

	[Fact]
	public void removing_by_slot_takes_the_row_of_that_wear_and_strange_count()
	{
		start();
		crateComposer.singleton.DataService.addItem("harbor_wrench", 1, 0, 0);
		crateComposer.singleton.DataService.addItem("harbor_wrench", 3, 0, 1);
		crateComposer.singleton.DataService.addItem("harbor_wrench", 3, 0, 0);
		// Slot 2 is the third row, state 3 with strange count 0. Removal must take that row and
		// not the earlier state-3 row whose strange count is 1.
		play("send Coordinator movePage 0", "send Coordinator setDelete false", "send Coordinator doDelete", "click " + grid + "2");
		Assert.Equal(new[] { (1, 0), (3, 1) }, crateComposer.singleton.DataService.GetItems().Select(x => (x.state, x.strange)));
	}

	[Fact]
	public void sort_puts_the_slots_in_the_order_of_the_column()
	{
		start();
		give("storm_anchor", "rusty_compass", "brass_spyglass", "tide_cutlass");
		play("send Coordinator toggleSorting");
		Assert.True(shown("Coordinator/main/inventory/sorting/sortButton"));
		play("send Coordinator orderElements quality");
		// Sorting by quality puts the four slots in ascending order, 1 to 4.
		Assert.Equal(new[] { 1, 2, 3, 4 }, Enumerable.Range(0, 4).Select(i => slot(i).quality));
		play("send Coordinator orderElements name");
		// Sorting by name puts brass_spyglass first, ahead of rusty, storm and tide.
		Assert.Equal("brass_spyglass", slot(0).item_name);
	}

	[Fact]
	public void stats_show_counts_with_their_share_and_delete_stats_empties_all()
	{
		start();
		PlayerPrefs.SetInt("stat_unb", 4);
		PlayerPrefs.SetInt("stat_merc", 3);
		give("rusty_compass");
		play("send Coordinator movePage 1", "active Coordinator/stats true", "send Coordinator updateStats");
		Assert.Equal("Crates opened: 4", text("Coordinator/stats/fields/unb"));
		// The share is 3 of 4 crates opened, which is 75.00%.
		Assert.Equal("Mercenary: 3 %75.00", text("Coordinator/stats/fields/merc"));

		play("send Coordinator deleteStats");
		Assert.Equal("Mercenary: 0 %0", text("Coordinator/stats/fields/merc"));
		Assert.Empty(names());
		// deleteStats also empties the inventory and goes back to page 1.
		Assert.Equal("1/2", text(pages));
	}

	[Fact]
	public void settings_are_kept_for_the_next_start()
	{
		start("send Coordinator setVolume 0.5", "send Coordinator setCheckOut true", "send Coordinator setDelete false");
		// The pick sound plays at 0.7 of the set volume: 0.5 × 0.7.
		Assert.Equal(0.5f * 0.7f, GameObject.Find("picksound").GetComponent<AudioSource>().volume);
		string opened = play("send Coordinator rateThisApp", "send Coordinator openScoreboard", "send Coordinator exitGame", "show");
		Assert.Contains("OpenURL https://play.google.com", opened);
		Assert.Contains("Social.ShowLeaderboardUI", opened);
		// show always prints its timeScale line, so its absence proves that exitGame ended the run
		// before show ran.
		Assert.DoesNotContain("timeScale", opened);

		restart();
		Assert.Equal(0.5f, at("Coordinator/settings/volume").GetComponent<Slider>().value);
		Assert.True(at("Coordinator/store/checkout").GetComponent<Toggle>().isOn);
		Assert.False(at("Coordinator/settings/confirm_delete").GetComponent<Toggle>().isOn);
	}

	[Fact]
	public void pause_mutes_and_stops_time_once_and_resume_gives_both_back()
	{
		start("pause true");
		float time = Time.fixedTime;
		string again = play("pause true", "wait 1");
		// While paused, timeScale 0 makes each frame add 0 to fixedTime, so the 50 frames of wait
		// 1 leave the time unchanged. The second pause true must not pause again or print
		// anything.
		Assert.Equal((0f, 0f, time), (AudioListener.volume, Time.timeScale, Time.fixedTime));
		Assert.DoesNotContain("paused", again);
		play("pause false", "wait 1");
		Assert.Equal((1f, 1f), (AudioListener.volume, Time.timeScale));
		Assert.True(Time.fixedTime > time);
	}

	[Fact]
	public void rewarded_video_unlocks_a_page_and_turbo_counts_openings()
	{
		start("active Coordinator/store true", "send Coordinator checkIfVideo", "click Coordinator/store/items/itemad");
		Assert.Equal("Video Ad", text("Coordinator/checkingOut/main/mini/top/ITEM_PRICE"));
		play("send Coordinator doPurchase");
		// A watched video unlocks a third page.
		Assert.Equal("1/3", text(pages));

		play("click Coordinator/store/items/turbo", "send Coordinator doPurchase");
		int turbo = PlayerPrefs.GetInt("turboMode");
		Assert.InRange(turbo, 3, 6);
		give("harbor_crate", "harbor_key");
		play("click " + grid + "0", "send Coordinator takeKeys", "send Coordinator doOpenCrate");
		// Each crate opening uses up one turbo count.
		Assert.Equal(turbo - 1, PlayerPrefs.GetInt("turboMode"));
		PlayerPrefs.SetInt("turboMode", 0);
		play("send Coordinator doTurbo");
		Assert.InRange(PlayerPrefs.GetInt("turboMode"), 3, 6);

		// An interstitial comes after at most 9 openings, every time.
		string ads = play(Enumerable.Repeat("send Coordinator doAd", 100).ToArray());
		// If an interstitial comes after at most 9 openings, 100 openings give at least 11 shows,
		// and the output then splits into more than 11 parts.
		Assert.True(ads.Split("Advertisement.Show interstitial").Length > 11);

		Advertisement.result = ShowResult.Skipped;
		play("active Coordinator/checkOutPanel true", "click Coordinator/store/items/itemadb", "send Coordinator doPurchase");
		Assert.False(shown("Coordinator/checkOutPanel/video"));
		// A skipped rewarded video hides the video panel and unlocks no page, so the label stays
		// at 1/3.
		Assert.Equal("1/3", text(pages));
	}
}
