/*
 * Base purchase-platform component whose virtual methods return placeholder values: an empty price
 * string, zero cents in "USD", no owned items, and a purchase call that does nothing. A subclass
 * overrides them and reports progress through the protected Invoke helpers. Each helper forwards
 * to whatever delegates a listener has attached to the public callback fields. Init only stores
 * the info for the subclass to read.
 */
using UnityEngine;
using System.Collections.Generic;
using MTXxtea;

namespace QuabeRex.Purchase{
	public class MTIPurchasePlatform : MonoBehaviour {
		private PurchaseInitResult _initResult;
		/// <summary>
		/// Only subclasses can assign the init state; outside code, such as the manager's
		/// availability check, reads it.
		/// </summary>
		public PurchaseInitResult initResult{
			get{return _initResult;}
			protected set{_initResult = value;}
		}
		public delegate void OnInit();
		public OnInit onInit;
		public delegate void OnInitSucc();
		public OnInitSucc onInitSucc;
		public delegate void OnInitFailed(string message);
		public OnInitFailed onInitFailed;
		public delegate void OnPurchaseStarted(string key);
		public OnPurchaseStarted onPurchaseStarted;
		public delegate void OnPurchaseCancelled(string key);
		public OnPurchaseCancelled onPurchaseCancelled;
		public delegate void OnPurchaseError(string key, string errorInfo, string message);
		public OnPurchaseError onPurchaseError;
		public delegate void OnPurchaseFinished(string key, Dictionary<string,string> extra);
		public OnPurchaseFinished onPurchaseFinished;

		protected MTIPurchasePlatformInfo _info;
		public virtual void Init(MTIPurchasePlatformInfo info){
			_info = info;
		}

		public virtual void PurchaseItem(string key){

		}

		/// <summary>
		/// The defaults come from SolreTraManager's static fields, so changing those changes what
		/// every non-overriding platform reports.
		/// </summary>
		public virtual string PriceStringOfItem(string key){
			return SolreTraManager.DEFAULT_PRICEOFITEM_STRING;
		}

		public virtual bool HasItem(string key){
			return false;
		}

		/// <summary>
		/// Returning false tells the caller the out values are fallbacks rather than a real price.
		/// </summary>
		public virtual bool PriceCentsAndCurrencyOfItem(string key, out int cents, out string currency){
			cents = SolreTraManager.DEFAULT_PRICEOFITEM_CENT;
			currency = SolreTraManager.DEFAULT_PRICEOFITEM_CURRENCY;
			return false;
		}

		public virtual double PriceDoubleOfItem(string key){
			return SolreTraManager.DEFAULT_PRICEOFITEM_DOUBLE;
		}

		/// <summary>
		/// Each helper null-checks first because an invoke on a delegate field with no subscribers
		/// would throw.
		/// </summary>
		protected void InvokeOnInit(){
			if (onInit != null)
				onInit();
		}

		protected void InvokeOnInitSucc(){
			if (onInitSucc != null)
				onInitSucc();
		}

		/// <summary>
		/// The parameter named key carries the failure message that onInitFailed receives.
		/// </summary>
		protected void InvokeOnInitFailed(string key){
			if (onInitFailed != null)
				onInitFailed(key);
		}

		protected void InvokeOnPurchaseStarted(string key){
			if (onPurchaseStarted != null)
				onPurchaseStarted(key);
		}

		protected void InvokeOnPurchaseCancelled(string key){
			if (onPurchaseCancelled != null)
				onPurchaseCancelled(key);
		}

		protected void InvokeOnPurchaseError(string key, string errorInfo, string message){
			if (onPurchaseError != null)
				onPurchaseError(key, errorInfo, message);
		}

		protected void InvokeOnPurchaseFinished(string key, Dictionary<string,string> extra){
			if (onPurchaseFinished != null)
				onPurchaseFinished(key, extra);
		}
	}
}
