using System.Collections.Generic;
using System.Globalization;
using QuabeRex.Purchase;
using UnityEngine.Purchasing;

namespace QuabeRex.IAP
{
    /// <summary>
    /// The purchase platform of SolreTraManager (the component of its platform prefab) over the
    /// store of UnityEngine.Purchasing: it registers the catalogue's products, reads their
    /// prices and buys them. A paid purchase ends with the receipt as extra; a purchase the store
    /// refuses ends as cancelled (the user backed out) or as an error. A product that the store
    /// lists with no price shows the catalogue's default price (in the default currency, USD).
    /// </summary>
    public class UnityIAPPurchasePlatform : MTIPurchasePlatform, IStoreListener
    {
        private IStoreController _controller;

        public override void Init(MTIPurchasePlatformInfo info)
        {
            base.Init(info);
            initResult = PurchaseInitResult.Initing;
            InvokeOnInit();
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (MTIPurchasePlatformItem item in info.items.Values)
            {
                builder.AddProduct(item.key, ToProductType(item.type));
            }
            UnityPurchasing.Initialize(this, builder);
        }

        private static ProductType ToProductType(MTIPurchasePlatformItemType type)
        {
            switch (type)
            {
                case MTIPurchasePlatformItemType.NonConsumable:
                    return ProductType.NonConsumable;
                case MTIPurchasePlatformItemType.Subscription:
                    return ProductType.Subscription;
                default:
                    return ProductType.Consumable;
            }
        }

        private Product GetProduct(string key)
        {
            return _controller != null ? _controller.products.WithID(key) : null;
        }

        public override void PurchaseItem(string key)
        {
            Product product = GetProduct(key);
            if (product == null || !product.availableToPurchase)
            {
                InvokeOnPurchaseError(key, "ProductUnavailable", "store not ready or product unknown");
                return;
            }
            InvokeOnPurchaseStarted(key);
            _controller.InitiatePurchase(product);
        }

        public override bool HasItem(string key)
        {
            Product product = GetProduct(key);
            return product != null && product.hasReceipt;
        }

        public override string PriceStringOfItem(string key)
        {
            Product product = GetProduct(key);
            if (product != null && string.IsNullOrEmpty(product.metadata.localizedPriceString) && _info.items.ContainsKey(key))
            {
                return "$" + _info.items[key].defautPrice.ToString("0.00", CultureInfo.InvariantCulture);
            }
            return product != null ? product.metadata.localizedPriceString : base.PriceStringOfItem(key);
        }

        public override double PriceDoubleOfItem(string key)
        {
            Product product = GetProduct(key);
            if (product != null && product.metadata.localizedPrice == 0 && _info.items.ContainsKey(key))
            {
                return _info.items[key].defautPrice;
            }
            return product != null ? (double)product.metadata.localizedPrice : base.PriceDoubleOfItem(key);
        }

        public override bool PriceCentsAndCurrencyOfItem(string key, out int cents, out string currency)
        {
            Product product = GetProduct(key);
            if (product == null)
            {
                return base.PriceCentsAndCurrencyOfItem(key, out cents, out currency);
            }
            cents = (int)(product.metadata.localizedPrice * 100);
            currency = product.metadata.isoCurrencyCode;
            return true;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            initResult = PurchaseInitResult.Success;
            InvokeOnInitSucc();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            initResult = error == InitializationFailureReason.PurchasingUnavailable
                ? PurchaseInitResult.GooglePurchaseNotAvailable
                : PurchaseInitResult.NetworkError;
            InvokeOnInitFailed(error.ToString());
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Dictionary<string, string> extra = new Dictionary<string, string>();
            extra["receipt"] = e.purchasedProduct.receipt;
            extra["transactionID"] = e.purchasedProduct.transactionID;
            InvokeOnPurchaseFinished(e.purchasedProduct.definition.id, extra);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            if (reason == PurchaseFailureReason.UserCancelled)
            {
                InvokeOnPurchaseCancelled(product.definition.id);
            }
            else
            {
                InvokeOnPurchaseError(product.definition.id, reason.ToString(), string.Empty);
            }
        }
    }
}
