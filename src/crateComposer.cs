/*
 * Runs the main inventory screen of a crate-unboxing game. It keeps the player's items in a
 * DataService database and fills a fixed grid of itemBase slots, twenty entries per page. It also
 * handles buying crates and keys, opening crates, trade-up contracts, deletion, badges, and an
 * idle mode that upgrades and drops items on timers. Settings and counters live in PlayerPrefs
 * under string keys such as "page", "pages_unlocked", "act_obj", "crateToOpen" and "stat_*", which
 * several methods write and others later read. Most actions end in updateItemsBase, which reloads
 * the database into the shared items list that Update, showCollection and the badge check read.
 * Start must run first, since it assigns the singleton and creates DataService.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using System.Linq;
using UnityEngine.SocialPlatforms.GameCenter;

public class crateComposer : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so other scripts reach this instance only after Start has run.
    /// </summary>
    public static crateComposer singleton;

    /// <summary>
    /// Panels wired in the inspector; many methods also walk their children by index or name, so
    /// reordering the hierarchy changes which widget a line touches.
    /// </summary>
    [Header("Canvases")]
    public GameObject main;
    public GameObject store;
    public GameObject unlock;
    public GameObject checkingOut;
    public GameObject checkOutPanel;
    public GameObject options;
    public GameObject getLoot;
    public GameObject noClick;
    public GameObject invAccess;
    public GameObject freePanel;
    public GameObject settings;
    public GameObject deletePanel;
    public GameObject collectionPanel;
    public GameObject versioner;
    public GameObject contracter;
    public GameObject badgeCreator;
    public GameObject meltButton;

    [HideInInspector]
    public string itemName;
    [HideInInspector]
    public int itemState;
    [HideInInspector]
    public bool isStrange;
    [HideInInspector]
    public bool isUnusual;
    [HideInInspector]
    public DataService DataService = null;
    /// <summary>
    /// toDelete is the slot removed by deleteObject; collection is the slot used by doMelting and
    /// showCollection.
    /// </summary>
    [HideInInspector]
    public itemBase toDelete, collection;

    /// <summary>
    /// Last list loaded by updateItemsBase; Update, showCollection and the badge check in
    /// doOpenCrate read it without reloading, so it reflects the database as of the last repaint.
    /// </summary>
    List<ItemDB> items;
    /// <summary>
    /// Filled by the badge check in doOpenCrate with one database row per distinct item name, and
    /// consumed by purgeBadge.
    /// </summary>
    List<ItemDB> badgeItems;

    /// <summary>
    /// Slots picked for a contract; updateItemsBase highlights a slot when name, state, strange,
    /// page and slot position all match an entry, and doOpenCrate removes these items from the
    /// database.
    /// </summary>
    public List<itemBase> contractList = new List<itemBase>();
    /// <summary>
    /// Indexed by quality minus one to build per-grade counter keys, e.g. quality 4 gives
    /// "stat_elite".
    /// </summary>
    private string[] gradeStats = new string[] { "merc", "comm", "ass", "elite" };
    /// <summary>
    /// Display names for the loot text, indexed by quality minus one after clamping to 0..3.
    /// </summary>
    private string[] grade = new string[] { "Mercenary", "Commando", "Assasin", "Elite" };
    /// <summary>
    /// -1 means no contract filter; any other value makes updateItemsBase show and count only items
    /// whose StringTable quality equals it, and values above 0 make doOpenCrate draw from the
    /// contract pool.
    /// </summary>
    public int contractQuality;

    /// <summary>
    /// canDelete is delete mode toggled by doDelete, isPlaying is idle mode toggled by doGameplay,
    /// isFree makes the next purchase cost nothing, and isMeelting lets doAd reopen the contract
    /// picker after a melt.
    /// </summary>
    public bool canDelete = false, isPlaying, isFree, isMeelting;
    public bool usePauseOverride = true;

    /// <summary>
    /// Last pause state applied, so repeated notifications with the same state are ignored.
    /// </summary>
    private static bool _isPaused;

    /// <summary>
    /// Lookup list for getSpriteFor, filled in the inspector.
    /// </summary>
    public List<TexturePool> texturePool;

    /// <summary>
    /// Crate-to-key pairs used by doPurchase to add a key with a crate and by takeKeys to remove
    /// it.
    /// </summary>
    public CrateSystem[] crateDefinition;

    /// <summary>
    /// Returns early when the override is off or the state has not changed, so PauseOverride runs
    /// once per pause or resume transition.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (!usePauseOverride || (isPaused == _isPaused))
        {
            return;
        }

        if (isPaused)
        {
            Debug.Log("App was paused.");
        }
        else
        {
            Debug.Log("App was resumed.");
        }

        if (usePauseOverride)
        {
            PauseOverride(isPaused);
        }
    }

    /// <summary>
    /// Mutes all audio and freezes time while paused; resuming sets both back to 1, not to whatever
    /// they were before the pause.
    /// </summary>
    public static void PauseOverride(bool pause)
    {
        if (pause)
        {
            Debug.Log("Pause game while ad is shown.");
        }
        else
        {
            Debug.Log("Resume game after ad is closed.");
        }

        AudioListener.volume = pause ? 0F : 1F;
        Time.timeScale = pause ? 0F : 1F;

        _isPaused = pause;
    }

    void Start()
    {
        contractQuality = -1;
        // GetInt returns 0 when the key is missing, and 0 is mapped to 1, so a fresh install
        // starts on page 1.
        PlayerPrefs.SetInt("page", PlayerPrefs.GetInt("page", 0) != 0 ? PlayerPrefs.GetInt("page") : 1);
        // Same mapping for unlocked pages, defaulting to 2; a fresh install therefore shows "1/2"
        // and has 40 slots.
        PlayerPrefs.SetInt("pages_unlocked", PlayerPrefs.GetInt("pages_unlocked", 0) != 0 ? PlayerPrefs.GetInt("pages_unlocked") : 2);

        // Both must be set before updatePrice and updateItemsBase below, which read DataService.
        singleton = this;
        DataService = new DataService("ItemDB.db");

        updatePrice();
        canDelete = false;

        // Page label takes the form "current/unlocked", e.g. "1/2".
        main.transform.GetChild(1).Find("pages").GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetInt("page").ToString() + "/" + PlayerPrefs.GetInt("pages_unlocked").ToString();

        updateItemsBase(PlayerPrefs.GetInt("page"));

        // On the first run the database is erased and paging reset; the page is redrawn because
        // the updateItemsBase call above drew the old contents.
        if (PlayerPrefs.GetInt("RunTimes", 0) == 0)
        {
            DataService.erase();
            updateItemsBase(1);

            PlayerPrefs.SetInt("RunTimes", 1);
            PlayerPrefs.SetInt("page", 1);
            PlayerPrefs.SetInt("pages_unlocked", 2);
            main.transform.GetChild(1).Find("pages").GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetInt("page").ToString() + "/" + PlayerPrefs.GetInt("pages_unlocked").ToString();
        }

        // Grid cell size is adjusted only for these exact resolutions; any other screen keeps the
        // cell size set in the inspector.
        int w = Screen.width, h = Screen.height;
        if (w == 480 && h == 800)
        {
            main.transform.GetChild(1).GetChild(2).GetComponent<GridLayoutGroup>().cellSize = new Vector2(88, 80);
        }

        if (w == 480 && h == 854)
        {
            main.transform.GetChild(1).GetChild(2).GetComponent<GridLayoutGroup>().cellSize = new Vector2(82, 80);
        }

        if (w == 320)
        {
            main.transform.GetChild(1).GetChild(2).GetComponent<GridLayoutGroup>().cellSize = new Vector2(100, 83);
        }

        if (w == 600)
        {
            main.transform.GetChild(1).GetChild(2).GetComponent<GridLayoutGroup>().cellSize = new Vector2(84, 83);
        }

        if (w == 800)
        {
            main.transform.GetChild(1).GetChild(2).GetComponent<GridLayoutGroup>().cellSize = new Vector2(92, 83);
        }

        if (w == 1080)
        {
            main.transform.GetChild(1).GetChild(2).GetComponent<GridLayoutGroup>().cellSize = new Vector2(82, 83);
        }

        // Stored volume scales the three effect sources to 70 percent, e.g. 1.0 gives 0.7;
        // setVolume applies the same factor.
        float volume = PlayerPrefs.GetFloat("volume", 1f);

        GameObject.Find("playsound").GetComponent<AudioSource>().volume = volume * 0.7f;
        GameObject.Find("selectsound").GetComponent<AudioSource>().volume = volume * 0.7f;
        GameObject.Find("picksound").GetComponent<AudioSource>().volume = volume * 0.7f;

        settings.transform.GetChild(0).GetComponent<Slider>().value = volume;
        // Auto-checkout defaults to off and delete confirmation to on when nothing is stored.
        store.transform.Find("checkout").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("autocheck", 0) == 1;
        settings.transform.Find("confirm_delete").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("askdelete", 1) == 1;

        // Version panel appears whenever the stored version differs from the running build,
        // including the first run, until updateVersion stores the current one.
        if (PlayerPrefs.GetString("Version", string.Empty) != Application.version)
        {
            versioner.gameObject.SetActive(true);
        }

        // checkIfVideo, doPurchase, doAd and doTurbo query and show ads after this initialization.
        Advertisement.Initialize("YOUR_GAME_ID");
    }

    /// <summary>
    /// Receives the success flag of an authentication attempt; only on success does it request
    /// achievements, handing them to ProcessLoadedAchievements.
    /// </summary>
    private void ProccessAuthentification(bool obj)
    {
        if (obj)
        {
            Debug.Log("Authenticated, checking achievements");
            Social.LoadAchievements(ProcessLoadedAchievements);
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }
    }

    private void ProcessLoadedAchievements(IAchievement[] obj)
    {

    }

    public void openScoreboard()
    {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Records the running build version so Start stops showing the version panel.
    /// </summary>
    public void updateVersion()
    {
        PlayerPrefs.SetString("Version", Application.version);
    }

    public void rateThisApp()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.talsavel.unboxsim");
    }

    /// <summary>
    /// Persists the slider value and applies it with the same 70 percent factor Start uses, so
    /// restarts keep the same loudness.
    /// </summary>
    public void setVolume(float vol)
    {
        PlayerPrefs.SetFloat("volume", vol);

        GameObject.Find("playsound").GetComponent<AudioSource>().volume = vol * 0.7f;
        GameObject.Find("selectsound").GetComponent<AudioSource>().volume = vol * 0.7f;
        GameObject.Find("picksound").GetComponent<AudioSource>().volume = vol * 0.7f;
    }

    public void exitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shows the two ad icons of both ad store entries only while a rewarded video is ready; their
    /// unique id becomes "back_extra" when one is ready and is empty otherwise.
    /// </summary>
    public void checkIfVideo()
    {
        store.transform.GetChild(3).Find("itemad").GetChild(0).gameObject.SetActive(Advertisement.IsReady("rewardedVideo"));
        store.transform.GetChild(3).Find("itemad").GetChild(1).gameObject.SetActive(Advertisement.IsReady("rewardedVideo"));
        store.transform.GetChild(3).Find("itemad").GetComponent<purchasableItem>().unique = !Advertisement.IsReady("rewardedVideo") ? string.Empty : "back_extra";

        store.transform.GetChild(3).Find("itemadb").GetChild(0).gameObject.SetActive(Advertisement.IsReady("rewardedVideo"));
        store.transform.GetChild(3).Find("itemadb").GetChild(1).gameObject.SetActive(Advertisement.IsReady("rewardedVideo"));
        store.transform.GetChild(3).Find("itemadb").GetComponent<purchasableItem>().unique = !Advertisement.IsReady("rewardedVideo") ? string.Empty : "back_extra";
    }

    /// <summary>
    /// Resets the pending purchase that doPurchase reads, so a repeated call finds no object or
    /// price.
    /// </summary>
    static void clearPurchase()
    {
        PlayerPrefs.SetString("act_obj", string.Empty);
        PlayerPrefs.SetFloat("act_price", 0);
    }

    /// <summary>
    /// Reads the pending purchase from "act_obj" and "act_price"; the two ad rewards play a
    /// rewarded video instead of adding items.
    /// </summary>
    public void doPurchase()
    {
        if (PlayerPrefs.GetString("act_obj") == "back_extra" || PlayerPrefs.GetString("act_obj") == "turbo_mode")
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                // Remembered so HandleShowResult knows whether the finished video grants turbo or
                // an extra page.
                isTurboMode = PlayerPrefs.GetString("act_obj") == "turbo_mode";

                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
            }
        }
        else
        {
            // Capacity check: with 2 pages unlocked there are 40 slots, so 38 stored items pass
            // (39 < 40) but 39 do not (40 < 40), and the purchase is silently dropped.
            if (DataService.GetItems().Count + 1 < 20 * PlayerPrefs.GetInt("pages_unlocked", 1))
            {
                if (!isFree)
                {
                    // "money" accumulates spending, which updatePrice shows as SPENT, and the
                    // total is sent through webService.
                    PlayerPrefs.SetFloat("money", PlayerPrefs.GetFloat("money", 0) + PlayerPrefs.GetFloat("act_price"));
                    webService.singleton.sendUpdate("money", Mathf.RoundToInt(PlayerPrefs.GetFloat("money")));

                    PlayerPrefs.SetFloat("money_wasted", PlayerPrefs.GetFloat("money_wasted", 0) + PlayerPrefs.GetFloat("act_price"));
                    // Every 20 spent grants one free purchase, e.g. three prices of 7.5 reach
                    // 22.5, reset the counter to 0 and set isFree; the next purchase skips the
                    // charge and clears the flag.
                    if (PlayerPrefs.GetFloat("money_wasted", 0) >= 20)
                    {
                        PlayerPrefs.SetFloat("money_wasted", 0);
                        freePanel.SetActive(true);
                        isFree = true;
                    }
                }
                else
                {
                    isFree = false;
                }

                // Adds the bought object; if it matches a crate in crateDefinition, that crate's
                // key is added too, stopping at the first match.
                DataService.addItem(PlayerPrefs.GetString("act_obj"), 0, 0, 0);

                foreach (CrateSystem crate in crateDefinition)
                {
                    if (crate.crate == PlayerPrefs.GetString("act_obj"))
                    {
                        DataService.addItem(crate.key, 0, 0, 0);
                        break;
                    }
                }

                // Refresh the spent label and current page before the pending purchase is cleared.
                updatePrice();
                updateItemsBase(PlayerPrefs.GetInt("page"));
                clearPurchase();
            }
        }
    }

    /// <summary>
    /// Finished videos reward either one more unlocked page or turbo opens, chosen by isTurboMode;
    /// skips and failures give nothing.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                if (!isTurboMode)
                {
                    // One more page adds 20 slots to the capacity checks in doPurchase and Update.
                    PlayerPrefs.SetInt("pages_unlocked", PlayerPrefs.GetInt("pages_unlocked", 1) + 1);
                    main.transform.GetChild(1).Find("pages").GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetInt("page").ToString() + "/" + PlayerPrefs.GetInt("pages_unlocked").ToString();
                } else
                {
                    // Integer Random.Range excludes its upper bound, so turbo gets 3 to 6 opens;
                    // doOpenCrate spends one per open.
                    PlayerPrefs.SetInt("turboMode", UnityEngine.Random.Range(3, 7));
                }

                break;
            case ShowResult.Skipped:
                GameObject.Find("video").SetActive(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Repaints the grid for one page: it clears every slot, walks the stored items, and fills
    /// slots for those that fall in the page window and pass the contract filter. It then backfills
    /// quality and crate for rows still marked -1.
    /// </summary>
    public void updateItemsBase(int page)
    {
        for (int i = 0; i < invAccess.transform.childCount; i++)
        {
            // Every slot is cleared first so slots beyond the last item on the page end up empty.
            invAccess.transform.GetChild(i).GetComponent<itemBase>().item_name = string.Empty;
            invAccess.transform.GetChild(i).GetChild(0).GetComponent<Image>().enabled = false;
            invAccess.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<Image>().enabled = false;
            invAccess.transform.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().enabled = false;
            invAccess.transform.GetChild(i).GetChild(0).GetChild(2).GetComponent<Image>().enabled = false;
            invAccess.transform.GetChild(i).GetComponent<itemBase>().quality = 0;
            invAccess.transform.GetChild(i).GetComponent<itemBase>().strange = 0;
            invAccess.transform.GetChild(i).GetComponent<itemBase>().unusual = false;
        }

        items = DataService.GetItems();
        int c = 0;

        // c is the next slot to fill on this page; ctr counts filtered items across all pages to
        // find the window.
        int ctr = 0;

        foreach (ItemDB o in items)
        {
            if (o.name == string.Empty)
            {
                continue;
            }

            // The window is 20 filtered items per page, e.g. page 2 shows ctr 20 to 39 in slots 0
            // to 19.
            if (ctr >= (20 * (page - 1)) && ctr < (20 * (page)))
            {
                if (contractQuality == -1 || contractQuality == StringTable.singleton.getQuality(o.name))
                {
                    // A "nograde" texture gives the slot a plain sprite with quality 0; a crate
                    // texture found below replaces it.
                    Texture2D tt = Resources.Load<Texture2D>("files/nograde/" + o.name);

                    //popular os widgets com itens

                    if (tt)
                    {
                        invAccess.transform.GetChild(c).GetComponent<itemBase>().item_name = o.name;
                        invAccess.transform.GetChild(c).GetComponent<itemBase>().quality = 0;
                        invAccess.transform.GetChild(c).GetComponent<itemBase>().buildSprite(o.name, tt, 0);
                        invAccess.transform.GetChild(c).GetComponent<itemBase>().state = o.state;
                        invAccess.transform.GetChild(c).GetComponent<itemBase>().page = PlayerPrefs.GetInt("page");
                        invAccess.transform.GetChild(c).GetComponent<itemBase>().pos = c;
                    }

                    if (o.state >= 0)
                    {
                        Texture2D t = null;

                        for (int i = 0; i < GameObject.Find("Crates").transform.childCount; i++)
                        {
                            // Each crate folder is tried in order until a texture loads; state 0
                            // uses the bare name, and a positive state appends "_" plus the qli
                            // suffix for that state.
                            t = Resources.Load<Texture2D>("files/" + GameObject.Find("Crates").transform.GetChild(i).name + "/" + o.name + (o.state <= 0 ? string.Empty : "_" + crateDrops.qli[o.state]));

                            if (t)
                            {
                                break;
                            }
                        }

                        invAccess.transform.GetChild(c).GetComponent<itemBase>().itemClass = 0;

                        // Without a crate texture the gold badge folder is tried, and only names
                        // ending in "gold" are marked with itemClass 4.
                        if (t == null)
                        {
                            t = Resources.Load<Texture2D>("static/crates/gold/" + o.name);
                            if (t != null && o.name.EndsWith("gold"))
                                invAccess.transform.GetChild(c).GetComponent<itemBase>().itemClass = 4;
                        }

                        if (t)
                        {
                            invAccess.transform.GetChild(c).GetComponent<itemBase>().item_name = o.name;
                            invAccess.transform.GetChild(c).GetComponent<itemBase>().buildSprite(o.name, t, o.state);
                            invAccess.transform.GetChild(c).GetChild(0).GetComponent<Image>().enabled = true;
                            invAccess.transform.GetChild(c).GetComponent<itemBase>().strange = o.strange;
                            invAccess.transform.GetChild(c).GetComponent<itemBase>().state = o.state;
                            invAccess.transform.GetChild(c).GetComponent<itemBase>().unusual = o.unusual > 0;
                            invAccess.transform.GetChild(c).GetComponent<itemBase>().page = PlayerPrefs.GetInt("page");
                            invAccess.transform.GetChild(c).GetComponent<itemBase>().pos = c;
                            invAccess.transform.GetChild(c).GetChild(0).GetComponent<Image>().color = StringTable.singleton.getColor(o.quality);

                            // The slot's quality comes from the first crate drop with this id; its
                            // background is red in delete mode, amber when the slot is already in
                            // the contract selection, and the grade colour otherwise.
                            bool brk = false;
                            for (int i = 0; i < GameObject.Find("Crates").transform.childCount; i++)
                            {
                                foreach (crateDrops.Drops drp in GameObject.Find("Crates").transform.GetChild(i).GetComponent<crateDrops>().drops)
                                {
                                    if (drp.id == o.name)
                                    {
                                        brk = true;
                                        invAccess.transform.GetChild(c).GetComponent<itemBase>().quality = drp.quality;
                                        bool selectMode = false;
                                        if (contractQuality > -1)
                                        {
                                            foreach (itemBase itm in contractList)
                                            {
                                                if (itm.item_name == o.name && itm.state == o.state && itm.strange == o.strange && itm.page == PlayerPrefs.GetInt("page") && itm.pos == c)
                                                {
                                                    selectMode = true;
                                                }
                                            }
                                        }

                                        invAccess.transform.GetChild(c).GetChild(0).GetComponent<Image>().color = !canDelete ? (!selectMode ? StringTable.singleton.getColor(drp.quality) : new Color(1, 0.7137255f, 0.1019608f)) : new Color(0.7294118f, 0.1137255f, 0.1137255f);
                                        break;
                                    }
                                }

                                if (brk)
                                {
                                    break;
                                }
                            }

                            // Child 1 of the slot's image is the unusual marker and child 2 the
                            // strange marker.
                            if (o.unusual > 0)
                            {
                                invAccess.transform.GetChild(c).GetChild(0).GetChild(1).GetComponent<Image>().enabled = true;
                            }

                            if (o.strange > 0)
                            {
                                invAccess.transform.GetChild(c).GetChild(0).GetChild(2).GetComponent<Image>().enabled = true;
                            }
                        }
                    }

                    // The slot index advances for every item in the window, even without a
                    // texture, so such an item leaves its slot blank.
                    c++;
                }
            }

            // ctr counts every item that passes the contract filter, inside or outside the window,
            // so page boundaries are computed over filtered items only.
            if (contractQuality == -1 || contractQuality == StringTable.singleton.getQuality(o.name))
            {
                ctr++;
            }
        }

        {
            // Rows with quality -1 are looked up in every crate except the last child; a match
            // stores its quality and crate name, and no match stores crate "Store" with quality
            // still -1, so such rows are checked again on every call.
            var cont = GameObject.Find("Coordinator").transform.GetChild(1).gameObject;

            foreach (ItemDB o in items)
            {
                if (o.quality == -1)
                {
                    bool brk = false;
                    for (int i = 0; i < cont.transform.childCount - 1; i++)
                    {
                        foreach (crateDrops.Drops drp in cont.transform.GetChild(i).GetComponent<crateDrops>().drops)
                        {
                            if (drp.id == o.name)
                            {
                                o.quality = drp.quality;
                                o.crate = cont.transform.GetChild(i).name;
                                DataService.update(o);
                                brk = true;
                                break;
                            }
                        }

                    }

                    if (!brk)
                    {
                        o.quality = -1;
                        o.crate = "Store";

                        DataService.update(o);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the sibling index of obj under its parent, or 1 if the loop finds no match.
    /// </summary>
    public int CalculateChild(itemBase obj)
    {
        for (int i = 0; i < obj.transform.parent.childCount; i++)
        {
            if (obj.transform.parent.GetChild(i) == obj.transform)
            {
                return i;
            }
        }

        return 1;
    }

    /// <summary>
    /// Rounds to a number of decimal places, e.g. Round(3.14159f, 2) multiplies by 100, rounds
    /// 314.159 to 314 and divides back to 3.14.
    /// </summary>
    public static float Round(float value, int digits)
    {
        float mult = Mathf.Pow(10f, digits);
        return Mathf.Round(value * mult) / mult;
    }

    public void updatePrice()
    {
        // Shows "money", the total spent, with two decimals in rich-text colour and size tags.
        store.transform.Find("spent").GetComponent<Text>().text = "SPENT:\r\n" + "<size=32><color=#FFF2DC73>$" + Round(PlayerPrefs.GetFloat("money", 0), 2).ToString() + "</color></size>";
    }

    /// <summary>
    /// Linear search returning the first matching sprite, or null when no entry has the id.
    /// </summary>
    private Sprite getSpriteFor(string id)
    {
        foreach (TexturePool tp in texturePool)
        {
            if (tp.id == id)
                return tp.sprite;
        }

        return null;
    }

    public void openCrate(string crate, string key, int order)
    {
        // Counts every crate open; once the count passes 4999 the achievement is reported again on
        // each open.
        PlayerPrefs.SetInt("stat_unb", PlayerPrefs.GetInt("stat_unb", 0) + 1);
        if (PlayerPrefs.GetInt("stat_unb") > 4999)
        {
            Social.ReportProgress("grp.lot_unbox", 100.0f, singleton.reportScore);
        }

        unlock.SetActive(true);

        // Order 1 means the crate argument is the crate; otherwise the arguments are swapped, so
        // the key argument is stored as crateToOpen and shown in the crate slot.
        if (order == 1)
        {
            PlayerPrefs.SetString("crateToOpen", crate);

            unlock.transform.GetChild(0).Find("crate").GetChild(0).GetComponent<Image>().sprite = getSpriteFor(crate);
            unlock.transform.GetChild(0).Find("key").GetChild(0).GetComponent<Image>().sprite = getSpriteFor(key);
            unlock.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = string.Format("USING <color=#9AFD59FF>{0}</color>\r\nON <color=#71A2EDFF>{1}</color>", StringTable.singleton.getTranslation(crate), StringTable.singleton.getTranslation(key));
        }
        else
        {
            PlayerPrefs.SetString("crateToOpen", key);

            unlock.transform.GetChild(0).Find("crate").GetChild(0).GetComponent<Image>().sprite = getSpriteFor(key);
            unlock.transform.GetChild(0).Find("key").GetChild(0).GetComponent<Image>().sprite = getSpriteFor(crate);
            unlock.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = string.Format("USING <color=#9AFD59FF>{0}</color>\r\nON <color=#71A2EDFF>{1}</color>", StringTable.singleton.getTranslation(key), StringTable.singleton.getTranslation(crate));
        }
    }

    /// <summary>
    /// Removes the pending crate and, if crateDefinition lists it, one of its keys; an unlisted
    /// crate loses only itself.
    /// </summary>
    public void takeKeys()
    {
        var crate = PlayerPrefs.GetString("crateToOpen");

        foreach (CrateSystem cs in crateDefinition)
        {
            if (cs.crate == crate)
            {
                DataService.removeItem(cs.key);
                break;
            }
        }

        DataService.removeItem(crate);
    }

    /// <summary>
    /// Leaves delete mode by toggling it off, and does nothing when delete mode is already off.
    /// </summary>
    public void disableDelete()
    {
        if (canDelete)
        {
            doDelete();
        }
    }

    /// <summary>
    /// Toggles delete mode, restyles button 4 orange with white text when on and white with dark
    /// text when off, then recolours every filled slot.
    /// </summary>
    public void doDelete()
    {
        if (canDelete)
        {
            canDelete = false;
            var cb = transform.GetChild(0).GetChild(1).GetChild(4).GetComponent<Button>().colors;
            cb.highlightedColor = new Color(1, 1, 1);
            cb.normalColor = new Color(1, 1, 1);
            transform.GetChild(0).GetChild(1).GetChild(4).GetComponent<Button>().colors = cb;
            transform.GetChild(0).GetChild(1).GetChild(4).GetChild(0).GetComponent<Text>().color = new Color(0.2f, 0.2f, 0.2f);
        }
        else
        {
            canDelete = true;
            var cb = transform.GetChild(0).GetChild(1).GetChild(4).GetComponent<Button>().colors;
            cb.highlightedColor = new Color(0.9882353f, 0.4039216f, 0.2470588f);
            cb.normalColor = new Color(0.9882353f, 0.4039216f, 0.2470588f);
            transform.GetChild(0).GetChild(1).GetChild(4).GetComponent<Button>().colors = cb;
            transform.GetChild(0).GetChild(1).GetChild(4).GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f);
        }

        for (int i = 0; i < invAccess.transform.childCount; i++)
        {
            if (invAccess.transform.GetChild(i).GetComponent<itemBase>().item_name != string.Empty)
            {
                invAccess.transform.GetChild(i).GetChild(0).GetComponent<Image>().enabled = true;

                // Filled slots turn red in delete mode; outside it they take their grade colour,
                // and quality-0 slots have their background hidden.
                if (invAccess.transform.GetChild(i).GetComponent<itemBase>().quality != 0 || canDelete)
                {
                    invAccess.transform.GetChild(i).GetChild(0).GetComponent<Image>().color = !canDelete ? StringTable.singleton.getColor(invAccess.transform.GetChild(i).GetComponent<itemBase>().quality) : new Color(0.7294118f, 0.1137255f, 0.1137255f);
                }
                else
                {
                    invAccess.transform.GetChild(i).GetChild(0).GetComponent<Image>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Stored contract id is read by doOpenCrate and passed to contractDrop.returnItem.
    /// </summary>
    public void setCrateContract(string contract)
    {
        PlayerPrefs.SetString("CrateContract", contract);
    }

    public void reportScore(bool could)
    {
        Debug.Log("We " + (!could ? " couldn't make" : " make") + " it");
    }

    /// <summary>
    /// Spends one turbo open: values above 7 are first reset to 0, then one is subtracted and the
    /// result clamped to 0..7, e.g. 4 becomes 3 and 0 stays 0.
    /// </summary>
    public void doOpenCrate()
    {
        if (PlayerPrefs.GetInt("turboMode", 0) > 7)
            PlayerPrefs.SetInt("turboMode", 0);

        PlayerPrefs.SetInt("turboMode", Mathf.Clamp(PlayerPrefs.GetInt("turboMode", 0) - 1, 0, 7));

        sortButton.transform.parent.gameObject.SetActive(true);

        isFree = false;
        transform.Find("loot").Find("content").GetChild(5).GetComponent<Image>().enabled = false;
        transform.Find("loot").Find("content").GetChild(6).GetComponent<Image>().enabled = false;
        string contract = PlayerPrefs.GetString("CrateContract", string.Empty);

        crateDrops.Drops drp = null;

        // A positive contractQuality draws from the contract pool at the next quality up;
        // otherwise the drop comes from the crate named by crateToOpen.
        if (contractQuality > 0)
        {
            drp = GameObject.Find("contracts").GetComponent<contractDrop>().returnItem(contractQuality + 1, false, contract);
        }
        else
        {
            drp = GameObject.Find("Coordinator").transform.Find("Crates").Find(PlayerPrefs.GetString("crateToOpen", string.Empty)).GetComponent<crateDrops>().openItem();
        }

        if (drp.unusual)
        {
            PlayerPrefs.SetInt("stat_unus", PlayerPrefs.GetInt("stat_unus", 0) + 1);

            webService.singleton.sendUpdate("unusuals", PlayerPrefs.GetInt("stat_unus"));
        }

        if (drp.strange > 0)
        {
            PlayerPrefs.SetInt("stat_stra", PlayerPrefs.GetInt("stat_stra", 0) + 1);
        }

        // Any active contract consumes its selected items; the selection is cleared in both cases.
        if (contractQuality != -1)
        {
            foreach (itemBase itm in contractList)
            {
                DataService.removeItem(itm);
            }
        }

        contractList.Clear();

        transform.Find("loot").Find("content").GetChild(0).GetComponent<Image>().sprite = drp.spr;
        transform.Find("loot").GetChild(1).GetComponent<Text>().text = contractQuality != -1 ? "YOU <color=#FC673FFF>RECEIVED</color>:" : "YOU <color=#FC673FFF>UNBOXED</color>:";
        // Title example: an unusual, strange quality-4 drop reads "UNUSUAL STRANGE" plus its name,
        // followed by "Elite Grade."; the clamp keeps the grade index within 0..3.
        transform.Find("loot").Find("content").GetChild(1).GetComponent<Text>().text = (!drp.unusual ? string.Empty : "UNUSUAL ") + (drp.strange == 0 ? string.Empty : "STRANGE ") + drp.name + "\n<size=20>" + grade[Mathf.Clamp(drp.quality - 1, 0, 3)] + " Grade.</size>";
        transform.Find("loot").Find("content").GetChild(1).GetComponent<Text>().color = StringTable.singleton.getColor(drp.quality);
        // Level is a random 1 to 99, shown only and not stored.
        transform.Find("loot").Find("content").GetChild(2).GetComponent<Text>().text = "Level " + UnityEngine.Random.Range(1, 100);
        // Drops of item class 2 show the qld text for their state instead of a description.
        transform.Find("loot").Find("content").GetChild(3).GetComponent<Text>().text = drp.item_class != 2 ? drp.description : crateDrops.qld[drp.state];
        if (drp.unusual)
        {
            transform.Find("loot").Find("content").GetChild(5).GetComponent<Image>().enabled = true;
        }
        if (drp.strange != 0)
        {
            transform.Find("loot").Find("content").GetChild(6).GetComponent<Image>().enabled = true;
        }

        // An unusual drop is stored with a random unusual value of 1 to 3; other drops store 0.
        DataService.addItem(drp.id, drp.state, drp.unusual ? UnityEngine.Random.Range(1, 4) : 0, drp.strange);

        // The quality must lie between 1 and 4 to index gradeStats, so each grade keeps its own counter.
        PlayerPrefs.SetInt("stat_" + gradeStats[drp.quality - 1], PlayerPrefs.GetInt("stat_" + gradeStats[drp.quality - 1], 0) + 1);

        // Only the elite counter is also sent through webService.
        if (gradeStats[drp.quality - 1] == "elite")
        {
            webService.singleton.sendUpdate("elite", PlayerPrefs.GetInt("stat_elite"));
        }

        // cancelContract ends the contract and repaints, which reloads items so the badge check
        // below sees the new drop.
        cancelContract();
        updateItemsBase(PlayerPrefs.GetInt("page"));

        #region BadgeChecker
        // Badge check: every drop id of the opened crate must be in the inventory; the loop stops
        // at the first missing id, and badgeItems collects one row per distinct name.
        var crateItems = GameObject.Find("Crates").transform.Find(PlayerPrefs.GetString("crateToOpen", string.Empty)).GetComponent<crateDrops>().drops;

        bool hasAll = true;
        badgeItems = new List<ItemDB>();
        foreach (crateDrops.Drops itm in crateItems)
        {
            bool exists = false;
            foreach(ItemDB cItem in items)
            {
                if (cItem.name == itm.id)
                {
                    var notListed = true;
                    foreach(ItemDB uItem in badgeItems)
                    {
                        if (uItem.name == cItem.name)
                        {
                            notListed = false;
                        }
                    }

                    if (notListed)
                    badgeItems.Add(cItem);
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                hasAll = false;
                break;
            }
        }

        // A complete set opens the badge creator, increments the badge count and reports score and
        // progress.
        if (hasAll)
        {
            badgeCreator.SetActive(true);
            PlayerPrefs.SetInt("badges", PlayerPrefs.GetInt("badges", 0) + 1);

            Social.ReportScore(PlayerPrefs.GetInt("badges", 1), "grp.aussie_badge", reportScore);
            Social.ReportProgress("grp.aussie_unbox", 100, reportScore);
        }
        #endregion

        doAd();
    }

    /// <summary>
    /// Consumes the set collected by the badge check and adds one "&lt;crate&gt;_gold" item; it
    /// carries unusual or strange 1 when any consumed row had that property.
    /// </summary>
    public void purgeBadge()
    {
        bool un = false, st = false;

        foreach (ItemDB itm in badgeItems)
        {
            if (itm.unusual > 0)
            {
                un = true;
            }

            if (itm.strange > 0)
            {
                st = true;
            }

            DataService.removeItem(itm);
        }

        // The "_gold" suffix makes the name end in "gold", so updateItemsBase finds it in the gold
        // folder and marks it itemClass 4.
        DataService.addItem(PlayerPrefs.GetString("crateToOpen", string.Empty) + "_gold", 0, !un ? 0 : 1, !st ? 0 : 1, 6, "Badge");

        updateItemsBase(PlayerPrefs.GetInt("page"));
    }

    public void movePage(int pos)
    {
        // Moves by pos pages, clamped to 1..unlocked, e.g. page 2 of 2 plus 1 stays 2.
        PlayerPrefs.SetInt("page", Mathf.Clamp(PlayerPrefs.GetInt("page") + pos, 1, PlayerPrefs.GetInt("pages_unlocked")));
        main.transform.GetChild(1).Find("pages").GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetInt("page").ToString() + "/" + PlayerPrefs.GetInt("pages_unlocked").ToString();
        updateItemsBase(PlayerPrefs.GetInt("page"));
    }

    /// <summary>
    /// Zeroes the "stat_" key for each child of "fields", erases the database and resets paging to
    /// the first-run values before repainting page 1.
    /// </summary>
    public void deleteStats()
    {
        for (int i = 0; i < GameObject.Find("fields").transform.childCount; i++)
        {
            PlayerPrefs.SetInt("stat_" + GameObject.Find("fields").transform.GetChild(i).name, 0);
        }

        DataService.erase();
        PlayerPrefs.SetInt("RunTimes", 1);
        PlayerPrefs.SetInt("page", 1);
        PlayerPrefs.SetInt("pages_unlocked", 2);
        PlayerPrefs.SetInt("money", 0);
        updateStats();

        main.SetActive(true);
        store.SetActive(false);
        main.transform.GetChild(1).Find("pages").GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetInt("page").ToString() + "/" + PlayerPrefs.GetInt("pages_unlocked").ToString();
        updateItemsBase(1);
    }

    public void updateStats()
    {
        // Total opens, at least 1 so the percentages below never divide by zero.
        float r = Mathf.Max(PlayerPrefs.GetInt("stat_unb"), 1);

        for (int i = 0; i < GameObject.Find("fields").transform.childCount; i++)
        {
            string obname = GameObject.Find("fields").transform.GetChild(i).gameObject.name;

            if (obname != "title")
            {
                string[] r2 = GameObject.Find("fields").transform.GetChild(i).GetComponent<Text>().text.Split(':');
                // Each label keeps its text before ':' and appends the count; fields other than
                // "unb" also append their share of all opens, e.g. 5 elites out of 200 opens gives
                // 2.5 percent.
                GameObject.Find("fields").transform.GetChild(i).GetComponent<Text>().text = r2[0] + ": " + PlayerPrefs.GetInt("stat_" + obname, 0).ToString() + ((obname != "unb" && obname != "title") ? " %" + decimal.Round((decimal)(PlayerPrefs.GetInt("stat_" + obname, 0) / r) * 100, 2) : string.Empty);
            }
        }
    }


    /// <summary>
    /// Opens since the last interstitial ad, counted by doAd.
    /// </summary>
    int crates;

    /// <summary>
    /// Called after each crate open. A pending melt reopens the contract picker at quality 2; an
    /// interstitial is shown once the count reaches a threshold of 5 to 9, drawn on every call.
    /// </summary>
    public void doAd()
    {
        if (isMeelting)
        {
            contractQuality = 2;
            contracter.SetActive(true);

            isMeelting = false;
        }

        crates++;
        if (crates >= UnityEngine.Random.Range(5, 10))
        {
            isTurboMode = false;
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
            // The counter resets once the threshold is reached, even when no ad was ready.
            crates = 0;
        }
    }

    /// <summary>
    /// Shows an ad whose result goes through HandleShowResult with isTurboMode set, so a finished
    /// view grants 3 to 6 turbo opens.
    /// </summary>
    public void doTurbo()
    {
        if (Advertisement.IsReady())
        {
            isTurboMode = true;
            Advertisement.Show(new ShowOptions { resultCallback = HandleShowResult });
        }
    }

    /// <summary>
    /// Consumes the selected item and opens the contract picker at quality 2; isMeelting makes doAd
    /// reopen the picker after the next crate open.
    /// </summary>
    public void doMelting()
    {
        DataService.removeItem(collection);

        isMeelting = true;
        contractQuality = 2;
        contracter.SetActive(true);

        options.SetActive(false);
    }

    public bool inContract;
    /// <summary>
    /// Quality set on the component and copied into contractQuality by openContract.
    /// </summary>
    public int tempContract;

    /// <summary>
    /// Starts contract selection: it is refused in idle mode, and otherwise clears selections,
    /// applies the quality filter, shows the selection counter and redraws filtered page 1 without
    /// changing the stored page.
    /// </summary>
    public void openContract()
    {
        if (isPlaying)
        {
            openMessage(2);
            return;
        }

        for (int i = 0; i < invAccess.transform.childCount; i++)
        {
            invAccess.transform.GetChild(i).GetComponent<itemBase>().selected = false;
        }

        inContract = true;
        contractQuality = tempContract;
        contractList.Clear();
        contractList = new List<itemBase>();

        main.transform.GetChild(1).Find("cancelContract").gameObject.SetActive(true);
        options.SetActive(false);
        main.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        main.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "0/10 Selected";
        updateItemsBase(1);

        sortButton.transform.parent.gameObject.SetActive(false);
        sortButton.SetActive(false);
    }

    /// <summary>
    /// Removes the contract filter and hides the counter; doOpenCrate calls this after every open.
    /// </summary>
    public void cancelContract()
    {
        inContract = false;
        main.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
        contractQuality = -1;
        updateItemsBase(PlayerPrefs.GetInt("page", 1));
    }

    /// <summary>
    /// Leaves contractQuality set, so the next doOpenCrate draws from the contract pool and
    /// consumes contractList.
    /// </summary>
    public void sendContract()
    {
        inContract = false;
        contracter.SetActive(true);
        main.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles idle mode: while idle, the delete button and a button under child 2 are disabled and
    /// the play button is shown in orange; the page is then repainted.
    /// </summary>
    public void doGameplay()
    {
        if (!isPlaying)
        {
            isPlaying = true;
            this.transform.GetChild(0).GetChild(1).GetChild(4).GetComponent<Button>().interactable = false;
            var cb = transform.GetChild(0).GetChild(1).GetChild(3).GetComponent<Button>().colors;
            cb.highlightedColor = new Color(0.9882353f, 0.4039216f, 0.2470588f);
            cb.normalColor = new Color(0.9882353f, 0.4039216f, 0.2470588f);
            transform.GetChild(0).GetChild(1).GetChild(3).GetComponent<Button>().colors = cb;
            transform.GetChild(0).GetChild(1).GetChild(3).GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f);
            this.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Button>().interactable = false;
        }
        else
        {
            isPlaying = false;
            this.transform.GetChild(0).GetChild(1).GetChild(4).GetComponent<Button>().interactable = true;
            this.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Button>().interactable = true;
            var cb = transform.GetChild(0).GetChild(1).GetChild(3).GetComponent<Button>().colors;
            cb.highlightedColor = new Color(1f, 1f, 1f);
            cb.normalColor = new Color(1f, 1f, 1f);
            transform.GetChild(0).GetChild(1).GetChild(3).GetChild(0).GetComponent<Text>().color = new Color(0.1f, 0.1f, 0.1f);
            transform.GetChild(0).GetChild(1).GetChild(3).GetComponent<Button>().colors = cb;
        }

        updateItemsBase(PlayerPrefs.GetInt("page"));
    }

    /// <summary>
    /// Timers in Time.fixedTime seconds; nextCrate -1 means no drop has been scheduled yet.
    /// </summary>
    float nextLevel = 2f, nextCrate = -1f;

    private bool isTurboMode;

    /// <summary>
    /// In idle mode, every 2 to 4 seconds a random strange item gains 1 or 2 strange points, and
    /// every 30 to 49 seconds an item is dropped if there is room.
    /// </summary>
    void Update()
    {
        if (isPlaying)
        {
            //gameplay for strange
            if (nextLevel < Time.fixedTime)
            {
                nextLevel = Time.fixedTime + UnityEngine.Random.Range(2, 5);

                //select valid itens
                List<ItemDB> valids = new List<ItemDB>();
                // Only items with a positive strange count can be upgraded.
                foreach (ItemDB itm in items)
                {
                    if (itm.strange > 0)
                    {
                        valids.Add(itm);
                    }
                }

                //try upgrade random
                if (valids.Count > 0)
                {
                    ItemDB chosen = valids[UnityEngine.Random.Range(0, valids.Count)];
                    foreach (ItemDB itm in items)
                    {
                        if (chosen.name == itm.name && chosen.strange == itm.strange && chosen.state == itm.state)
                        {
                            // Integer Random.Range(1, 3) adds 1 or 2.
                            itm.strange += UnityEngine.Random.Range(1, 3);
                            DataService.update(itm);
                        }
                    }

                    valids.Clear();
                    updateItemsBase(PlayerPrefs.GetInt("page", 1));
                }
            }

            //gameplay for drop
            if (nextCrate == -1)
            {
                // First drop is scheduled 30 to 49 seconds after idle begins.
                nextCrate = Time.fixedTime + UnityEngine.Random.Range(30, 50);
            }

            if (nextCrate < Time.fixedTime)
            {
                //DROP ITEM
                if (DataService.GetItems().Count < 20 * PlayerPrefs.GetInt("pages_unlocked", 1))
                {
                    // 30 percent of drops are contract items with state 3 or 4; the rest are a
                    // random droplist id with state 0.
                    bool spc = UnityEngine.Random.Range(0, 100) < 30;
                    DataService.addItem(!spc ? droplist[UnityEngine.Random.Range(0, droplist.Length)] : GameObject.Find("contracts").GetComponent<contractDrop>().returnItem(1, true).id, !spc ? 0 : UnityEngine.Random.Range(3, 5), 0, 0);

                    updateItemsBase(PlayerPrefs.GetInt("page"));
                }

                // Next drop is rescheduled even when the inventory was full.
                nextCrate = Time.fixedTime + UnityEngine.Random.Range(30, 50);
            }
        }
    }

    /// <summary>
    /// Ids for ordinary idle drops, filled in the inspector.
    /// </summary>
    public string[] droplist;
    public GameObject playingWarning;

    /// <summary>
    /// Type 1 shows the crate warning and any other value the contract warning; noClick is also
    /// enabled.
    /// </summary>
    public void openMessage(int typ)
    {
        playingWarning.SetActive(true);
        if (typ == 1)
        {
            playingWarning.transform.GetChild(0).GetComponent<Text>().text = "You can't open a crate while you idle";
        }
        else
        {
            playingWarning.transform.GetChild(0).GetComponent<Text>().text = "You can't open a contract while you idle";
        }

        noClick.SetActive(true);
    }

    /// <summary>
    /// Stores the checkout toggle that Start restores.
    /// </summary>
    public void setCheckOut(bool ck)
    {
        PlayerPrefs.SetInt("autocheck", !ck ? 0 : 1);
    }

    /// <summary>
    /// Deleting an unusual item reports an achievement before removal.
    /// </summary>
    public void deleteObject()
    {
        if (toDelete.unusual)
        {
            Social.ReportProgress("grp.never_achievement", 100.0f, reportScore);
        }

        DataService.removeItem(toDelete);
        updateItemsBase(PlayerPrefs.GetInt("page"));
    }

    /// <summary>
    /// Stores the delete-confirmation toggle that Start restores.
    /// </summary>
    public void setDelete(bool ck)
    {
        PlayerPrefs.SetInt("askdelete", !ck ? 0 : 1);
    }

    /// <summary>
    /// Lists the contents of the crate containing the collection item, marking owned items, by
    /// rebuilding Text rows under "contentCollection".
    /// </summary>
    public void showCollection()
    {
        collectionPanel.SetActive(true);
        GameObject cntr = GameObject.Find("Crates");
        List<crateDrops.Drops> crateItems = new List<crateDrops.Drops>();
        string crateName = string.Empty;

        // The last child of "Crates" is skipped, and only the first crate containing the item sets
        // the title and list.
        for (int i = 0; i < cntr.transform.childCount - 1; i++)
        {
            foreach (crateDrops.Drops drp in cntr.transform.GetChild(i).GetComponent<crateDrops>().drops)
            {
                if (crateName == string.Empty)
                {
                    if (drp.id == collection.item_name)
                    {
                        crateName = cntr.transform.GetChild(i).name;
                        crateItems = cntr.transform.GetChild(i).GetComponent<crateDrops>().drops;

                        collectionPanel.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = StringTable.singleton.getTranslation(crateName);
                    }
                }
            }
        }

        var ctt = collectionPanel.transform.GetChild(0).GetChild(1).GetChild(0).GetChild(0);

        if (ctt.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so the old rows remain as children
            // until then.
            Destroy(ctt.GetChild(0).gameObject);
        }

        GameObject cont = GameObject.Find("contentCollection");

        // Row height follows the screen, e.g. a height of 1920 gives 43 with a font size of 37.
        int sz = Mathf.RoundToInt(Screen.height / 45.0f);
        for (int i = 0; i < cont.transform.childCount; i++)
        {
            Destroy(cont.transform.GetChild(i).gameObject);
        }

        if (crateItems.Count > 0)
        {
            int ordr = 0;
            foreach (crateDrops.Drops itm in crateItems)
            {
                bool d = false;
                foreach (ItemDB i in this.items)
                {
                    if (i.name == itm.id)
                    {
                        d = true;
                        break;
                    }
                }

                GameObject obx = new GameObject(itm.id);
                obx.transform.SetParent(cont.transform, true);
                obx.AddComponent<Text>();
                obx.GetComponent<Text>().font = font_to_use;
                // A "►" prefix marks drops whose id is present in the last loaded inventory.
                obx.GetComponent<Text>().text = (!d ? string.Empty : "►") + itm.name;
                obx.GetComponent<Text>().fontSize = sz - 6;
                obx.GetComponent<Text>().color = StringTable.singleton.getColor(itm.quality);
                obx.GetComponent<RectTransform>().pivot = new Vector2(0, 0);
                obx.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, sz);

                ordr++;
            }

            // Content height leaves one extra row, e.g. 10 drops at 43 give 473.
            cont.GetComponent<RectTransform>().sizeDelta = new Vector2(cont.GetComponent<RectTransform>().sizeDelta.x, (sz * (ordr + 1)));
        }
    }

    public Font font_to_use;
    public GameObject sortButton;

    public void toggleSorting()
    {
        sortButton.SetActive(!sortButton.activeInHierarchy);
    }

    /// <summary>
    /// Reorders the stored items with DataService.sort and repaints the current page.
    /// </summary>
    public void orderElements(string how)
    {
        DataService.sort(how);

        updateItemsBase(PlayerPrefs.GetInt("page"));
    }


    /// <summary>
    /// Pairs a crate id with the id of the key that opens it.
    /// </summary>
    [Serializable]
    public class CrateSystem
    {
        public string crate;
        public string key;
    }

    //Pool for loaded textures (unity 5.5 has not LoadAllAssetsInDirectory and this is issues to download assets)
    [Serializable]
    public class TexturePool
    {
        /// <summary>
        /// getSpriteFor returns the sprite of the first entry whose id equals the requested crate
        /// or key id.
        /// </summary>
        public string id;
        public Sprite sprite;
    }
}
