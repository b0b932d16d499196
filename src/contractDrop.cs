/*
 * Picks a random item of a requested quality from a named crate's drop list and builds a new drop
 * record from it. The record gets a sprite from crateComposer.singleton's shared texture pool. If
 * the pool has no match, the texture is loaded from Resources under each child folder of the
 * "Crates" object and then added to the pool. Calls not marked as drops also count a finished
 * contract in PlayerPrefs and report the total online.
 */
using System.Collections.Generic;
using UnityEngine;

public class contractDrop : MonoBehaviour 
{
    public List<string> merc;
    public List<string> comm;
    public List<string> assa;
    public List<string> elit;

    public crateDrops.Drops returnItem(int quality, bool drop = false, string crate = "")
    {
        List<crateDrops.Drops> candidates = new List<crateDrops.Drops>();
        // crate names a sibling of this object, under the same parent, whose crateDrops list is
        // filtered; if no entry matches, indexing the empty list throws.
        foreach (crateDrops.Drops r in transform.parent.Find(crate).GetComponent<crateDrops>().drops)
        {
            if (r.quality == quality)
                candidates.Add(r);
        }
        crateDrops.Drops picked = candidates[Random.Range(0, candidates.Count)];
        crateDrops.Drops drps = new crateDrops.Drops();
        drps.quality = quality;
        drps.item_class = picked.item_class;
        // Integer Random.Range excludes its upper bound, so class-2 drops get state 3 or 4.
        drps.state = (picked.item_class == 2 ? (drop ? Random.Range(3, 5) : 1) : 0);
        drps.id = picked.id;
        // Random.Range(1, 100) gives 1..99, so strange is 1 with chance 19/99.
        drps.strange = (drop ? 0 : ((Random.Range(1, 100) <= 80) ? 0 : 1));
        drps.name = StringTable.singleton.getItemString(picked.id);

        createImage(drps);

        if (!drop)
        {
            PlayerPrefs.SetInt("stat_contr", PlayerPrefs.GetInt("stat_contr", 0) + 1);
            webService.singleton.sendUpdate("contracts", PlayerPrefs.GetInt("stat_contr"));
            Social.ReportScore(PlayerPrefs.GetInt("stat_contr", 0), "grp.contractsdone", crateComposer.singleton.reportScore);

            // Fires once the stored contract count reaches 50.
            if (PlayerPrefs.GetInt("stat_contr") > 49)
                Social.ReportProgress("grp.sign_here", 100, crateComposer.singleton.reportScore);

        }
        return drps;
    }

    void createImage(crateDrops.Drops item)
    {
        // The clamp gives state-0 items the qli[1] suffix.
        string q = "_" + crateDrops.qli[Mathf.Clamp(item.state, 1, 5)];
        bool notPooled = true;
        foreach (crateComposer.TexturePool tex in crateComposer.singleton.texturePool)
        {
            // Any match (plain id, id plus "_new", or id plus suffix) sets the sprite; a later
            // match replaces an earlier one.
            if (tex.id + "_new" == item.id || tex.id == item.id || tex.id == item.id + q)
            {
                item.spr = tex.sprite;
                notPooled = false;
            }
        }

        if (notPooled)
        {
            Texture2D texture = null;
            for (int i = 0; i < GameObject.Find("Crates").transform.childCount; i++)
            {
                // Class-2 items load the "_new" texture; the first folder that yields a texture
                // wins.
                texture = Resources.Load<Texture2D>("files/" + GameObject.Find("Crates").transform.GetChild(i).name + "/" + item.id + ((item.item_class == 4) ? string.Empty : ((item.item_class == 2) ? "_new" : string.Empty)));
                if (texture != null)
                    break;
            }

            Rect rec = new Rect(0, 0, texture.width, texture.height);
            Sprite s = Sprite.Create(texture, rec, Vector2.zero);
            crateComposer.TexturePool _new = new crateComposer.TexturePool();
            // The key keeps the quality suffix, so later lookups hit the third condition.
            _new.id = item.id + q;
            _new.sprite = s;
            crateComposer.singleton.texturePool.Add(_new);
            item.spr = s;
        }
    }
}
