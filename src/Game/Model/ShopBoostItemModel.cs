/*
 * Holds a boost item purchase. buyItems, each an id with a count and unit price, is the only
 * request parameter, and the reply fills boostItems.
 */
using Game.Manager;
using System.Collections.Generic;
using ModelSuite;

namespace Game.Model
{
    public class ShopBoostItemModel : RESTModel
    {
        /* 送信パラメータ */
        public List<BuyItemModel> buyItems;

        /* 受信パラメータ */
        public List<BoostItemModel> boostItems;

        public ShopBoostItemModel() : base()
        {
        }

        /// <summary>
        /// Builds a one-item purchase with count 1 and unitPrice set from the item's exchangeNum.
        /// With a null model, buyItems stays null and is sent as null.
        /// </summary>
        public ShopBoostItemModel(BoostItemModel model) : base()
        {
            if(model != null)
            {
                BuyItemModel buyModel = new BuyItemModel();
                buyModel.id = model.id;
                buyModel.count = 1;
                buyModel.unitPrice = model.exchangeNum;
                buyItems = new List<BuyItemModel>();
                buyItems.Add(buyModel);
            }
        }

        public override Dictionary<string, object> ToRequestParam()
        {
            Dictionary<string, object> request = new Dictionary<string, object>();
            request.Add("buyItems", buyItems);
            return request;
        }
    }

    public class BuyItemModel : ModelSuite.Model
    {
        public string id;
        public int count;
        public int unitPrice;
        public BuyItemModel() : base()
        {
        }
    }
}
