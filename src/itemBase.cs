using UnityEngine;
using UnityEngine.UI;

// One inventory slot: what it holds, and what a click on it does.
public class itemBase : MonoBehaviour
{
	public string item_name = string.Empty;
	public int quality;
	public int strange;
	public bool unusual;
	public int state;
	public int page;
	public int pos;
	public int itemClass;
	public bool selected;
	private Button.ButtonClickedEvent doClick = new Button.ButtonClickedEvent();

	void Start()
	{
		GetComponent<Button>().onClick = doClick;
		doClick.AddListener(selectItem);
	}

	/// <summary>
	/// Shows the texture on the slot's icon and pools its sprite under the name, with the wear's
	/// suffix when state > 0, so that openCrate finds the sprites of crates and keys.
	/// </summary>
	public void buildSprite(string name, Texture2D texture, int state)
	{
		Sprite sprite = pooledSprite(name + (state > 0 ? "_" + crateDrops.qli[state] : string.Empty), () => texture);
		transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprite;
		transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = true;
	}

	// The sprite pooled in crateComposer.texturePool under the id, made from the texture that load
	// gives where there is none yet.
	public static Sprite pooledSprite(string id, System.Func<Texture2D> load)
	{
		foreach (crateComposer.TexturePool tex in crateComposer.singleton.texturePool)
		{
			if (tex.id == id)
			{
				return tex.sprite;
			}
		}

		Texture2D texture = load();
		crateComposer.TexturePool _new = new crateComposer.TexturePool();
		_new.id = id;
		_new.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		crateComposer.singleton.texturePool.Add(_new);
		return _new.sprite;
	}

	void selectItem()
	{
		GameObject.Find("selectsound").GetComponent<AudioSource>().Play();
		crateComposer cc = crateComposer.singleton;

		if (item_name == string.Empty)
		{
			return;
		}

		if (cc.canDelete)
		{
			cc.toDelete = this;
			if (PlayerPrefs.GetInt("askdelete", 1) == 0)
			{
				cc.deleteObject();
			}
			else
			{
				cc.deletePanel.SetActive(true);
			}
			return;
		}

		if (cc.inContract)
		{
			if (quality == cc.contractQuality)
			{
				selectForContract(cc);
			}
			return;
		}

		foreach (crateComposer.CrateSystem cs in cc.crateDefinition)
		{
			if (cs.crate == item_name || cs.key == item_name)
			{
				if (cc.isPlaying)
				{
					cc.openMessage(1);
					return;
				}

				// The clicked item comes first; order 1 marks it as the crate to open.
				string partner = cs.crate == item_name ? cs.key : cs.crate;
				if (cc.DataService.GetItems().Exists(x => x.name == partner))
				{
					cc.openCrate(item_name, partner, cs.crate == item_name ? 1 : 0);
				}
				return;
			}
		}

		cc.collection = this;
		cc.tempContract = quality;
		cc.itemName = StringTable.singleton.getItemString(item_name);
		cc.itemState = state;
		cc.isStrange = strange > 0;
		cc.isUnusual = unusual;
		cc.meltButton.SetActive(itemClass == 4);
		cc.options.SetActive(true);
	}

	void selectForContract(crateComposer cc)
	{
		itemBase chosen = cc.contractList.Find(x => x.item_name == item_name && x.state == state && x.strange == strange && x.page == page && x.pos == pos);
		if (chosen != null)
		{
			cc.contractList.Remove(chosen);
		}
		else
		{
			// A copy, so that the entry keeps this slot's item when the page changes.
			cc.contractList.Add((itemBase)MemberwiseClone());
		}

		selected = chosen == null;
		cc.main.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = cc.contractList.Count + "/10 Selected";
		cc.updateItemsBase(PlayerPrefs.GetInt("page"));

		if (cc.contractList.Count == 10)
		{
			cc.sendContract();
		}
	}
}
