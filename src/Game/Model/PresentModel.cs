/*
 * Present data and the requests for listing and receiving presents. PresentModel formats its
 * title, receipt message and expiry text. UserPresentIndexModel holds the list.
 * UserPresentIndexPostModel gathers the ids to receive, from a whole list or from a single
 * present, and sends them under the "receive" key added to the empty parameters of its base.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Model {
    public class PresentModel : ModelSuite.Model {
        public const string DefaultSpriteName = "home_btn_present";

        public string id;
        public string name;
        public int count;
        public string overview;
        public string comment;
        public string received;
        public string expirationDate;
        public ImageModel image;

        public string Title() {
            // For name "Gem" and count 5 this gives "Gem×5".
            return name + "×" + count.ToString();
        }

        public string Comment() {
            // Receipt message: the title, a fixed "received" phrase, a blank line, then the
            // comment.
            return Title() + "を受け取りました\n\n" + comment;
        }

        public string Expiration() {
            DateTime expiration;
            // A parseable date is reformatted as yyyy/MM/dd. Otherwise the raw string follows the
            // same label.
            if (DateTime.TryParse(expirationDate, out expiration)) {
                return "受け取り期限：" + expiration.ToString("yyyy/MM/dd");
            }
            return "受け取り期限：" + expirationDate;
        }

        public class ImageModel {
            public string type;
            public string value;

            public enum Type {
                None,
                Sprite,
                Path,
            }
        }
    }

    public class UserPresentIndexModel : ModelSuite.RESTModel {
        public List<PresentModel> present = new List<PresentModel>();

        public int PresentListCount {
            // A null list counts as empty.
            get { return present == null ? 0 : present.Count; }
        }

        public override void BuildFromJson(string jsonString) {
            base.BuildFromJson(jsonString);
            Debug.Log(jsonString);
        }

        public override Dictionary<string, object> ToRequestParam() {
            // Returns a fresh empty dictionary so that subclasses can add their own keys.
            return new Dictionary<string, object>();
        }
    }

    public class UserPresentIndexPostModel : UserPresentIndexModel {
        public List<string> receive;
        public int received;
        public List<string> messages;
        public Dictionary<string, ItemStockModel> boostItem;
        public Dictionary<string, ItemStockModel> releaseItem;

        public UserPresentIndexPostModel() {
        }

        public UserPresentIndexPostModel(UserPresentIndexModel model) {
            receive = new List<string>();
            // Queues every present in the given list for receipt, in list order.
            foreach (PresentModel item in model.present) {
                receive.Add(item.id);
            }
        }

        public UserPresentIndexPostModel(PresentModel model) {
            receive = new List<string>();
            receive.Add(model.id);
        }

        public override Dictionary<string, object> ToRequestParam() {
            Dictionary<string, object> param = base.ToRequestParam();
            // When the parameterless constructor was used, receive is null and is added as a null
            // value.
            param.Add("receive", receive);
            return param;
        }
    }
}
