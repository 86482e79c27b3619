/*
 * Base for JSON-mapped data objects. ToJson serializes the instance with LitJson. CopyParam fills
 * this instance from another object of the same runtime type by reflection. ToString dumps every
 * field for logging.
 */
using System.Reflection;
using LitJson;
using UnityEngine;

namespace ModelSuite {
    public abstract class Model {		
        protected Model() {
        }
		
        /// <summary>
        /// Serializes an object to JSON string.
        /// </summary>
        /// <returns>
        /// The json.
        /// </returns>
        public virtual string ToJson() {
			return JsonMapper.ToJson(this);
        }

        /// <summary>
        /// Copies public fields and writable public properties from source, and returns true. If
        /// the runtime types differ, it copies nothing and returns false.
        /// </summary>
        protected bool CopyParam(Model source) {
            if(this.GetType() == source.GetType()) {
                foreach(var f in source.GetType().GetFields()) {
                    f.SetValue(this, f.GetValue(source));
                }

                foreach(var p in source.GetType().GetProperties()) {
                    if(p.CanWrite) {
                        p.SetValue(this, p.GetValue(source, null), null);
                    }
                }
                return true;
            }
            return false;
        }

        public override string ToString() {
            // Lists fields of every visibility, both instance and static, so the output looks like
            // "{  __T__ a : 1,  }".
            var fields = GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var log = "{  __" + this.GetType().ToString() + "__ ";
            foreach(var field in fields) {
                log += (field.Name + " : " + field.GetValue(this) + ", ");
            }
            return log += " }";
        }
    }
}
