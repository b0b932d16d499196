/*
 * Opens the checkout for one shop item when its Button is clicked, filling the crateComposer
 * singleton's panels with the item's price and name.
 */
using UnityEngine;
using UnityEngine.UI;

public class purchasableItem : MonoBehaviour {

	public float price;
	public string unique;
	public string item_name;
	private Button.ButtonClickedEvent doClick = new Button.ButtonClickedEvent();

	void Start () {
		// Assigning a new event replaces the Button's own, so listeners added to onClick before
		// Start no longer fire.
		GetComponent<Button>().onClick=doClick;
		doClick.AddListener(openStore);
	}

	void openStore(){
		GameObject.Find ("picksound").GetComponent<AudioSource> ().Play ();
		PlayerPrefs.SetString ("act_obj", unique);
		PlayerPrefs.SetFloat ("act_price",price);
		// A price of -1 marks an item paid for with a video ad instead of money.
		if(price!=-1){
			// With autocheck unset or 0 the confirmation panel shows the price, or FREE when
			// isFree is set; any other value skips confirmation and calls doPurchase at once.
			if(PlayerPrefs.GetInt( "autocheck",0)==0){
			crateComposer.singleton.checkingOut.transform.Find("main").Find("mini").Find("top").Find("ITEM_PRICE").GetComponent<Text>().text = crateComposer.singleton.isFree?"FREE":"$"+price;
			crateComposer.singleton.checkingOut.transform.Find("main").Find("ITEM_PRICE_B").GetComponent<Text>().text = crateComposer.singleton.isFree?"FREE":"$"+price;
			crateComposer.singleton.checkingOut.SetActive(true);
			}else{
				crateComposer.singleton.noClick.SetActive (true);
				crateComposer.singleton.checkOutPanel.SetActive (true);
				crateComposer.singleton.doPurchase ();
			}
		}
		else{
			crateComposer.singleton.checkingOut.SetActive (true);
			crateComposer.singleton.checkingOut.transform.Find ("main").Find ("mini").Find ("top").Find ("ITEM_PRICE").GetComponent<Text> ().text = "Video Ad";
			crateComposer.singleton.checkingOut.transform.Find("main").Find("ITEM_PRICE_B").GetComponent<Text>().text = "Video Ad";
		}
		crateComposer.singleton.checkingOut.transform.Find("main").Find("mini").Find("top").Find("ITEM_NAME").GetComponent<Text>().text = item_name;
	}
}
