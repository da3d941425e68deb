/*
 * Singleton that loads a purchase-platform prefab from Resources, subscribes to its callbacks and
 * turns them into EventManager events plus calls on one per-purchase listener. Only one purchase
 * runs at a time. PurchaseItem sets a lock and records the key and source, and they are saved
 * encrypted to a file so they can be restored after a restart. ResetPurchaseInfo clears them once
 * an outcome for that key arrives. A success that carries extra data is handed to
 * PurchaseBillingHelper and polled by a coroutine until a result appears or the wait time runs
 * out. Until Init creates the platform, purchases are ignored and price queries return the static
 * defaults.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using MTXxtea;

namespace QuabeRex.Purchase{
	public class SolreTraManager : MonoBehaviour {
		public bool debugInfo = false;

		public static string InitEvent = "SOLRETRAMANAGER_Init_Event";
		public static string PurchaseEvent = "SOLRETRAMANAGER_Purchase_Event";
		public static string PurchaseFinished = "SOLRETRAMANAGER_Purchase_Finished";

		public static string DEFAULT_PRICEOFITEM_STRING = string.Empty;
		public static double DEFAULT_PRICEOFITEM_DOUBLE = 0; 
		public static string DEFAULT_PRICEOFITEM_CURRENCY = "USD"; 
		public static int DEFAULT_PRICEOFITEM_CENT = 0; 

		private bool _lockPurchase = false;

		private MTIPurchasePlatform _purchasePlatform;
		private SolreTraManagerPurchaseListener _currPurchaseListener;

		public string dataKey = "SolreTraManager";
		public string dataFile = "/mtpm.bin";
		private string _currPurchaseKey = string.Empty;
		private string _currPurchaseSourceVia = string.Empty;

		public float waitServerCheckTimeLength = 5;
		public string mtIPurchasePlatfomPath = "SolreTraManager/MTIPurchasePlatformItem";

		#region publi method
		static SolreTraManager _instance;
		public static SolreTraManager Instance{
			get{ return _instance;}
		}

		/// <summary>
		/// Checks run in order: a missing platform counts as still initializing. Item prices are
		/// checked only after a successful init. Any init state not matched above falls through to
		/// Success without checking prices.
		/// </summary>
		public CheckIAPItemAvailableResult CheckPayItemsAvailable(params IGameIapItem[] iapItems)
		{
			if (_purchasePlatform == null || _purchasePlatform.initResult == PurchaseInitResult.Initing) {
				return CheckIAPItemAvailableResult.PurchaseSystemInitializing;
			}

			if (_purchasePlatform.initResult == PurchaseInitResult.NetworkError) {
				return CheckIAPItemAvailableResult.NetworkError;
			}

			if (_purchasePlatform.initResult == PurchaseInitResult.GooglePurchaseNotAvailable) {
				return CheckIAPItemAvailableResult.GooglePurchaseNotAvailable;
			}

			if (_purchasePlatform.initResult == PurchaseInitResult.Success) {
				foreach (IGameIapItem item in iapItems) {
					if (!item.PriceAvailable()) {
						return CheckIAPItemAvailableResult.FetchPriceFail;
					}
				}
			}

			return CheckIAPItemAvailableResult.Success;
		}

		/// <summary>
		/// A later copy destroys its whole GameObject, so the first instance stays the singleton
		/// across scene loads.
		/// </summary>
		void Awake(){
			if (Instance != null && Instance != this) {
				Destroy(this.gameObject);
			}else{
				_instance = this;
				DontDestroyOnLoad (this.gameObject);
			}
		}

		/// <summary>
		/// Init the specified PurchasePlatform.
		/// </summary>
		/// <param name="purchasePlatformInfo">Purchase platform.</param>
		public void Init(MTIPurchasePlatformInfo purchasePlatformInfo){
			// Init runs at most once after it succeeds. If the prefab load fails,
			// _purchasePlatform stays null, so Init can be called again.
			if (_purchasePlatform != null)
				return;
			
			EventManager.ExecuteEvent<SolreTraInitEvent, string> (SolreTraManager.InitEvent, SolreTraInitEvent.ManagerInit, string.Empty);
			purchasePlatformInfo.debugInfo = debugInfo;

			GameObject payPlatformGo = Resources.Load<GameObject> (mtIPurchasePlatfomPath);
			if(payPlatformGo == null){
				EventManager.ExecuteEvent<SolreTraInitEvent, string> (SolreTraManager.InitEvent, SolreTraInitEvent.ManagerInitFailed, string.Format ("mtIPurchasePlatfomPath = {0}, not exit!", mtIPurchasePlatfomPath));
				return;
			}

			//Setp1:Load data
			LoadData ();

			//Step2:Init Pay Platform
			GameObject payPlatformObject = Instantiate(payPlatformGo) as GameObject;
			_purchasePlatform = payPlatformObject.GetComponent<MTIPurchasePlatform>();
			if(_purchasePlatform != null){
				EventManager.ExecuteEvent<SolreTraInitEvent, string> (SolreTraManager.InitEvent, SolreTraInitEvent.ManagerInitSucc, string.Empty);

				// Handlers are attached before the platform's Init so that callbacks fired during
				// Init are not lost.
				_purchasePlatform.transform.SetParent(this.transform);
				_purchasePlatform.onInit += OnPlatforInit;
				_purchasePlatform.onInitSucc += OnPlatforInitSucc;
				_purchasePlatform.onInitFailed += OnPlatforInitFailed;
				_purchasePlatform.onPurchaseCancelled += OnPurchaseCancelled;
				_purchasePlatform.onPurchaseError += OnPurchaseError;
				_purchasePlatform.onPurchaseFinished += OnPurchaseFinished;
				_purchasePlatform.onPurchaseStarted += OnPurchaseStarted;

				_purchasePlatform.Init(purchasePlatformInfo);
			}else{
				EventManager.ExecuteEvent<SolreTraInitEvent, string> (SolreTraManager.InitEvent, SolreTraInitEvent.ManagerInitFailed, string.Format("mtIPurchasePlatfomPath = {0}, payPlatform == null!", mtIPurchasePlatfomPath));
			}
		}

		private void LoadData(){
			// If the file is missing or empty, the key and source keep their empty defaults.
			byte[] mtBy = FileUtil.SafeReadAllBytes (Application.persistentDataPath + dataFile);
			if (mtBy != null && mtBy.Length > 0) {
				// Either JSON field may be absent; a missing one reads as an empty string.
				MTJSONObject mtJson = QuabeRex.Utils.StringUtil.DeserializeFromStringToMTJson (MTXXTea.DecryptToString(mtBy, dataKey));
				_currPurchaseKey = mtJson.GetString ("currPurchaseKey", string.Empty);
				_currPurchaseSourceVia = mtJson.GetString ("currPurchaseSourceVia", string.Empty);
			}
		}

		private void SaveData(){
			MTJSONObject mtJson = MTJSONObject.CreateDict ();
			mtJson.Set ("currPurchaseKey", _currPurchaseKey);
			mtJson.Set ("currPurchaseSourceVia", _currPurchaseSourceVia);
			FileUtil.SafeWriteAllBytes (Application.persistentDataPath + dataFile, MTXXTea.Encrypt(mtJson.ToString(), dataKey));
		}

		/// <summary>
		/// Returns the source only for the purchase currently recorded, whether started in this
		/// session or restored from the file; any other key gets an empty string.
		/// </summary>
		public string PurchaseSourceVia(string key){
			if (key == _currPurchaseKey) {
				return _currPurchaseSourceVia;
			}
			return string.Empty;
		}

		/// <summary>
		/// Purchases the item.
		/// </summary>
		/// <param name="key">Key.</param>
		public void PurchaseItem(string key, string source, SolreTraManagerPurchaseListener listener, SolreTraResult forceResult = SolreTraResult.None){
			// The call is silently ignored while another purchase holds the lock, before Init
			// succeeds, or for an empty key. The key must not be null, because Length is read on
			// it.
			if (_lockPurchase == false && _purchasePlatform != null && key.Length > 0) {
				_lockPurchase = true;
				_currPurchaseKey = key;
				_currPurchaseSourceVia = source;
				// Saving happens before the platform is asked, so the key and source survive if
				// the app stops mid-purchase.
				SaveData ();
				_currPurchaseListener = listener;

				// A forceResult skips the platform and replays start plus one outcome. Succ passes
				// null extra, so no server check runs. Any value other than None, Succ or Cancel
				// is reported as an error.
				if(forceResult == SolreTraResult.None)
					_purchasePlatform.PurchaseItem(_currPurchaseKey);
				else{
					OnPurchaseStarted(_currPurchaseKey);
					if(forceResult == SolreTraResult.Succ){
						OnPurchaseFinished(_currPurchaseKey, null);
					}else if(forceResult == SolreTraResult.Cancel){
						OnPurchaseCancelled(_currPurchaseKey);
					}else{
						OnPurchaseError(_currPurchaseKey, "forceResult result", string.Empty);
					}
				}
			}
		}

		/// <summary>
		/// These price queries fall back to the static defaults when there is no platform or the
		/// key is empty.
		/// </summary>
		public string PriceStringOfItem(string key){
			if(_purchasePlatform != null && key.Length > 0)
				return _purchasePlatform.PriceStringOfItem(key);

			return DEFAULT_PRICEOFITEM_STRING;
		}

		public bool PriceCentsAndCurrencyOfItem(string key, out int cents, out string currency){
			if (_purchasePlatform != null && key.Length > 0) {
				return _purchasePlatform.PriceCentsAndCurrencyOfItem (key, out cents, out currency);
			}
			cents = DEFAULT_PRICEOFITEM_CENT;
			currency = DEFAULT_PRICEOFITEM_CURRENCY;
			return false;
		}

		public double PriceDoubleOfItem(string key){
			if(_purchasePlatform != null && key.Length > 0)
				return _purchasePlatform.PriceDoubleOfItem(key);

			return DEFAULT_PRICEOFITEM_DOUBLE;
		}
		#endregion

		#region check server
		/// <summary>
		/// Polls every frame for a verification result. Time is counted in unscaled seconds while
		/// timeScale is 0, so a paused game still times out. With the default 5 seconds at 60
		/// frames per second, that is about 300 polls. No result gives ServerError, code 0 gives
		/// Succ, and any other code gives Invalid.
		/// </summary>
		private IEnumerator WaitServerPurchaseCheck(string key){
			float count = 0;
			PurchaseResult result = null;
			SolreTraResult purchaseRes = SolreTraResult.ServerError;
			while (count < waitServerCheckTimeLength) {
				result = PurchaseBillingHelper.Instance.GetFristPurchaseResult (key, false);
				if (result != null)
					break;
				if (Time.timeScale > 0)
					count += Time.deltaTime;
				else
					count += Time.unscaledDeltaTime;
				yield return null;
			}
			if (result != null) {
				if (result.code == 0) {
					purchaseRes = SolreTraResult.Succ;
				} else {
					purchaseRes = SolreTraResult.Invalid;
				}
			}
			ResetPurchaseInfo (key, purchaseRes, string.Empty);
		}

		/// <summary>
		/// The finished event is always broadcast. The listener, lock and saved key are cleared
		/// only when the key matches the current purchase, so an outcome for another key does not
		/// unlock a purchase in progress.
		/// </summary>
		private void ResetPurchaseInfo(string key, SolreTraResult result, string message){
			EventManager.ExecuteEvent<string, SolreTraResult, string>(SolreTraManager.PurchaseFinished, key, result, message);
			//Send finsh event
			if (key == _currPurchaseKey) {
				if (_currPurchaseListener != null) {
					_currPurchaseListener.OnPurchaseFinished (_currPurchaseKey, result);
				}
				//do finish info
				_currPurchaseListener = null;
				_lockPurchase = false;
				_currPurchaseKey = string.Empty;
				_currPurchaseSourceVia = string.Empty;
				SaveData ();
			}
		}
		#endregion

		#region call back
		public void OnPlatforInit(){
			EventManager.ExecuteEvent<SolreTraInitEvent, string> (SolreTraManager.InitEvent, SolreTraInitEvent.PlatformInit, string.Empty);
		}

		public void OnPlatforInitSucc(){
			EventManager.ExecuteEvent<SolreTraInitEvent, string> (SolreTraManager.InitEvent, SolreTraInitEvent.PlatformInitSucc, string.Empty);
		}

		public void OnPlatforInitFailed(string message){
			EventManager.ExecuteEvent<SolreTraInitEvent, string> (SolreTraManager.InitEvent, SolreTraInitEvent.PlatformInitFailed, message);
		}

		/// <summary>
		/// Starting only notifies listeners; it changes no purchase state.
		/// </summary>
		public void OnPurchaseStarted(string key){
			EventManager.ExecuteEvent<SolreTraPurchaseEvent, string, string, string>(SolreTraManager.PurchaseEvent, SolreTraPurchaseEvent.Start, key, string.Empty, string.Empty);

			if (_currPurchaseListener != null) {
				_currPurchaseListener.OnPurchaseStarted (key);
			}
		}

		public void OnPurchaseCancelled(string key){
			EventManager.ExecuteEvent<SolreTraPurchaseEvent, string, string, string>(SolreTraManager.PurchaseEvent, SolreTraPurchaseEvent.Cancel, key, string.Empty, string.Empty);
			ResetPurchaseInfo (key, SolreTraResult.Cancel, string.Empty);
		}

		public void OnPurchaseError(string key, string errorInfo, string message){
			EventManager.ExecuteEvent<SolreTraPurchaseEvent, string, string, string>(SolreTraManager.PurchaseEvent, SolreTraPurchaseEvent.Error, key, errorInfo, message);
			// errorInfo, not message, becomes the message passed on with the finished result.
			ResetPurchaseInfo (key, SolreTraResult.Failed, errorInfo);
		}

		/// <summary>
		/// Non-null extra means server verification is wanted. If the helper builds a billing item,
		/// the final result is deferred to the polling coroutine. Otherwise the key is recorded
		/// with code 0 and reported as success at once. With no helper instance, success is
		/// reported without any record.
		/// </summary>
		public void OnPurchaseFinished(string key, Dictionary<string,string> extra){
			EventManager.ExecuteEvent<SolreTraPurchaseEvent, string, string, string>(SolreTraManager.PurchaseEvent, SolreTraPurchaseEvent.Succ, key, string.Empty, string.Empty);

			bool hasServer = extra != null;
			PurchaseBillingHelper instance = PurchaseBillingHelper.Instance;
			if (instance != null) {
				if (hasServer) {
					PurchaseBillingItem billingItem = instance.CreatePurchaseBillingItem (key, extra);
					if (billingItem != null) {
						instance.Check (billingItem);
						StartCoroutine (WaitServerPurchaseCheck (key));
						return;
					}
				}
				instance.AddKey (new PurchaseResult (key, 0));
			}
			ResetPurchaseInfo (key, SolreTraResult.Succ, string.Empty);
		}
		#endregion
	}
}
