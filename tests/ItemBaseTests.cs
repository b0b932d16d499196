/*
 * Each test drives the game through the shared helpers. A fresh start builds the scene, inventory
 * rows are added, and commands are played as clicks and messages. The result is then read from the
 * scene's UI and from crateComposer.singleton.
 */
using UnityEngine;
using Xunit;
using static game;

public class ItemBaseTests
{
	const string grid = "Coordinator/main/inventory/grid/";

	[Fact]
	public void an_empty_slot_or_a_crate_without_its_key_does_nothing()
	{
		// The first click lands on slot 0 while the inventory is still empty; the second lands on
		// the crate given without its key.
		start("click " + grid + "0");
		give("glacier_crate");
		play("click " + grid + "0");
		Assert.False(shown("Coordinator/options"));
		Assert.False(shown("Coordinator/unlock"));
	}

	[Fact]
	public void a_contract_click_selects_and_unselects_only_items_of_its_grade()
	{
		start();
		give("rusty_compass", "rusty_compass");
		crateComposer.singleton.DataService.addItem("harbor_wrench", 2, 0, 0);
		// Moving to page 0 draws the row added straight through DataService into the grid, as give
		// does.
		play("send Coordinator movePage 0", "click " + grid + "0", "send Coordinator openContract", "click " + grid + "1");
		Assert.Equal("1/10 Selected", text("Coordinator/main/inventory/selected"));
		Assert.True(slot(1).selected);
		play("click " + grid + "2", "click " + grid + "1");
		Assert.Equal("1/10 Selected", text("Coordinator/main/inventory/selected"));
		Assert.Equal(2, crateComposer.singleton.contractList[0].state);
		play("click " + grid + "2");
		Assert.Empty(crateComposer.singleton.contractList);
	}

	[Fact]
	public void another_item_opens_its_options_for_the_price_and_collection()
	{
		start();
		crateComposer.singleton.DataService.addItem("tide_cutlass", 4, 1, 3);
		play("send Coordinator movePage 0", "click " + grid + "0");
		crateComposer cc = crateComposer.singleton;
		Assert.True(shown("Coordinator/options"));
		Assert.False(shown("Coordinator/options/melt"));
		Assert.Equal((slot(0), 2, "Tide Cutlass", 4, true, true), (cc.collection, cc.tempContract, cc.itemName, cc.itemState, cc.isStrange, cc.isUnusual));
	}
}
