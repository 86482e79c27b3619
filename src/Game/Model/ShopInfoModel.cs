/*
 * Holds the shop's product list and lets callers look up, list and filter products by their
 * product_id.
 */
using System.Collections.Generic;
using ModelSuite;

namespace Game.Model
{
    // ショップ商品のモデル
    // 正規化

    public class ShopItemModel : ModelSuite.Model
    {
        public string id;
        public string product_id;
        public string name;
        public int price;
        public int bonus;
        public string comment;
        /// <summary>
        /// Defaults to home_btn_present unless something assigns another sprite.
        /// </summary>
        public string spriteName = "home_btn_present";
    }

    public class ShopInfoModel : RESTModel
    {
        public List<ShopItemModel> products = new List<ShopItemModel>();

        /// <summary>
        /// identifyに一致するProduct.IDを持つShopItemModelを取得する.
        /// 見つからない場合にはnull
        /// </summary>
        public ShopItemModel GetShopItemModel(string identify)
        {
            // A linear scan that returns the first match, so when product_ids are duplicated the
            // later entries are never returned. Each product needs a non-null product_id for
            // Equals.
            for (int i = 0; i < products.Count; i ++ )
            {
                if (products[i].product_id.Equals(identify))
                {
                    return products[i];
                }
            }
            return null;
        }
        /// <summary>
        /// ShopItemModelからProduct.IDを取得する
        /// </summary>
        public string[] GetIdentifies()
        {
            // Keeps the products' order and any duplicate product_ids.
            List<string> idenetifies = new List<string>();

            for(int i = 0; i < products.Count; i ++)
            {
                ShopItemModel item = products[i];
                idenetifies.Add(item.product_id);
            }
            
            return idenetifies.ToArray();
        }

        /// <summary>
        /// identifiesからShopItemModelを絞り込む
        /// </summary>
        public void UpdateShopItemModels(string[] identifies)
        {
            List<ShopItemModel> models = new List<ShopItemModel>();

            // Keeps the product order and drops products that are absent from identifies; the
            // break stops a product being added twice. For example, products A, B, C with
            // identifies C, A, A leave A, C.
            for(int i = 0; i < products.Count; i ++)
            {
                for(int j = 0; j < identifies.Length; j ++)
                {
                    if(products[i].product_id.Equals(identifies[j]))
                    {
                        models.Add(products[i]);
                        break;
                    }
                }
            }
            // Replaces the list, so dropped products are gone for any later lookup or filter.
            products = models;
        }
    }
}
