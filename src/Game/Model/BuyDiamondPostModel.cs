/*
 * Describes a diamond purchase call. The order_id, product_id, receipt and payment_date fields go
 * out as request parameters. The server's reply fills balance, which is a DiamondBalanceModel
 * holding a total count and a DiamondDetailModel split into free and paid counts.
 */
using System.Collections.Generic;
using ModelSuite;

namespace Game.Model
{
    public class DiamondDetailModel : ModelSuite.Model
    {
        public int free;
        public int paid;

        public DiamondDetailModel() : base()
        {
        }
    }

    public class DiamondBalanceModel : ModelSuite.Model
    {
        public int totalCount;
        public DiamondDetailModel detail;

        public DiamondBalanceModel() : base()
        {
        }
    }

    public class BuyDiamondPostModel : RESTModel
    {
        /* 送信パラメータ */
        public string order_id;
        public string product_id;
        public string receipt;
        public string payment_date;

        /* 受信パラメータ */
        public DiamondBalanceModel balance;

        public BuyDiamondPostModel() : base()
        {
        }

        public override Dictionary<string, object> ToRequestParam()
        {
            Dictionary<string, object> request = new Dictionary<string, object>();
            request.Add("order_id", order_id);
            request.Add("product_id", product_id);
            // Every backslash is stripped from the receipt, so text such as a\/b is sent as a/b.
            // The receipt must be set before this runs, because Replace on a null string throws.
            request.Add("receipt", receipt.Replace("\\", string.Empty));
            request.Add("payment_date", payment_date);
            return request;
        }
    }
}
