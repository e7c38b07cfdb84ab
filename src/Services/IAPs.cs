/*
 * Runs in-app purchases as a service. StartUp subscribes to store and purchase events, asks the
 * store for its item list and starts product validation through the static IIAP held in _iap.
 * BeginIAPs moves iapsState from OPENING to OPENED once validation succeeds, and BuyIAP only runs
 * while OPENED. BuyIAP records a Transaction that the receipt, failure and cancel handlers move
 * out of PROCESSING. Each received receipt is kept in Env.androidreceipt and sent for server
 * validation by the GSS, GVS or CGS path. ProcessIAPResponse then either schedules a retry or
 * confirms the receipt, tracks revenue, grants the purchase and finalizes the transaction; Restart
 * cancels pending work and runs StartUp again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Zenmetor.IAP;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Crittercism;
using Zenmetor.Plugins.AStats;
using Zenmetor.Plugins.ASocial;
using Zenmetor.JSON;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Debug = UnityEngine.Debug;




namespace Services {public class IAPs : Service
{
    /// <summary>
    /// Registers the logger under the name "GlobalLogger.IAPs" when the singleton is constructed.
    /// </summary>
    public class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("GlobalLogger.IAPs");
        }
    }
    
    /// <summary>
    /// GetIAPSaleState returns this only when the validated store price differs from the reference
    /// default price; salePrice holds the store price.
    /// </summary>
    public class SaleState
    {
        public float salePrice;
    }
    
    /// <summary>
    /// One purchase started by BuyIAP. The receipt, failure and cancel handlers find it by
    /// productId and set state, and that releases BuyIAP's waiting sequence.
    /// </summary>
    private class Transaction
    {
        /// <summary>
        /// Declared order matters. BuyIAP's trigger waits for state &gt; PROCESSING, so PROCESSING
        /// must stay first and every outcome must come after it. PROCESSING is also the default
        /// value of a new Transaction.
        /// </summary>
        public enum State
        {
            PROCESSING,
            COMPLETE,
            CANCELED,
            FAILED
        }
        
        public Transaction.State state;
        public string productId;
        public string transactionId;
        /// <summary>
        /// Base64 receipt text built by CreatePendingReceiptInfo when the receipt arrives.
        /// </summary>
        public string result_receipt;
        public int result_errorCode;
        public string result_errorMessage;
    }
    
    private class IAPsProductPurchaseException : Exception
    {
        public IAPsProductPurchaseException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// CLOSED is the default. BeginIAPs sets OPENING, StartProcessing sets OPENED, and
    /// CheckIAPsState sets CLOSED when validation did not succeed.
    /// </summary>
    public enum IAPsState
    {
        CLOSED,
        OPENING,
        OPENED
    }
    
    /// <summary>
    /// Order matters: BeginIAPs waits for _validationState &gt; STARTED. SUCCESSED and FAILED both
    /// end that wait, while NONE and STARTED keep it waiting.
    /// </summary>
    private enum IAPsValiding
    {
        NONE,
        STARTED,
        SUCCESSED,
        FAILED
    }
    
    public IAPs.IAPsState iapsState;
    
    /// <summary>
    /// Static, so every IAPs instance shares one IIAP and its events. StartUp's -=/+= pairs keep
    /// each handler of this instance registered once.
    /// </summary>
    private static IIAP _iap = new IAPDummy();
    
    /// <summary>
    /// Each field holds the sequence that is currently running, so a new call or EndIAPs can
    /// terminate the previous one.
    /// </summary>
    private GameAction _buyIAPOperationSequence;
    private GameAction _beginIAPsOperationSequence;
    
    /// <summary>
    /// Restart does not reset this. Once it is SUCCESSED, later ValidateProducts calls do nothing
    /// and BeginIAPs passes its wait at once.
    /// </summary>
    private IAPs.IAPsValiding _validationState = IAPs.IAPsValiding.NONE;
    
    /// <summary>
    /// Set by RestoreDurable and replaced on each call; the restore handlers subscribed in StartUp
    /// invoke it.
    /// </summary>
    private System.Action _onRestoreFinished;
    
    private System.Action<int> _onRestoreFailed;
    
    /// <summary>
    /// Maps sku to the localized price string from the last OK store item response; GetPriceOfIAP
    /// reads it with a lowercased product id.
    /// </summary>
    private Dictionary<string, string> _itemsRecieved = new Dictionary<string, string>();
    
    /// <summary>
    /// Maps sku to currency code, filled from the same response as the price map below; an item
    /// without PriceValue gets no numeric price entry.
    /// </summary>
    private Dictionary<string, string> _currencyItemsRecieved = new Dictionary<string, string>();
    
    private Dictionary<string, decimal> _currencyRecievedItemsPriceValues = new Dictionary<string, decimal>();
    
    /// <summary>
    /// Purchases started by BuyIAP and not yet resolved; ValidateTransactionResult removes each one
    /// once its outcome is handled.
    /// </summary>
    private List<IAPs.Transaction> _activeTransactions = new List<IAPs.Transaction>();
    
    /// <summary>
    /// Skus sent for server validation whose response has not been finalized. OnReceiptReceived
    /// skips a sku found here, so a repeated receipt does not start a second validation.
    /// </summary>
    private List<string> _productsBeingValidatedOnServer = new List<string>();
    
    /// <summary>
    /// Pending retry delays from ProcessIAPResponse, kept so Restart can cancel them; each one
    /// removes itself when it finishes.
    /// </summary>
    private List<WaitForSecondsOperation> _waitActions = new List<WaitForSecondsOperation>();
    
    /// <summary>
    /// Product ids for the current platform, rebuilt each time ValidateProducts starts a
    /// validation.
    /// </summary>
    private List<string> _productsInConfig = new List<string>();
    
    public IIAP IAP
    {
        get
        {
            return IAPs._iap;
        }
    }
    
    /// <summary>
    /// The -= before each += means repeated StartUp calls, such as the one from Restart, leave each
    /// handler subscribed once instead of stacking duplicates.
    /// </summary>
    public override void StartUp()
    {
        base.StartUp();
        AInAppPurchase.ReceiptReceived -= new EventHandler<ReceiptReceivedEventArgs>(this.OnReceiptReceived);
        AInAppPurchase.ReceiptReceived += new EventHandler<ReceiptReceivedEventArgs>(this.OnReceiptReceived);
        AInAppPurchase.PurchaseFailed -= new EventHandler<ReceiptReceivedEventArgs>(this.OnPurchaseFailed);
        AInAppPurchase.PurchaseFailed += new EventHandler<ReceiptReceivedEventArgs>(this.OnPurchaseFailed);
        AInAppPurchase.PurchaseCancelled -= new EventHandler<ReceiptReceivedEventArgs>(this.OnPurchaseCancelled);
        AInAppPurchase.PurchaseCancelled += new EventHandler<ReceiptReceivedEventArgs>(this.OnPurchaseCancelled);
        AInAppPurchase.StoreItemsReceived -= new EventHandler<StoreItemsReceivedEventArgs>(this.OnStoreItemsReceived);
        AInAppPurchase.StoreItemsReceived += new EventHandler<StoreItemsReceivedEventArgs>(this.OnStoreItemsReceived);
        IAPs._iap.onProductsValidated -= new productsValidatedDelegate(this.Handle_IAPProductsValidationResult);
        IAPs._iap.onProductsValidated += new productsValidatedDelegate(this.Handle_IAPProductsValidationResult);
        IAPs._iap.onFinishedRestoring -= new System.Action(this.Handle_IAPRestoreFinished);
        IAPs._iap.onFinishedRestoring += new System.Action(this.Handle_IAPRestoreFinished);
        IAPs._iap.onFinishedRestoringWithError -= new finishedRestoringWithErrorDelegate(this.Handle_IAPRestoreFailed);
        IAPs._iap.onFinishedRestoringWithError += new finishedRestoringWithErrorDelegate(this.Handle_IAPRestoreFailed);
        // The reply arrives at OnStoreItemsReceived and fills the price and currency maps.
        AIAP_Wrapper.Instance.QueryStoreItems();
        // Starts product validation unless it is already running or has succeeded.
        this.ValidateProducts();
    }
    
    /// <summary>
    /// In-flight markers and active transactions are dropped, IIAP processing is stopped and
    /// running sequences are terminated before pending retries are cancelled. StartUp then
    /// resubscribes and revalidates. iapsState is not changed here.
    /// </summary>
    public void Restart()
    {
        this._productsBeingValidatedOnServer.Clear();
        IAPs._iap.StopProcessing();
        this._activeTransactions.Clear();
        this.EndIAPs();
        // Walking backwards keeps the remaining indices valid if a cancelled wait's finished
        // handler removes that wait from the list.
        int i = this._waitActions.Count - 1;
        while (i >= 0)
        {
            this._waitActions[i].Cancel();
            i--;
        }
        this._waitActions.Clear();
        this.StartUp();
    }
    
    /// <summary>
    /// Both lookups read the play reference filtered by the platform from GetPlatformType.
    /// </summary>
    public static List<IAPRef> FindAllIAPsByPlatform()
    {
        return RefUtils.FindAllIAPRefsByPlatform(Env.play.reference, IAPs.GetPlatformType());
    }
    
    public static IAPRef FindIAPByProductId(string productId)
    {
        IAPRef result = RefUtils.FindIAPRefByPlatform(Env.play.reference, productId, IAPs.GetPlatformType());
        return result;
    }
    
    /// <summary>
    /// Returns only ANDROID or AMAZON, depending on whether the build is an Amazon build.
    /// </summary>
    public static PlatformType GetPlatformType()
    {
        return (!AJavaTools.Properties.IsBuildAmazon()) ? PlatformType.ANDROID : PlatformType.AMAZON;
    }
    
    /// <summary>
    /// GetValidationData sends this value as the "IDFA" device attribute.
    /// </summary>
    public static string GetIDFA()
    {
        return Env.gameAnalytics.GetDeviceAnalyticId();
    }
    
    /// <summary>
    /// Confirms and drops the stored receipt for sku, and does nothing when none is stored.
    /// ProcessIAPResponse calls this only for a final response, so a receipt stays unconfirmed
    /// while validation is pending or retrying.
    /// </summary>
    public void ConfirmAndroidReceipt(string sku)
    {
        ReceiptReceivedEventArgs value = null;
        Env.androidreceipt.TryGetValue(sku, out value);
        if (value != null)
        {
            ADebug.Log("DDD: ConfirmAndroidReceipt " + sku);
            value.Receipt.Confirm();
            Env.androidreceipt.Remove(sku);
        }
    }
    
    /// <summary>
    /// Every receipt is stored in Env.androidreceipt first, even when the handler returns early, so
    /// ConfirmAndroidReceipt can confirm it later. A newer receipt for the same sku replaces the
    /// stored one.
    /// </summary>
    public void OnReceiptReceived(object sender, ReceiptReceivedEventArgs e)
    {
        Receipt receipt = e.Receipt;
        string sku = receipt.Sku;
        ItemType type = receipt.Type;
        if (Env.androidreceipt.ContainsKey(sku))
        {
            ADebug.LogError("YC -- OnReceiptReceived contains not consumed sku " + sku);
            Env.androidreceipt[sku] = e;
        }
        else
        {
            Env.androidreceipt.Add(sku, e);
        }
        // Restore receipts are handled in any state; all other receipts only while OPENED.
        if (e.ResponseOrigin != ResponseOrigin.RESTORE && this.iapsState != IAPs.IAPsState.OPENED)
        {
            return;
        }
        // Consumable is tested as a flag, so a type that combines Consumable with other flags
        // passes, while Subscription must match exactly.
        if ((type & ItemType.Consumable) == ItemType.Consumable || type == ItemType.Subscription)
        {
            // Marking a pending BuyIAP transaction COMPLETE lets BuyIAP call OnPurchased. The
            // grant itself happens later, in ProcessIAPResponse, after server validation.
            IAPs.Transaction transaction = this.FindActiveTransactionForProduct(sku);
            if (transaction != null)
            {
                transaction.state = IAPs.Transaction.State.COMPLETE;
                transaction.result_receipt = this.CreatePendingReceiptInfo(receipt);
                transaction.transactionId = receipt.Token;
            }
            // A sku still being validated is not sent again; the newer receipt is only stored
            // above.
            if (!this._productsBeingValidatedOnServer.Contains(sku))
            {
                // A sku whose lowercase form contains "milla" is not validated when the inventory
                // already holds "miladonna_player_body_skin"; its receipt stays stored and
                // unconfirmed.
                if (sku.ToLower().Contains("milla") && Env.play.rules.gameState.Inventory.HasBodySkin("miladonna_player_body_skin"))
                {
                    return;
                }
                // originalTransactionId is null on this path. The receipt token serves as
                // transactionId and the base64 receipt as payload.
                this.ValidateOnServerAndGrantIAP(sku, null, receipt.Token, this.CreatePendingReceiptInfo(receipt), e);
            }
        }
        else
        {
            // Other item types are only logged, and their receipts stay stored in
            // Env.androidreceipt.
            string message = string.Format("Unexpected item type (sku={0}, type={1})", sku, receipt.Type);
            UnityEngine.Debug.LogError(message);
        }
    }
    
    /// <summary>
    /// Ignored outside OPENED or when no BuyIAP transaction matches the sku. Otherwise setting
    /// FAILED releases BuyIAP's trigger; the cancel handler below works the same way with CANCELED.
    /// </summary>
    public void OnPurchaseFailed(object sender, ReceiptReceivedEventArgs e)
    {
        if (this.iapsState != IAPs.IAPsState.OPENED)
        {
            return;
        }
        IAPs.Transaction transaction = this.FindActiveTransactionForProduct(e.Sku);
        if (transaction == null)
        {
            return;
        }
        transaction.state = IAPs.Transaction.State.FAILED;
    }
    
    public void OnPurchaseCancelled(object sender, ReceiptReceivedEventArgs e)
    {
        if (this.iapsState != IAPs.IAPsState.OPENED)
        {
            return;
        }
        IAPs.Transaction transaction = this.FindActiveTransactionForProduct(e.Sku);
        if (transaction == null)
        {
            return;
        }
        transaction.state = IAPs.Transaction.State.CANCELED;
    }
    
    /// <summary>
    /// Amazon builds decode the receipt JSON, add the store userId and re-encode it; other builds
    /// use Data unchanged. The result is the ASCII bytes in base64: for example, Data "ab" gives
    /// bytes 0x61 0x62 and returns "YWI=".
    /// </summary>
    private string CreatePendingReceiptInfo(Receipt receipt)
    {
        string text = string.Empty;
        ADebug.Log("YC -- Receipt " + receipt.Data);
        string @string;
        if (AJavaTools.Properties.IsBuildAmazon())
        {
            Dictionary<string, object> dictionary = JSONCodec.Decode<Dictionary<string, object>>(receipt.Data, "Zenmetor.ContractKiller3.Game.Server.");
            dictionary["userId"] = AInAppPurchase.UserId;
            @string = JSONCodec.Encode(dictionary, false);
            ADebug.Log("YC -- Receipt added userid " + @string);
        }
        else
        {
            @string = receipt.Data;
        }
        byte[] bytes = Encoding.ASCII.GetBytes(@string);
        text = Convert.ToBase64String(bytes);
        return text;
    }
    
    public Dictionary<string, string> ItemsRecieved
    {
        get
        {
            return this._itemsRecieved;
        }
    }
    
    /// <summary>
    /// Only an OK response rebuilds the three maps; any other status keeps the previous entries.
    /// Add throws ArgumentException if one response lists the same Sku twice.
    /// </summary>
    public void OnStoreItemsReceived(object sender, StoreItemsReceivedEventArgs e)
    {
        UnityEngine.Debug.Log("DDD: OnStoreItemsReceived");
        if (e.Status == ResponseStatus.OK)
        {
            this._itemsRecieved.Clear();
            this._currencyItemsRecieved.Clear();
            this._currencyRecievedItemsPriceValues.Clear();
            foreach (ItemDescription current in e.Items)
            {
                this._itemsRecieved.Add(current.Sku, current.Price);
                this._currencyItemsRecieved.Add(current.Sku, current.CurrencyCode);
                if (current.PriceValue.HasValue)
                {
                    this._currencyRecievedItemsPriceValues.Add(current.Sku, current.PriceValue.Value);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns -1.0 when no prices are known or the lowercased id has no entry. For example,
    /// "Gold_Pack" is looked up as "gold_pack", so a match needs the store's Sku to be stored in
    /// lowercase.
    /// </summary>
    public double GetPriceValueByProductId(string product_id)
    {
        if (this._currencyRecievedItemsPriceValues.Count > 0)
        {
            string key = null;
            key = product_id.ToLower();
            decimal num;
            if (this._currencyRecievedItemsPriceValues.TryGetValue(key, out num))
            {
                Debug.Log("DDD: item.price " + num);
                return (double)num;
            }
        }
        Debug.Log("DDD: wrong product_id " + product_id);
        return -1.0;
    }
    
    /// <summary>
    /// Same lookup as GetPriceValueByProductId, but over currency codes; a miss returns
    /// string.Empty.
    /// </summary>
    public string GetCurrencyCodeByProductId(string product_id)
    {
        if (this._currencyItemsRecieved.Count > 0)
        {
            string key = null;
            key = product_id.ToLower();
            string text;
            if (this._currencyItemsRecieved.TryGetValue(key, out text))
            {
                Debug.Log("DDD: item.currency code " + text);
                return text;
            }
        }
        Debug.Log("DDD: wrong product_id " + product_id);
        return string.Empty;
    }
    
    private void TrackSubscriptionPurchase(string productId, string transactionId)
    {
        string productId2 = AIAP_Wrapper.Instance.ShortenedSubName(productId);
        ADebug.Log("DDD: TrackSubscriptionPurchase " + productId2);
        IAPRef iAPRef = RefUtils.FindIAPRefByPlatform(Env.play.reference, productId2, IAPs.GetPlatformType());
        if (iAPRef != null)
        {
            decimal price;
            string currencyCode;
            IAPs.GetPriceAndCurrency(iAPRef, productId, out price, out currencyCode);
            Zenmetor.Plugins.AStats.Adjust.TrackRevenueInUsd((decimal)iAPRef.Get_default_price());
            Analytics.IAPContext iAPContext = default(Analytics.IAPContext);
            iAPContext.iap = iAPRef;
            iAPContext.origin = Analytics.IAPContext.Origin.STORE;
            iAPContext.transactionId = transactionId;
            Env.gameAnalytics.TrackRevenue(iAPContext);
        }
    }
    
    /// <summary>
    /// CGS path: sends the platform, product id and receipt. The callback hands the response and
    /// every original argument to ProcessIAPResponse, so a retry reuses them.
    /// </summary>
    private void ValidateOnCGS(string productId, string originalTransactionId, string transactionId, string receipt, IAPRef iapRef, ReceiptReceivedEventArgs androidReceipt)
    {
        if (iapRef == null)
        {
            return;
        }
        Env.cgs.SendCmd_validateIAP(new Cmd_validateIAP.Request.Parameters
        {
            platform = IAPs.GetPlatformType(), 
            data = new Cmd_validateIAP.Request.Parameters.TelbetoValidationData
            {
                productId = productId, 
                receipt = receipt
            }
        }, delegate(IAPResponse response)
        {
            this.ProcessIAPResponse(response, iapRef, productId, originalTransactionId, transactionId, receipt, androidReceipt);
        });
    }
    
    /// <summary>
    /// Subscriptions, as judged by the game rules, go to GSS; ValidateOnServerAndGrantIAP checks
    /// this before GVS and CGS.
    /// </summary>
    public bool UseGSSValidation(IAPRef iap)
    {
        return Env.play.rules.IsSubscription(iap);
    }
    
    /// <summary>
    /// GSS path: the response is typed GSSIAPResponse, so ProcessIAPResponse can refresh
    /// subscriptions from newRenewalsForProduct.
    /// </summary>
    private void ValidateOnGSS(string productId, string originalTransactionId, string transactionId, string receipt, IAPRef iapRef, ReceiptReceivedEventArgs androidReceipt)
    {
        if (iapRef == null)
        {
            return;
        }
        Env.cgs.SendCmd_IAPValidateGSS(new Cmd_IAPValidateGSS.Request.Parameters
        {
            data = this.GetValidationDataGSS(productId, receipt)
        }, productId, delegate(GSSIAPResponse response)
        {
            this.ProcessIAPResponse(response, iapRef, productId, originalTransactionId, transactionId, receipt, androidReceipt);
        });
    }
    
    /// <summary>
    /// Returns empty data when the IIAP has not validated the product. Otherwise price and currency
    /// come from the validated product, and the payload is the base64 receipt.
    /// </summary>
    private Cmd_IAPValidateGSS.Request.Parameters.GSSValidationData GetValidationDataGSS(string iapProductId, string iapReceipt)
    {
        IIAPProduct validatedProduct = this.IAP.GetValidatedProduct(iapProductId);
        if (validatedProduct == null)
        {
            return new Cmd_IAPValidateGSS.Request.Parameters.GSSValidationData();
        }
        Cmd_IAPValidateGSS.Request.Parameters.GSSAnalyticsData analyticsData = new Cmd_IAPValidateGSS.Request.Parameters.GSSAnalyticsData
        {
            localCurrencyAmount = (double)validatedProduct.price,
            localCurrencyCode = validatedProduct.currencyCode
        };
        return new Cmd_IAPValidateGSS.Request.Parameters.GSSValidationData
        {
            productId = iapProductId,
            store = Cmd_IAPValidateGSS.Request.Parameters.GetGSSStore(),
            payload = iapReceipt,
            analyticsData = analyticsData,
            identifier = Cmd_IAPValidateGSS.Request.Parameters.GSSIdentifier.Create()
        };
    }
    
    /// <summary>
    /// Does nothing for responses that are not GSSIAPResponse.
    /// </summary>
    private void ProcessGSSIAPResponse(IAPResponse response)
    {
        GSSIAPResponse gSSIAPResponse = response as GSSIAPResponse;
        if (gSSIAPResponse == null)
        {
            return;
        }
        Env.play.rules.RefreshSubs(gSSIAPResponse.newRenewalsForProduct, Env.serverTime.UtcNow);
    }
    
    /// <summary>
    /// Each platform reads a reference flag that defaults to true when absent. Any other platform
    /// returns false, which sends non-subscriptions to CGS.
    /// </summary>
    public bool UseGVSValidation()
    {
        switch (IAPs.GetPlatformType())
        {
            case PlatformType.IOS:
                return RefUtils.GetBoolOrDefault(Env.play.reference, "use_gvs_validation_for_ios", true);
            case PlatformType.ANDROID:
                return RefUtils.GetBoolOrDefault(Env.play.reference, "use_gvs_validation_for_googleplay", true);
            case PlatformType.AMAZON:
                return RefUtils.GetBoolOrDefault(Env.play.reference, "use_gvs_validation_for_amazon", true);
            default:
                return false;
        }
    }
    
    /// <summary>
    /// GVS path: builds GVS2 data and routes the response to ProcessIAPResponse, like the other two
    /// paths.
    /// </summary>
    private void ValidateOnGVS(string productId, string originalTransactionId, string transactionId, string receipt, IAPRef iapRef, ReceiptReceivedEventArgs androidReceipt)
    {
        if (iapRef == null)
        {
            return;
        }
        bool flag = this.UseOriginalTransactionIdInGVSPayload();
        bool flag2 = !flag && !string.IsNullOrEmpty(originalTransactionId) && iapRef.is_durable;
        Cmd_IAPValidateGVS.Request.Parameters.GVS2ValidationData validationData = this.GetValidationData(productId, (!flag2) ? transactionId : originalTransactionId, originalTransactionId, receipt);
        Env.cgs.SendCmd_IAPValidateGVS(new Cmd_IAPValidateGVS.Request.Parameters
        {
            data = validationData, 
            productId = productId
        }, productId, delegate(IAPResponse response)
        {
            this.ProcessIAPResponse(response, iapRef, productId, originalTransactionId, transactionId, receipt, androidReceipt);
        });
    }
    
    /// <summary>
    /// Returns empty data for a product the IIAP has not validated. Store is "googleplay" unless
    /// the build is Amazon. Amazon takes price and currency from the validated product; other
    /// builds use the store item maps, which give -1.0 and an empty code when the product is
    /// missing.
    /// </summary>
    private Cmd_IAPValidateGVS.Request.Parameters.GVS2ValidationData GetValidationData(string productId, string transactionId, string originalTransactionId, string receipt)
    {
        IIAPProduct validatedProduct = this.IAP.GetValidatedProduct(productId);
        if (validatedProduct == null)
        {
            return new Cmd_IAPValidateGVS.Request.Parameters.GVS2ValidationData();
        }
        string text = string.Empty;
        text = receipt;
        string text2 = string.Empty;
        text2 = "googleplay";
        if (AJavaTools.Properties.IsBuildAmazon())
        {
            text2 = "amazon";
        }
        // Identifies the device by the analytics id under type "IDFA", and the user by playerId
        // under type "PlayerID".
        Cmd_IAPValidateGVS.Request.Parameters.GVS2Identifier identifier = new Cmd_IAPValidateGVS.Request.Parameters.GVS2Identifier
        {
            deviceAttribute = new Cmd_IAPValidateGVS.Request.Parameters.GVS2Attribute
            {
                type = "IDFA",
                value = IAPs.GetIDFA()
            },
            userAttribute = new Cmd_IAPValidateGVS.Request.Parameters.GVS2Attribute
            {
                type = "PlayerID",
                value = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId
            }
        };
        double localCurrencyAmount;
        string localCurrencyCode;
        if (AJavaTools.Properties.IsBuildAmazon())
        {
            localCurrencyAmount = (double)validatedProduct.price;
            localCurrencyCode = validatedProduct.currencyCode;
        }
        else
        {
            localCurrencyAmount = this.GetPriceValueByProductId(productId);
            localCurrencyCode = this.GetCurrencyCodeByProductId(productId);
        }
        Cmd_IAPValidateGVS.Request.Parameters.GVS2AnalyticsData analyticsData = new Cmd_IAPValidateGVS.Request.Parameters.GVS2AnalyticsData
        {
            localCurrencyAmount = localCurrencyAmount,
            localCurrencyCode = localCurrencyCode
        };
        return new Cmd_IAPValidateGVS.Request.Parameters.GVS2ValidationData
        {
            store = text2,
            payload = text,
            analyticsData = analyticsData,
            identifier = identifier
        };
    }
    
    private string GetGVSIOSPayload(string productId, string transactionId, string originalTransactionId, string receipt)
    {
        string text = string.Empty;
        bool flag = this.UseOriginalTransactionIdInGVSPayload();
        if (flag && originalTransactionId != null)
        {
            Cmd_IAPValidateGVS.Request.Parameters.GVS2IOSPayloadWithOriginal gVS2IOSPayloadWithOriginal = new Cmd_IAPValidateGVS.Request.Parameters.GVS2IOSPayloadWithOriginal();
            gVS2IOSPayloadWithOriginal.receipt = receipt;
            gVS2IOSPayloadWithOriginal.transactionId = transactionId;
            gVS2IOSPayloadWithOriginal.originalTransactionId = originalTransactionId;
            gVS2IOSPayloadWithOriginal.productId = productId;
            text = JSONCodec.Encode(gVS2IOSPayloadWithOriginal, false);
        }
        else
        {
            Cmd_IAPValidateGVS.Request.Parameters.GVS2IOSPayload gVS2IOSPayload = new Cmd_IAPValidateGVS.Request.Parameters.GVS2IOSPayload();
            gVS2IOSPayload.receipt = receipt;
            gVS2IOSPayload.transactionId = transactionId;
            gVS2IOSPayload.productId = productId;
            text = JSONCodec.Encode(gVS2IOSPayload, false);
        }
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        return Convert.ToBase64String(bytes);
    }
    
    /// <summary>
    /// Reference flag that is false when absent.
    /// </summary>
    private bool UseOriginalTransactionIdInGVSPayload()
    {
        return RefUtils.GetBoolOrDefault(Env.play.reference, "use_original_transaction_id_in_payload_for_gvs", false);
    }
    
    /// <summary>
    /// Returns null until product validation has SUCCESSED, and also when the product is not
    /// validated or its price equals the default. For example, default 4.99 and store price 2.99
    /// give salePrice 2.99. Both prices are compared as floats.
    /// </summary>
    public IAPs.SaleState GetIAPSaleState(IAPRef iap)
    {
        if (this._validationState != IAPs.IAPsValiding.SUCCESSED)
        {
            return null;
        }
        IIAPProduct iAPProduct = this.GetIAPProduct(iap);
        if (iAPProduct != null && (float)iAPProduct.price != iap.Get_default_price())
        {
            return new IAPs.SaleState
            {
                salePrice = (float)iAPProduct.price
            };
        }
        return null;
    }
    
    /// <summary>
    /// Prefers the store's localized price string for the lowercased product id. Otherwise it
    /// formats the reference default, so 4.99 gives "$4.99".
    /// </summary>
    public string GetPriceOfIAP(IAPRef iapRef)
    {
        string price = null;
        Dictionary<string, string> itemsRecieved = this.ItemsRecieved;
        if (itemsRecieved != null)
        {
            itemsRecieved.TryGetValue(iapRef.product_id.ToLower(), out price);
        }
        if (price != null)
        {
            Debug.Log("DDD: item.price " + iapRef.product_id);
            return price;
        }
        Debug.Log("DDD: default.price " + iapRef.product_id);
        return "$" + iapRef.Get_default_price();
    }
    
    public static void GetPriceAndCurrency(IAPRef iap, string productId, out decimal price, out string currency)
    {
        price = (decimal)iap.Get_default_price();
        currency = "USD";
    }
    
    /// <summary>
    /// Exact, case-sensitive match of the product id against productIdentifier; returns null when
    /// no validated list exists or nothing matches.
    /// </summary>
    public IIAPProduct GetIAPProduct(IAPRef iap)
    {
        string productId = iap.Get_product_id();
        IEnumerable<IIAPProduct> validatedProducts = IAPs._iap.GetValidatedProducts();
        if (validatedProducts == null)
        {
            return null;
        }
        return (
            from p in validatedProducts
            where productId == p.productIdentifier
            select p).FirstOrDefault<IIAPProduct>();
    }
    
    /// <summary>
    /// The same action runs on success and on failure, so the caller is not told which one
    /// happened.
    /// </summary>
    public void RestoreLostTransactionsIfAny(System.Action action)
    {
        this.BeginIAPs(action, action);
    }
    
    /// <summary>
    /// Terminates a previous opening sequence so that only one runs.
    /// </summary>
    public void BeginIAPs(System.Action OnSuccess, System.Action OnError)
    {
        if (this._beginIAPsOperationSequence != null)
        {
            this._beginIAPsOperationSequence.Terminate();
        }
        this.iapsState = IAPs.IAPsState.OPENING;
        // Steps run in order. First start validation, which does nothing unless the state is NONE
        // or FAILED, then wait until validation has ended. Next move to OPENED and start IIAP
        // processing if validation succeeded, wait 0.1 s of real time, then report through
        // CheckIAPsState.
        this._beginIAPsOperationSequence = new ActionSequence(new GameAction[]
        {
            new ActionCall(new System.Action(this.ValidateProducts)), 
            new ActionTrigger(() => this._validationState > IAPs.IAPsValiding.STARTED), 
            new ActionCall(new System.Action(this.StartProcessing)), 
            new ActionDelayRealtimeSec(0.1f), 
            new ActionCall(delegate
            {
                this.CheckIAPsState(OnSuccess, OnError);
            })
        });
        this._beginIAPsOperationSequence.Start();
    }
    
    /// <summary>
    /// Terminates running sequences without changing iapsState or the active transactions.
    /// </summary>
    public void EndIAPs()
    {
        if (this._beginIAPsOperationSequence != null)
        {
            this._beginIAPsOperationSequence.Terminate();
        }
        if (this._buyIAPOperationSequence != null)
        {
            this._buyIAPOperationSequence.Terminate();
        }
    }
    
    /// <summary>
    /// Requires OPENED, otherwise it throws. A previous buy sequence is terminated first, even when
    /// this call then throws.
    /// </summary>
    public void BuyIAP(IAPRef iap, System.Action OnPurchased, System.Action OnCanceled, System.Action<int, string> OnTransactionFailed)
    {
        if (this._buyIAPOperationSequence != null)
        {
            this._buyIAPOperationSequence.Terminate();
        }
        if (this.iapsState != IAPs.IAPsState.OPENED)
        {
            throw new Exception("IAPS: Cannot process iaps purchase in illegal IAPs state.");
        }
        string productId = iap.Get_product_id();
        IAPs.Transaction newActiveTransaction = new IAPs.Transaction
        {
            productId = productId
        };
        // Added before the purchase request, so receipt, failure and cancel events can find it by
        // productId.
        this._activeTransactions.Add(newActiveTransaction);
        // Waits 1 s of real time and requests the purchase with a lowercased id. It then waits
        // until an event moves the transaction past PROCESSING and dispatches to the matching
        // callback.
        this._buyIAPOperationSequence = new ActionSequence(new GameAction[]
        {
            new ActionDelayRealtimeSec(1f), 
            new ActionCall(delegate
            {
                AIAP_Wrapper.Instance.RequestPurchase(productId.ToLower());
            }), 
            new ActionTrigger(() => newActiveTransaction.state > IAPs.Transaction.State.PROCESSING), 
            new ActionCall(delegate
            {
                this.ValidateTransactionResult(newActiveTransaction, productId, OnPurchased, OnCanceled, OnTransactionFailed);
            })
        });
        this._buyIAPOperationSequence.Start();
    }
    
    /// <summary>
    /// Receives the server response from any of the three validation paths.
    /// </summary>
    public void ProcessIAPResponse(IAPResponse response, IAPRef iap, string productId, string originalTransactionId, string transactionId, string receipt, ReceiptReceivedEventArgs androidReceipt)
    {
        // A response that should not be finalized schedules a retry after the ResendRequestLater
        // timeout. The receipt stays unconfirmed and the product stays marked as being validated.
        if (!response.shouldFinalize)
        {
            WaitForSecondsOperation waitAction = new WaitForSecondsOperation(Env.netflow.GetOperationTimeout(OperationCode.ResendRequestLater), null);
            waitAction.finished += delegate
            {
                // A wait that ended with an exception does not retry; either way the wait leaves
                // _waitActions.
                if (waitAction.exception == null)
                {
                    this.ValidateOnServerAndGrantIAP(productId, null, transactionId, receipt, androidReceipt);
                }
                this._waitActions.Remove(waitAction);
            };
            this._waitActions.Add(waitAction);
            return;
        }
        // For a final response, the progress indicator is stopped and the stored receipt confirmed
        // before granting.
        AJavaTools.UI.StopIndeterminateProgress();
        this.ConfirmAndroidReceipt(productId);
        bool flag = false;
        GSSIAPResponse gSSIAPResponse = response as GSSIAPResponse;
        if (gSSIAPResponse != null)
        {
            // A GSS response with no new renewals sets flag, which skips the revenue tracking
            // below. Subscriptions are still refreshed and energy listeners notified.
            if (gSSIAPResponse.newRenewalsForProduct.Count <= 0)
            {
                flag = true;
            }
            Env.play.rules.RefreshSubs(gSSIAPResponse.newRenewalsForProduct, Env.serverTime.UtcNow);
            Zenmetor.ContractKiller3.GameMessenger.Get<MessageEnergyChanged>().Send(Env.play.rules.gameState.PlayerData.EnergyBars);
        }
        string currencyCode;
        // currencyCode stays null when the exact productId is not a key.
        this._currencyItemsRecieved.TryGetValue(productId, out currencyCode);
        this.ProcessGSSIAPResponse(response);
        if (!flag)
        {
            // Revenue is reported from the reference default price, not the store price.
            Zenmetor.Plugins.AStats.Adjust.TrackRevenueInUsd((decimal)iap.Get_default_price());
            double revenue = Convert.ToDouble(iap.Get_default_price().ToString());
            Zenmetor.Plugins.ASocial.Facebook.LogPurchase(revenue, currencyCode);
        }
        // Analytics revenue tracking, the purchase record and finalization run for every final
        // response, including GSS responses without renewals.
        Analytics.IAPContext iAPContext = default(Analytics.IAPContext);
        iAPContext.iap = iap;
        iAPContext.origin = Analytics.IAPContext.Origin.STORE;
        iAPContext.transactionId = transactionId;
        Env.gameAnalytics.TrackRevenue(iAPContext);
        Env.play.AddPurchaisedIAP(iap);
        this.FinalizeServerValidationForProduct(productId, transactionId);
    }
    
    /// <summary>
    /// Finalizes the IIAP transaction and clears the in-flight marker, so a later receipt for the
    /// same sku will be validated again.
    /// </summary>
    public void FinalizeServerValidationForProduct(string productId, string transactionId)
    {
        IAPs._iap.FinalizeTransaction(transactionId);
        this._productsBeingValidatedOnServer.Remove(productId);
    }
    
    /// <summary>
    /// Moves to OPENED only if validation succeeded and the session is still OPENING.
    /// </summary>
    private void StartProcessing()
    {
        if (this._validationState == IAPs.IAPsValiding.SUCCESSED && this.iapsState == IAPs.IAPsState.OPENING)
        {
            this.iapsState = IAPs.IAPsState.OPENED;
            IAPs._iap.StartProcessing();
        }
    }
    
    /// <summary>
    /// Success does not set iapsState, because StartProcessing has already done so; failure closes
    /// the session.
    /// </summary>
    private void CheckIAPsState(System.Action onIAPsReady, System.Action onIAPsFailed)
    {
        if (this._validationState == IAPs.IAPsValiding.SUCCESSED)
        {
            LangUtils.InvokeEvent(onIAPsReady);
        }
        else
        {
            this.iapsState = IAPs.IAPsState.CLOSED;
            LangUtils.InvokeEvent(onIAPsFailed);
        }
    }
    
    /// <summary>
    /// Runs after BuyIAP's trigger, so state is past PROCESSING. Each outcome removes the
    /// transaction and calls one callback, and a cancel also calls Env.playhaven.IAPCanceled.
    /// </summary>
    private void ValidateTransactionResult(IAPs.Transaction newActiveTransaction, string productId, System.Action onIAPComplete, System.Action onIAPCanceled, System.Action<int, string> onIAPTransactionFailed)
    {
        switch (newActiveTransaction.state)
        {
            case IAPs.Transaction.State.COMPLETE:
                this._activeTransactions.Remove(newActiveTransaction);
                LangUtils.InvokeEvent(onIAPComplete);
                break;
            case IAPs.Transaction.State.CANCELED:
                this._activeTransactions.Remove(newActiveTransaction);
                LangUtils.InvokeEvent(onIAPCanceled);
                Env.playhaven.IAPCanceled();
                break;
            case IAPs.Transaction.State.FAILED:
                this._activeTransactions.Remove(newActiveTransaction);
                LangUtils.InvokeEvent<int, string>(onIAPTransactionFailed, newActiveTransaction.result_errorCode, newActiveTransaction.result_errorMessage);
                break;
        }
    }
    
    /// <summary>
    /// Picks one validation path: GSS for subscriptions, otherwise GVS when its platform flag is
    /// on, otherwise CGS. The product is marked in-flight first, so repeated receipts are skipped
    /// until FinalizeServerValidationForProduct.
    /// </summary>
    private void ValidateOnServerAndGrantIAP(string productId, string originalTransactionId, string transactionId, string receipt, ReceiptReceivedEventArgs androidReceipt)
    {
        IAPRef iAPRef = IAPs.FindIAPByProductId(productId);
        if (iAPRef != null)
        {
            this._productsBeingValidatedOnServer.Add(productId);
            if (this.UseGSSValidation(iAPRef))
            {
                this.ValidateOnGSS(productId, originalTransactionId, transactionId, receipt, iAPRef, androidReceipt);
            }
            else if (this.UseGVSValidation())
            {
                this.ValidateOnGVS(productId, originalTransactionId, transactionId, receipt, iAPRef, androidReceipt);
            }
            else
            {
                this.ValidateOnCGS(productId, originalTransactionId, transactionId, receipt, iAPRef, androidReceipt);
            }
        }
        else
        {
            // For an unknown product, reports an error result and logs a handled exception.
            // Nothing is marked in-flight and the receipt stays stored.
            Env.playhaven.SendIapTrackingRequest(productId, Zenmetor.PlayHavenInterface.PurchaseResult.Error);
            Crittercism.LogHandledException(new IAPs.IAPsProductPurchaseException("ERROR: Cannot find IAP in reference for unhandled transaction. ProductId = " + productId));
        }
    }
    
    /// <summary>
    /// Returns the first active transaction whose productId equals the sku exactly, or null when
    /// none does.
    /// </summary>
    private IAPs.Transaction FindActiveTransactionForProduct(string productId)
    {
        IAPs.Transaction transaction = this._activeTransactions.FirstOrDefault((IAPs.Transaction t) => t.productId == productId);
        return transaction;
    }
    
    /// <summary>
    /// Validation counts as successful whatever listChanged is; the flag is only sent to analytics
    /// as 1 or 0.
    /// </summary>
    private void Handle_IAPProductsValidationResult(bool listChanged)
    {
        Env.gameAnalytics.IAPADD__CUSTOM("IAPADD_PRODUCTS_VALIDATION_COMPLETED", null, null, null, null, new int?(listChanged ? 1 : 0));
        ADebug.Log("DDD: IAPs.Handle_IAPProductsValidationResult");
        this.Handle_IAPProductsValidationSucessfull();
    }
    
    private void Handle_IAPProductsValidationFailed(string errMsg, int errCode)
    {
        Env.gameAnalytics.IAPADD__CUSTOM("IAPADD_PRODUCTS_VALIDATION_FAILED", null, null, null, null, new int?(errCode));
        this.Handle_IAPProductsValidationFailed();
    }
    
    /// <summary>
    /// Starts only from NONE or FAILED, so a caller arriving while the state is STARTED does not
    /// launch a second validation.
    /// </summary>
    private void ValidateProducts()
    {
        if (this._validationState == IAPs.IAPsValiding.NONE || this._validationState == IAPs.IAPsValiding.FAILED)
        {
            this._validationState = IAPs.IAPsValiding.STARTED;
            this._productsInConfig = (from iap in IAPs.FindAllIAPsByPlatform()
            select iap.Get_product_id()).ToList<string>();
            IAPs._iap.ValidateProducts(this._productsInConfig.ToArray());
        }
    }
    
    private void Handle_IAPProductsValidationFailed()
    {
        this._validationState = IAPs.IAPsValiding.FAILED;
    }
    
    private void Handle_IAPProductsValidationSucessfull()
    {
        this._validationState = IAPs.IAPsValiding.SUCCESSED;
    }
    
    /// <summary>
    /// Opens the session first unless it is OPENED; a failed opening reports a failed restore. The
    /// stored callbacks are replaced on every call.
    /// </summary>
    public void RestoreDurable(System.Action onFinish, System.Action<int> onFinishWithError)
    {
        // Stored before the request, so the restore handlers can call them when the IIAP reports.
        this._onRestoreFinished = onFinish;
        this._onRestoreFailed = onFinishWithError;
        // Results arrive at Handle_IAPRestoreFinished or Handle_IAPRestoreFailed through the
        // events subscribed in StartUp.
        System.Action restore = () => IAPs._iap.RestoreCompletedTransactions(Env.ids.telbetoIDHash);
        if (this.iapsState == IAPs.IAPsState.OPENED)
        {
            restore();
        }
        else
        {
            // When opening fails, the error callback receives code 0.
            this.BeginIAPs(restore, () => this.Handle_IAPRestoreFailed(string.Empty, 0));
        }
    }

    private void Handle_IAPRestoreFinished()
    {
        LangUtils.InvokeEvent(this._onRestoreFinished);
    }

    /// <summary>
    /// Passes only errCode on; errMsg is dropped.
    /// </summary>
    private void Handle_IAPRestoreFailed(string errMsg, int errCode)
    {
        LangUtils.InvokeEvent(this._onRestoreFailed, errCode);
    }
}





}
