/*
 * Unity behaviour that runs a purchase demo from UI buttons, with each handler forwarding to the
 * shared IAPAgent singleton and writing status into m_uiTextMsg. Start creates the agent and sends
 * the input field's user id, so the agent exists before any handler reaches IAPAgent.Instance.
 * Results arrive later in the private callbacks, which build a message in m_msg and then show it.
 * A product query fills m_shopProducts and the dropdown, and buying looks up the dropdown's
 * selected text in that list, so a successful query must come before a purchase.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class IAPDemoScript : MonoBehaviour {
	public Text 			m_uiTextMsg;
	public InputField		m_uiUserId;
	public Dropdown 		m_uiDropDownList;

	private string[] 		_identifiers;

	/// <summary>
	/// Starts empty, so buying before a successful query always reports a wrong selection; the
	/// query callback replaces the whole list.
	/// </summary>
	private List<IAPProduct> m_shopProducts;

	private string 			m_msg;

	// Use this for initialization
	void Start () {
		IAPAgent.CreateInstanceIfNeeded ();

		//Local Cache.
		_identifiers = new string[5];
		_identifiers[0] = "consumable.01";
		_identifiers[1] = "consumable.02";
		_identifiers[2] = "nonconsumable.01";
		_identifiers[3] = "nonconsumable.02";
		_identifiers[4] = "nonconsumable.03";

		m_shopProducts = new List<IAPProduct> ();

		m_msg = string.Empty;

		// Sends whatever the input field holds at startup, which may be an empty string.
		OnSetId ();
	}

	public void OnSetId() {
		IAPAgent.Instance.setUserId (m_uiUserId.text);
		m_uiTextMsg.text = "Set User Id: " + m_uiUserId.text;
	}

	public void OnEmptyId() {
		m_uiUserId.text = string.Empty;
		IAPAgent.Instance.clearUserId ();
		m_uiTextMsg.text = "empty User Id";
	}

	public void OnInitClicked() {
		m_uiTextMsg.text = string.Empty;
		IAPAgent.Instance.init (onInit);
	}

	public void OnIsShopInitClicked() {
		m_uiTextMsg.text = string.Empty;
		m_uiTextMsg.text = "Is Shop Initiated?: "+IAPAgent.Instance.isShopInit;
	}

	public void OnIsShopLoadedClicked() {
		m_uiTextMsg.text = string.Empty;
		m_uiTextMsg.text = "Is Shop Loaded?: "+IAPAgent.Instance.isShopLoaded;
	}

	public void OnLoginClicked() {

		m_uiTextMsg.text = "Login Xiao Mi";
		IAPAgent.Instance.loginXM(OnXiaoMiLoginReturned);

	}

	public void OnQueryInventoryClicked() {
		m_uiTextMsg.text = "Query Inventory";
		IAPAgent.Instance.requestIAPProduct(onQueryProductReturned);
	}

	//Buy nonConsumables
	public void OnBuyItemClicked() {
		// Matches by display name, not id: the selected option's text is compared with each
		// product's m_name, and the first match's m_id is the one purchased.
		int result = m_shopProducts.FindIndex((IAPProduct ni)=> { return ni.m_name == m_uiDropDownList.options[m_uiDropDownList.value].text;} );
		if (result == -1) {
			m_uiTextMsg.text = "Wrong Selection is Clicked"; 
		}
		else   {
			IAPAgent.Instance.purchaseItem(m_shopProducts[result].m_id, onPurchaseItemReturn);
		}
	}

	public void OnRestoreClicked() {
		IAPAgent.Instance.restorePurchases(onRestorePurchaseReturn);
	}

	public void OnXiaoMiUserIdClicked() {
		m_uiTextMsg.text = "XiaoMiUserId: " + IAPAgent.Instance.getXMId ();
		Debug.Log (m_uiTextMsg.text);
	}

	public void OnXiaoMiLoginTokenClicked() {
		m_uiTextMsg.text = "XiaoMiLoginToken: " + IAPAgent.Instance.getLoginToken ();
		Debug.Log (m_uiTextMsg.text);
	}

	public void OnQuitClicked() {
		Application.Quit ();
	}

	//Return Callbacks
	private void onInit(IAPCode _result, string _error) {
		
		string content = "IAP Status: " + _result.ToString ();
		if (_error != string.Empty) {
			content += " , Message: " + _error;
		}
		m_uiTextMsg.text = content;
	}

	void onPurchaseItemReturn(IAPCode result, string _error, IAPVerifiedProduct _purchaseItem) {

		m_msg = string.Format ("onPurchaseItemReturn For Id: {0} Result: {1}, Please Confirm Purchase to make sure this IAP won't be called again.", _purchaseItem.productId, result.ToString ());
		if (_error != string.Empty) {
			m_msg += " , Message: " + _error;
		}

		#region The following part is setup for Google Play, if it is not your choice.
		// On SUCCESS the purchase is confirmed at once with the product id, before the message is
		// shown.
		if (result == IAPCode.SUCCESS) {
			IAPAgent.Instance.confirmPurchase(_purchaseItem.productId);
		}
		#endregion
		m_uiTextMsg.text = m_msg;
		
	}

	void onQueryProductReturned(IAPCode result, string _error, List<IAPProduct> _listOfProduct, List<IAPVerifiedProduct> _listOfOwnItems) {
		m_msg = "Query Result: " + result.ToString ();
		if (_error != string.Empty) {
			m_msg += " , Message: " + _error;
		}

		// The product list and dropdown change only on SUCCESS with a non-null product list;
		// otherwise the previous list stays.
		if (result == IAPCode.SUCCESS && _listOfProduct != null) {
			if (_listOfProduct != null) {
				m_shopProducts = _listOfProduct;
				m_msg += ", total Product: " + _listOfProduct.Count;
			}
			if (_listOfOwnItems != null) {
				m_msg += ", total Own Products: " + _listOfOwnItems.Count + ", Please consider to either consume the items or pass in things to player";
			}

			List<Dropdown.OptionData> datalist = new List<Dropdown.OptionData>();
			for (int index = 0; index < m_shopProducts.Count; ++index) {
				datalist.Add(new Dropdown.OptionData(m_shopProducts[index].m_name));
			}
			// AddOptions appends to the dropdown's existing options and does not replace them.
			m_uiDropDownList.AddOptions (datalist);
		}

		m_uiTextMsg.text = m_msg;
	}

	void onRestorePurchaseReturn(IAPCode result, string _error, List<IAPVerifiedProduct> _purchases) {
		m_msg = "RestorePurchasesReturn Result: " + result.ToString ();
		if (_error != string.Empty) {
			m_msg += " , Message: " + _error;
		}
		if (result == IAPCode.SUCCESS) {
			m_msg += ", total Product: " + _purchases.Count + "\nContent: ";
		}

		if (_purchases != null) {
			for (int index = 0; index < _purchases.Count; ++index) {
				// Each restored id is followed by a comma, so two ids "a" and "b" give "a,b,".
				m_msg += _purchases [index].productId + ",";
			}
		}

		m_msg += "\nall the Products Must be Confirmed after you unlock the content";

		m_uiTextMsg.text = m_msg;
	}

	/// <summary>
	/// Receives only a success flag from loginXM; the id and token are read separately through the
	/// two other buttons.
	/// </summary>
	void OnXiaoMiLoginReturned(bool _isTrue) {
		m_msg = "XiaoMiLoginedReturned : " + _isTrue;

		m_uiTextMsg.text = m_msg;
	}

}
