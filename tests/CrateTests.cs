/*
 * Plays the crate features through the player's text commands and checks what the game shows and
 * stores afterwards. Each test calls start, usually seeds items with give or the data service's
 * addItem, sends click, send and active commands with play, and reads results through the game
 * helpers at, text, shown, slot and names. Results are checked in three places: the scene's texts,
 * images and colours, the inventory rows held by the data service, and the PlayerPrefs counters.
 * One test instead calls crateDrops.openItem thousands of times and checks the grade odds by
 * counting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static game;

public class CrateTests
{
	/// <summary>
	/// Slot objects are named by index under this path, so grid + "1" is the second slot on the
	/// page.
	/// </summary>
	const string grid = "Coordinator/main/inventory/grid/";
	/// <summary>
	/// The inventory rows live here; tests read them after play to see what the game stored.
	/// </summary>
	static DataService data => crateComposer.singleton.DataService;
	/// <summary>
	/// The crateDrops component sits on the object named by the crate's id under
	/// Coordinator/Crates.
	/// </summary>
	static crateDrops crate(string id) => at("Coordinator/Crates/" + id).GetComponent<crateDrops>();

	[Fact]
	public void opening_a_crate_takes_crate_and_key_and_shows_the_loot()
	{
		start();
		give("harbor_crate", "harbor_key");
		// The crate and key are given in that order, so slot 0 is the crate and slot 1 the key;
		// clicking either one must open the same unlock panel naming both.
		foreach (int clicked in new[] { 1, 0 })
		{
			play("click " + grid + clicked);
			Assert.Equal("USING <color=#9AFD59FF>Harbor Crate</color>\r\nON <color=#71A2EDFF>Harbor Key</color>", text("Coordinator/unlock/panel/text"));
			Assert.Equal("harbor_crate", at("Coordinator/unlock/panel/crate/Image").GetComponent<Image>().sprite.name);
			Assert.Equal("harbor_key", at("Coordinator/unlock/panel/key/Image").GetComponent<Image>().sprite.name);
		}

		// takeKeys must come before doOpenCrate. The test then switches from the unlock panel to
		// the loot panel itself with active before it reads the loot texts.
		play("send Coordinator takeKeys", "send Coordinator doOpenCrate", "active Coordinator/unlock false", "active Coordinator/loot true");
		// Single proves that the crate and key are used up and that only the unboxed drop is left
		// as a row.
		ItemDB row = data.GetItems().Single();
		crateDrops.Drops drop = crate("harbor_crate").drops.Single(d => d.id == row.name);
		Assert.Equal("YOU <color=#FC673FFF>UNBOXED</color>:", text("Coordinator/loot/title"));
		// The grade name is picked by quality minus one; for example, quality 2 gives index 1,
		// "Commando".
		Assert.EndsWith(drop.name + "\n<size=20>" + new[] { "Mercenary", "Commando", "Assasin", "Elite" }[drop.quality - 1] + " Grade.</size>", text("Coordinator/loot/content/name"));
		Assert.StartsWith("Level ", text("Coordinator/loot/content/level"));
		// For item class 2, the description shows the wear text from qld indexed by the row's
		// state; for any other class it shows the drop's own description.
		Assert.Equal(drop.item_class == 2 ? crateDrops.qld[row.state] : drop.description, text("Coordinator/loot/content/description"));
		Assert.Equal(row.unusual > 0, at("Coordinator/loot/content/unusual").GetComponent<Image>().enabled);
		Assert.Equal(row.strange > 0, at("Coordinator/loot/content/strange").GetComponent<Image>().enabled);
		Assert.Equal(StringTable.singleton.getColor(drop.quality), at(grid + "0/frame").GetComponent<Image>().color);
		// Each click on a crate or its key counts as an unboxing.
		Assert.Equal(2, PlayerPrefs.GetInt("stat_unb"));
		// The per-grade counter follows the same index; quality 4 gives "stat_elite", and it is 1
		// after one opening.
		Assert.Equal(1, PlayerPrefs.GetInt("stat_" + new[] { "merc", "comm", "ass", "elite" }[drop.quality - 1]));

		give("glacier_crate", "glacier_key");
		// After doGameplay, clicking the new key must show the idle warning instead of opening the
		// unlock panel.
		play("send Coordinator doGameplay", "click " + grid + "1");
		Assert.Equal("You can't open a crate while you idle", text("Coordinator/playingWarning/text"));
	}

	[Fact]
	public void a_full_set_makes_a_badge_that_keeps_an_unusual_mark()
	{
		start();
		// rusty_compass gets a nonzero third argument here, and the badge made from the set must
		// come out with unusual 1.
		data.addItem("rusty_compass", 0, 2, 0);
		// Together with the rusty_compass added above, these four items complete the five drops
		// that the collection test lists for the Harbor Crate. Rows fill slots in order, so slot 5
		// is the crate.
		give("harbor_wrench", "tide_cutlass", "brass_spyglass", "storm_anchor", "harbor_crate", "harbor_key");
		play("click " + grid + "5", "send Coordinator takeKeys", "send Coordinator doOpenCrate");
		Assert.True(shown("Coordinator/badgeCreator"));

		play("send Coordinator purgeBadge");
		// purgeBadge must leave just two rows, one of them the badge.
		Assert.Equal(2, names().Length);
		ItemDB badge = data.GetItems().Single(x => x.name == "harbor_crate_gold");
		Assert.Equal((1, 0, 6, "Badge"), (badge.unusual, badge.strange, badge.quality, badge.crate));
		// The badge shows in one of the first two slots with item class 4.
		Assert.Equal(4, Enumerable.Range(0, 2).Select(slot).Single(s => s.item_name == "harbor_crate_gold").itemClass);
	}

	[Fact]
	public void ten_items_of_a_grade_trade_up_for_one_of_the_next_grade()
	{
		start();
		// This gives twelve rows: ten rusty_compass at slots 0–9, then tide_cutlass at 10 and
		// glacier_lantern at 11.
		give(Enumerable.Repeat("rusty_compass", 10).Concat(new[] { "tide_cutlass", "glacier_lantern" }).ToArray());
		play("click " + grid + "0", "send Coordinator openContract");
		// Opening a contract leaves tide_cutlass out of the grid, so glacier_lantern moves up from
		// slot 11 to slot 10 and slot 11 is empty.
		Assert.Equal("0/10 Selected", text("Coordinator/main/inventory/selected"));
		Assert.Equal("glacier_lantern", slot(10).item_name);
		Assert.Equal("", slot(11).item_name);

		// Slots 0–8 select nine compasses; the contract window must stay hidden until the tenth
		// click at slot 9.
		for (int i = 0; i < 9; i++)
		{
			play("click " + grid + i);
		}
		Assert.Equal("9/10 Selected", text("Coordinator/main/inventory/selected"));
		Assert.Equal("#FFB61AFF", at(grid + "8/frame").GetComponent<Image>().color.ToString());
		Assert.False(shown("Coordinator/contracter"));
		play("click " + grid + "9");
		Assert.True(shown("Coordinator/contracter"));

		string output = play("send Coordinator setCrateContract harbor_crate", "send Coordinator doOpenCrate");
		Assert.Equal("YOU <color=#FC673FFF>RECEIVED</color>:", text("Coordinator/loot/title"));
		// The ten compasses are gone and one tide_cutlass has been added after the two untouched
		// rows.
		Assert.Equal(new[] { "tide_cutlass", "glacier_lantern", "tide_cutlass" }, names());
		Assert.Equal(1, data.GetItems()[2].state);
		Assert.Equal(1, PlayerPrefs.GetInt("stat_contr"));
		Assert.Contains("Social.ReportScore grp.contractsdone 1", output);
	}

	[Fact]
	public void a_contract_can_be_left_and_is_not_opened_while_idling()
	{
		start();
		give("rusty_compass", "tide_cutlass");
		// The contract view hides tide_cutlass at slot 1; cancelContract must bring it back.
		play("click " + grid + "0", "send Coordinator openContract");
		Assert.Equal("", slot(1).item_name);
		play("send Coordinator cancelContract");
		Assert.False(shown("Coordinator/main/inventory/selected"));
		Assert.Equal("tide_cutlass", slot(1).item_name);

		play("send Coordinator doGameplay", "send Coordinator openContract");
		Assert.Equal("You can't open a contract while you idle", text("Coordinator/playingWarning/text"));
	}

	[Fact]
	public void melting_a_badge_draws_from_grade_3()
	{
		start();
		data.addItem("harbor_crate_gold", 0, 0, 0, 6, "Badge");
		// movePage 0 comes first in each test that adds rows straight through the data service,
		// before the grid is read or clicked.
		play("send Coordinator movePage 0", "click " + grid + "0");
		Assert.True(shown("Coordinator/options/melt"));
		// Melting removes the badge and opens the contract window without any selected items.
		play("send Coordinator doMelting");
		Assert.Empty(names());
		Assert.True(shown("Coordinator/contracter"));
		play("send Coordinator setCrateContract glacier_crate", "send Coordinator doOpenCrate");
		// With glacier_crate chosen, the melt must yield exactly snow_goggles.
		Assert.Equal(new[] { "snow_goggles" }, names());
	}

	[Fact]
	public void idling_levels_strange_items_and_drops_new_ones()
	{
		start();
		data.addItem("harbor_wrench", 2, 0, 1);
		// doGameplay starts idling; the delete and store buttons must be disabled while it runs.
		play("send Coordinator movePage 0", "send Coordinator doGameplay");
		Assert.False(at("Coordinator/main/inventory/delete").GetComponent<Button>().interactable);
		Assert.False(at("Coordinator/main/bar/storeButton").GetComponent<Button>().interactable);

		// 120 seconds at 0.02 per frame is 6000 frames of idling.
		play("wait 120");
		ItemDB[] rows = data.GetItems().ToArray();
		Assert.True(rows[0].strange > 1);
		Assert.True(rows.Length > 2);
		// Each new row is either a state-0 name from the composer's droplist or a Harbor Crate
		// drop with wear state 3 or 4.
		Assert.All(rows.Skip(1), x => Assert.True(x.state == 0 ? crateComposer.singleton.droplist.Contains(x.name) : at("Coordinator/Crates").GetComponent<crateDrops>().drops.Any(d => d.id == x.name) && x.state is 3 or 4));
		Assert.False(at("Coordinator/main/bar/storeButton").GetComponent<Button>().interactable);

		// A second doGameplay ends idling and must enable the store button again.
		play("send Coordinator doGameplay");
		Assert.True(at("Coordinator/main/bar/storeButton").GetComponent<Button>().interactable);
	}

	[Fact]
	public void the_collection_lists_the_crates_drops_and_marks_the_owned_ones()
	{
		start();
		give("rusty_compass", "frost_bow");
		// The last click is rusty_compass, so the collection shown is the Harbor Crate's; the
		// owned compass is marked with a leading ►.
		foreach (int clicked in new[] { 1, 0 })
		{
			play("click " + grid + clicked, "send Coordinator showCollection");
		}

		Transform list = GameObject.Find("contentCollection").transform;
		Assert.Equal("Harbor Crate", text("Coordinator/collection/window/title"));
		Assert.Equal(new[] { "Harbor Wrench", "►Rusty Compass", "Tide Cutlass", "Brass Spyglass", "Storm Anchor" }, Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<Text>().text));
		// The fifth entry, Storm Anchor, must be drawn in grade 4's colour.
		Assert.Equal(StringTable.singleton.getColor(4), list.GetChild(4).GetComponent<Text>().color);
	}

	[Fact]
	public void open_item_makes_each_grade_rarer_and_gives_wear_only_to_class_2()
	{
		start();
		// Twenty thousand draws make strictly falling counts from grade 1 to grade 4 almost
		// certain, and still let grade 4 appear at least once.
		crateDrops.Drops[] draws = Enumerable.Range(0, 20000).Select(_ => crate("glacier_crate").openItem()).ToArray();
		int[] counts = Enumerable.Range(1, 4).Select(q => draws.Count(d => d.quality == q)).ToArray();
		Assert.True(counts[0] > counts[1] && counts[1] > counts[2] && counts[2] > counts[3] && counts[3] > 0, string.Join(",", counts));
		// Only class-2 drops carry a wear state, from 1 to 5; every other class has state 0.
		Assert.All(draws, d => Assert.True(d.item_class == 2 ? d.state >= 1 && d.state <= 5 : d.state == 0));
		Assert.All(draws, d => Assert.NotNull(d.spr));
	}
}
