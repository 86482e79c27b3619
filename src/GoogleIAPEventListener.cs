/*
 * Bridges Google Play billing events from the Prime31 GoogleIABManager to the shop, subscribing
 * while enabled and unsubscribing when disabled. An inventory query copies store SKU titles and
 * descriptions into shop items, sends each returned purchase to the game server again, and reports
 * the SKU ids through OnCompletedQueryInventory. A receipt is posted with BuyDiamondPostModel, and
 * the product is consumed only after the server accepts it; then OnSuccessedPurchase fires,
 * otherwise OnFailedPurchase gets an empty string. The three public actions are optional and
 * null-checked.
 */
using Game.Bacon.View;
using Game.Manager;
using Game.Model;
using LitJson;
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIAPEventListener : Engine.Platform.Unity.SingletonBehaviour<GoogleIAPEventListener>
{
    /// <summary>
    /// Receives the ids of the queried SKUs, or every shop identifier in the editor.
    /// </summary>
    public Action<string[]> OnCompletedQueryInventory;
    public Action<ShopItemModel> OnSuccessedPurchase;
    public Action<string> OnFailedPurchase;

    /// <summary>
    /// Typed shape for parsing GooglePurchase.originalJson, so the receipt embeds it as a JSON
    /// object rather than a string.
    /// </summary>
    private class GooglePurchaseOriginJSONData
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }

    void OnEnable()
    {
        // Listen to all events for illustration purposes
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }


    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }


    #region Event listeners

    /// <summary>
    /// Logging-only handlers; these events change no state.
    /// </summary>
    void billingSupportedEvent()
    { Utils.logObject("billingSupportedEvent"); }

    void billingNotSupportedEvent( string error )
    { Utils.logObject("billingNotSupportedEvent: " + error); }

    void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        Utils.logObject(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
        Utils.logObject("Purchase Infomation");
        for(int index = 0; index < purchases.Count; index++){
            Utils.logObject("Purchased Item : " + purchases[ index ] + "\n");
            // Purchases listed here are still unconsumed, because consumption waits for the server
            // to accept the receipt, so each is sent again; this is how a receipt that failed
            // earlier gets retried.
            StartCoroutine(SendReciptToServer(purchases[ index ]));
        }
        // 商品情報を更新する.
        ShopInfoModel shop = UserDataManager.instance.shopInfoModel;
        List<string> updateItemIdentifyList = new List<string>();
        for(int index = 0; index < skus.Count; index++) {
            Utils.logObject("skusItem : " + skus[ index ]);
            GoogleSkuInfo skuItem = skus[ index ];
            // Every SKU id is collected, even when no shop model matches it; only matched models
            // get the store title and description.
            updateItemIdentifyList.Add(skuItem.productId);

            ShopItemModel model = shop.GetShopItemModel(skuItem.productId);
            if(model != null) {
                model.name = skuItem.title;
                model.comment = skuItem.description;
            }
        }
        // 商品情報の更新を行う
        shop.UpdateShopItemModels(updateItemIdentifyList.ToArray());

        Utils.logObject(purchases);
        Utils.logObject(skus);

        if(OnCompletedQueryInventory != null)
        {
            OnCompletedQueryInventory(updateItemIdentifyList.ToArray());
        }
    }

    void queryInventoryFailedEvent( string error )
    { Utils.logObject("queryInventoryFailedEvent: " + error); }

    void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
    { Utils.logObject("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature); }

    void purchaseSucceededEvent( GooglePurchase purchase )
    {
        Utils.logObject("purchaseSucceededEvent: " + purchase);
        StartCoroutine(SendReciptToServer(purchase));
    }


    /// <summary>
    /// Forwards the billing error text; the response code is only logged.
    /// </summary>
    void purchaseFailedEvent( string error, int response )
    {
        Utils.logObject("purchaseFailedEvent: " + error + ", response: " + response);
        if(OnFailedPurchase != null)
        {
            OnFailedPurchase(error);
        }
    }

    void consumePurchaseSucceededEvent( GooglePurchase purchase )
    { Utils.logObject("consumePurchaseSucceededEvent: " + purchase); }

    void consumePurchaseFailedEvent( string error )
    { Utils.logObject("consumePurchaseFailedEvent: " + error); }
    #endregion

    /// <summary>
    /// Starts the inventory query for all shop identifiers; in the editor, where no billing events
    /// arrive, it also calls QueryInventorySucceededEventForEditor at once so listeners still get a
    /// result.
    /// </summary>
    public void OnReceivedProductList()
    {
        Utils.logObject("GoogleIAPEventListener : OnReceivedProductList");
        GoogleIAB.queryInventory(UserDataManager.instance.shopInfoModel.GetIdentifies());

        if(Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor) {
            QueryInventorySucceededEventForEditor();
        }
    }

    /// <summary>
    /// Mimic the behavior of QueryInventorySucceededEvent.
    /// </summary>
    public void QueryInventorySucceededEventForEditor()
    {
        if(OnCompletedQueryInventory != null) {
            OnCompletedQueryInventory(UserDataManager.instance.shopInfoModel.GetIdentifies());
        }
    }

    /// <summary>
    /// 消費されてない商品リストを調べる.
    /// </summary>
    /// <returns></returns>
    public IEnumerator CheckIfThereIsAnyUnconsumedProduct()
    {
        // Rebuilds shop info first so the query uses current identifiers; results come later
        // through queryInventorySucceededEvent, which resends unconsumed purchases.
        Utils.logObject("GoogleIAPEventListener : CheckIfThereIsAnyUnconsumedProduct");
        yield return StartCoroutine(UserDataManager.instance.shopInfoModel.Build());
        GoogleIAB.queryInventory(UserDataManager.instance.shopInfoModel.GetIdentifies());
    }

    /// <summary>
    /// Googleの場合はベースに入れるのは、サインの配列.
    /// </summary>
    /// <param name="purchase"></param>
    private IEnumerator SendReciptToServer(GooglePurchase purchase)
    {
        // purchaseTime counts milliseconds since the Unix epoch in UTC, so 86400000 gives
        // 1970-01-02 00:00:00, formatted below without conversion to local time.
        DateTime posixTime = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);
        DateTime time      = posixTime.AddMilliseconds(purchase.purchaseTime);

        var buyModel = new BuyDiamondPostModel();
        buyModel.order_id     = purchase.orderId;
        buyModel.product_id   = purchase.productId;
        buyModel.receipt      = GetGoogleReciptStringForGameServer(purchase);
        buyModel.payment_date = string.Format("{0:yyyy-MM-dd HH:mm:ss}", time);

        // Waits for the post to finish; its outcome decides between consuming and the failure
        // callback.
        yield return StartCoroutine(buyModel.Build());
        if(buyModel.IsSuccess()) {
            // 消化.
            // @note : 消化するのをレシートの送信の成功後にしないと、もし失敗したとき(主に通信周り)で消せなくなるので、レシート再送信ができなくなる！
            GoogleIAB.consumeProduct(purchase.productId);

            // LTVイベント送信.
            LoggingManager.instance.SendPurchaseData(UserDataManager.instance.shopInfoModel.GetShopItemModel(purchase.productId));
            if(OnSuccessedPurchase != null) {
                OnSuccessedPurchase(UserDataManager.instance.shopInfoModel.GetShopItemModel(purchase.productId));
            }
        } else if(OnFailedPurchase != null) {
            // A server rejection passes an empty string, whereas a store failure passes the
            // billing error text.
            OnFailedPurchase(string.Empty);
        }
    }

    /// <summary>
    /// ゲーム側がレシート送信で使うレシートデータを取得.
    /// </summary>
    /// <param name="purchase"></param>
    /// <returns></returns>
    private string GetGoogleReciptStringForGameServer(GooglePurchase purchase)
    {
        // デベロッパーの秘密鍵での検証済みフラグが立ったらサイン検証を通過として扱うようにしたいため、
        // 配列に切り分けている。
        // サーバ側ではサイン検証を行い、特定の配列フラグが狙ったもので如何かどうかも判定するようにしたい。
        var purchaseState = (int)purchase.purchaseState;

        // Combines purchaseState, the parsed originalJson and the signature into one JSON object
        // for the server; parsing throws if originalJson is not valid JSON.
        var json = new { purchaseState = purchaseState, originalJson = JsonMapper.ToObject<GooglePurchaseOriginJSONData>(purchase.originalJson), signature = purchase.signature };
        return JsonMapper.ToJson(json);
    }
}
