/*
 * Reads the game's JSON data file and creates the whole object tree by hand: a string table, a
 * Coordinator holding crateComposer and its panels, a Crates object with one crateDrops per crate
 * plus the idle pool, an Account with login fields and a Leaderboard. Each helper at the end makes
 * a named child under a parent. Later scripts reach these objects by name or by child index, so
 * the names and the order in which children are added matter. Most panels start inactive through
 * hide, while main, its inventory and bar stay active. Program calls build before Player.Run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

// Builds the scene that the engine would load (shared/scene.md) and fills the components' fields from
// the game's data file.
public static class sceneBuilder
{
	/// <summary>
	/// colors maps numbers written as text to colour strings, crates lists each crate with its
	/// drops, idle holds drop ids for the idle pool, and droplist passes unchanged to
	/// crateComposer.
	/// </summary>
	public class gameData
	{
		public Dictionary<string, string> colors;
		public crateData[] crates;
		public string[] idle;
		public string[] droplist;
	}

	public class crateData
	{
		public string id, name, key, keyName;
		public float price, keyPrice;
		public List<crateDrops.Drops> drops;
	}

	public static void build(string dataFile)
	{
		// IncludeFields lets System.Text.Json fill these public fields; names match
		// case-sensitively by default, so the file's keys must be spelled as the fields are.
		gameData data = JsonSerializer.Deserialize<gameData>(File.ReadAllText(dataFile), new JsonSerializerOptions { IncludeFields = true });
		Player.Reset();
		// MonoBehaviour.describe looks these names up with GetField, so each must be a public
		// field of itemBase; a slot then prints as itemBase(item_name=... state=... ...).
		Player.shownFields["itemBase"] = new[] { "item_name", "state", "strange", "unusual", "quality", "itemClass" };

		StringTable table = new GameObject("StringTable").AddComponent<StringTable>();
		// Each crate gives two entries, its id with its name and its key with keyName; drop names
		// are not added.
		table.db = data.crates.SelectMany(c => new[] { new StringTable.Strings { id = c.id, data = c.name }, new StringTable.Strings { id = c.key, data = c.keyName } }).ToArray();
		// Each colour key goes through int.Parse, so a key that is not a whole number throws
		// FormatException.
		table.colorTypes = data.colors.Select(c => new StringTable.ColorTypes { id = int.Parse(c.Key), color = c.Value }).ToArray();

		GameObject coordinator = new GameObject("Coordinator");
		crateComposer cc = coordinator.AddComponent<crateComposer>();
		// itemBase.selectItem compares a clicked item's name against these crate and key ids to
		// open a crate.
		cc.crateDefinition = data.crates.Select(c => new crateComposer.CrateSystem { crate = c.id, key = c.key }).ToArray();
		cc.droplist = data.droplist;
		cc.font_to_use = new Font();
		cc.texturePool = new List<crateComposer.TexturePool>();

		cc.main = child(coordinator, "main");
		// title must be main's first child and inventory its second, with selected first in
		// inventory, because itemBase.selectForContract writes the count through
		// main.GetChild(1).GetChild(0).
		text(cc.main, "title", "INVENTORY");
		GameObject inventory = child(cc.main, "inventory");
		hide(text(inventory, "selected", "0/10 Selected").gameObject);
		text(child(inventory, "pages"), "label", "1/2");
		cc.invAccess = child(inventory, "grid");
		cc.invAccess.AddComponent<GridLayoutGroup>();
		for (int i = 0; i < 20; i++)
		{
			GameObject slot = child(cc.invAccess, i.ToString());
			slot.AddComponent<Button>();
			slot.AddComponent<itemBase>();
			// The frame is the slot's first child and the icon is the frame's first child, the
			// path itemBase.buildSprite follows with GetChild(0).GetChild(0).
			GameObject frame = image(slot, "frame").gameObject;
			image(frame, "icon");
			image(frame, "unusual");
			image(frame, "strange");
		}
		text(button(inventory, "idle"), "label", "IDLE");
		text(button(inventory, "delete"), "label", "DELETE");
		hide(child(inventory, "cancelContract"));
		cc.sortButton = hide(child(child(inventory, "sorting"), "sortButton"));
		GameObject bar = child(cc.main, "bar");
		button(bar, "settingsButton");
		button(bar, "storeButton");

		GameObject crates = child(coordinator, "Crates");
		// Each id in data.idle is taken from all crates' drops. An id in no crate makes First
		// throw InvalidOperationException, and an id in two crates takes the first crate's Drops
		// object itself, not a copy.
		List<crateDrops.Drops> allDrops = data.crates.SelectMany(c => c.drops).ToList();
		crates.AddComponent<crateDrops>().drops = data.idle.Select(id => allDrops.First(d => d.id == id)).ToList();
		foreach (crateData crate in data.crates)
		{
			// The child is named by the crate id, and crateDrops.getSprite loads from files/ plus
			// that GameObject's name, so a crate with id c reads its art under files/c in
			// Resources; the idle pool's folder is files/Crates.
			child(crates, crate.id).AddComponent<crateDrops>().drops = crate.drops;
		}
		GameObject contracts = child(crates, "contracts");
		contracts.AddComponent<crateDrops>();
		contracts.AddComponent<contractDrop>();

		cc.getLoot = hide(child(coordinator, "loot"));
		GameObject content = child(cc.getLoot, "content");
		image(content, "item");
		text(content, "name");
		text(content, "level");
		text(content, "description");
		child(content, "ok");
		image(content, "unusual");
		image(content, "strange");
		text(cc.getLoot, "title");

		cc.store = hide(child(coordinator, "store"));
		text(cc.store, "spent");
		child(cc.store, "checkout").AddComponent<Toggle>();
		text(cc.store, "title", "STORE");
		GameObject items = child(cc.store, "items");
		foreach (crateData crate in data.crates)
		{
			// Every crate gets two store buttons, one for the crate and one for its key, each
			// named and made unique by its id.
			storeItem(items, crate.id, crate.id, crate.price, crate.name);
			storeItem(items, crate.key, crate.key, crate.keyPrice, crate.keyName);
		}
		foreach (string ad in new[] { "itemad", "itemadb" })
		{
			GameObject item = storeItem(items, ad, string.Empty, -1, "Extra Page");
			image(item, "Image");
			text(item, "Text", "Watch a video");
		}
		storeItem(items, "turbo", "turbo_mode", -1, "Turbo Mode");

		cc.unlock = hide(child(coordinator, "unlock"));
		GameObject panel = child(cc.unlock, "panel");
		text(panel, "text");
		image(child(panel, "crate"), "Image");
		image(child(panel, "key"), "Image");

		cc.checkingOut = hide(child(coordinator, "checkingOut"));
		GameObject checkoutMain = child(cc.checkingOut, "main");
		GameObject top = child(child(checkoutMain, "mini"), "top");
		text(top, "ITEM_PRICE");
		text(top, "ITEM_NAME");
		text(checkoutMain, "ITEM_PRICE_B");

		cc.checkOutPanel = hide(child(coordinator, "checkOutPanel"));
		child(cc.checkOutPanel, "video");

		cc.options = hide(child(coordinator, "options"));
		text(cc.options, "price").gameObject.AddComponent<itemStore>();
		cc.meltButton = child(cc.options, "melt");

		cc.noClick = hide(child(coordinator, "noClick"));
		cc.freePanel = hide(child(coordinator, "freePanel"));
		cc.deletePanel = hide(child(coordinator, "deletePanel"));
		cc.versioner = hide(child(coordinator, "versioner"));
		cc.contracter = hide(child(coordinator, "contracter"));
		cc.badgeCreator = hide(child(coordinator, "badgeCreator"));

		cc.settings = hide(child(coordinator, "settings"));
		child(cc.settings, "volume").AddComponent<Slider>();
		child(cc.settings, "confirm_delete").AddComponent<Toggle>();

		cc.collectionPanel = hide(child(coordinator, "collection"));
		GameObject window = child(cc.collectionPanel, "window");
		text(window, "title");
		child(child(child(window, "scroll"), "viewport"), "contentCollection");

		cc.playingWarning = hide(child(coordinator, "playingWarning"));
		text(cc.playingWarning, "text");

		GameObject fields = child(hide(child(coordinator, "stats")), "fields");
		string[][] labels = { new[] { "title", "STATS" }, new[] { "unb", "Crates opened" }, new[] { "unus", "Unusuals" }, new[] { "stra", "Stranges" }, new[] { "contr", "Contracts" }, new[] { "merc", "Mercenary" }, new[] { "comm", "Commando" }, new[] { "ass", "Assassin" }, new[] { "elite", "Elite" } };
		foreach (string[] label in labels)
		{
			text(fields, label[0], label[0] == "title" ? label[1] : label[1] + ": 0");
		}

		foreach (string sound in new[] { "playsound", "selectsound", "picksound" })
		{
			// These stay active roots, so itemBase.selectItem can reach selectsound through
			// GameObject.Find.
			new GameObject(sound).AddComponent<AudioSource>();
		}

		GameObject account = new GameObject("Account");
		login_system login = account.AddComponent<login_system>();
		GameObject loginPanel = child(account, "login");
		login.loginEmail = input(loginPanel, "email");
		login.loginPass = input(loginPanel, "pass");
		login.regPanel = child(account, "register");
		login.regEmail = input(login.regPanel, "email");
		login.regPass = input(login.regPanel, "pass");
		login.regRePass = input(login.regPanel, "repass");
		login.title = text(account, "title");
		login.message = text(account, "message");

		GameObject leaderboard = new GameObject("Leaderboard");
		webService web = leaderboard.AddComponent<webService>();
		hide(child(leaderboard, "unregistered"));
		GameObject register = hide(child(leaderboard, "register"));
		text(register, "text", "Enter your Steam ID");
		input(register, "id");
		text(leaderboard, "title", "LEADERBOARD");
		GameObject board = hide(child(leaderboard, "board"));
		web.dropDown = child(board, "category").AddComponent<Dropdown>();
		web.dropDown.options = new[] { "Unusuals", "Money", "Contracts", "Elite" }.Select(o => new Dropdown.OptionData(o)).ToList();
		web.leaderBoard = child(board, "ranks");
		for (int i = 1; i <= 10; i++)
		{
			GameObject rank = child(web.leaderBoard, i.ToString());
			rank.AddComponent<userRank>();
			image(rank, "avatar");
			text(rank, "nick");
			text(rank, "stat");
			text(rank, "pos");
		}
	}

	static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// A new GameObject starts among the roots; SetParent takes it off that list and adds it to
		// the parent's children, so roots holds only top-level objects.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static GameObject hide(GameObject go)
	{
		// GameObject.Find skips the children of an inactive object, because it keeps to objects
		// active in the hierarchy.
		go.SetActive(false);
		return go;
	}

	static Text text(GameObject parent, string name, string value = "")
	{
		Text text = child(parent, name).AddComponent<Text>();
		text.text = value;
		return text;
	}

	static Image image(GameObject parent, string name)
	{
		return child(parent, name).AddComponent<Image>();
	}

	static InputField input(GameObject parent, string name)
	{
		return child(parent, name).AddComponent<InputField>();
	}

	static GameObject button(GameObject parent, string name)
	{
		GameObject go = child(parent, name);
		go.AddComponent<Button>();
		return go;
	}

	static GameObject storeItem(GameObject parent, string name, string unique, float price, string itemName)
	{
		purchasableItem item = button(parent, name).AddComponent<purchasableItem>();
		item.unique = unique;
		item.price = price;
		item.item_name = itemName;
		return item.gameObject;
	}
}
