/*
 * Turns raw script text into typed tokens and reads or writes values through them. Literal.Solve
 * checks the text in a fixed order: a name registered in TypeFactory becomes a new instance, text
 * that parses as a number becomes a NumberLiteral, and anything else becomes a RegisterLiteral. A
 * RegisterLiteral names a slot in the Heap and reads that slot when solved. Index on a register
 * builds a new slot name from the index value. A FieldLiteral pairs an object with one of its
 * public fields found by reflection, and Property can chain from field to field. TypeFactory is a
 * lazily created static table of names to types that callers fill through AddTypes.
 */
using UnityEngine;

namespace Elranix
{
    public class Literal : Token
    {
        public Literal() { }

        /// <summary>
        /// Stores the text form of f, so obj set by this constructor is always a string.
        /// </summary>
        public Literal(object f)
        {
            obj = f.ToString();
        }

        /// <summary>
        /// The type check runs first, so a registered type name wins even if it would also parse as
        /// a number. For example, "3.5" becomes NumberLiteral 3.5, while an unregistered "hp"
        /// becomes a register named "hp".
        /// </summary>
        public override Token Solve(Heap heap)
        {
            var key = obj.ToString();
            if (TypeFactory.Defined(key))
            {
                // The new instance becomes the register's obj, so its heap key is the instance's
                // ToString text. Two instances with equal text therefore share one slot.
                var instance = System.Activator.CreateInstance(TypeFactory.Get(key));
                return new RegisterLiteral(heap, instance);
            }
            // Invariant culture makes "1.5" parse with a dot whatever the system locale is.
            if (float.TryParse(obj.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float result))
            {
                return new NumberLiteral(result);
            }
            return new RegisterLiteral(heap, obj);
        }

        public override string ToString()
        {
            return obj.ToString();
        }
    }

    internal class NumberLiteral : Literal
    {
        public NumberLiteral(object f)
        {
            obj = f.ToString();
        }

        public override float Value(Heap heap)
        {
            // Parses with the current culture, unlike the invariant parse in Literal.Solve. Text
            // that fails to parse logs a warning and yields 0.
            if (float.TryParse(obj.ToString(), out float result))
            {
                return result;
            }
            Debug.LogWarning("cannot parse " + obj + " to float");
            return 0;
        }

        /// <summary>
        /// An already resolved value returns itself, which ends the repeated Solve loops in Node.
        /// </summary>
        public override Token Solve(Heap heap)
        {
            return this;
        }

        public override string ToString()
        {
            return "num:" + obj;
        }
    }

    internal class StringLiteral : Literal
    {
        public StringLiteral(object f)
        {
            obj = f.ToString();
        }

        public override Token Solve(Heap heap)
        {
            return this;
        }

        public override string ToString()
        {
            return "str:" + obj;
        }
    }

    internal class RegisterLiteral : Literal
    {
        public RegisterLiteral(Heap heap, object f)
        {
            obj = f;
            // A key that names a registered type gets no placeholder slot.
            if (TypeFactory.Defined(obj.ToString()))
            {
                return;
            }
            // The first reference to an unknown name stores a placeholder Literal that holds the
            // key itself. An existing slot is never overwritten here.
            if (!heap.Defined(obj.ToString()))
            {
                heap.Set(obj.ToString(), new Literal() { obj = obj });
            }
        }

        public override float Value(Heap heap)
        {
            return Solve(heap).Value(heap);
        }

        public override Token Solve(Heap heap)
        {
            if (heap.Get(obj.ToString()) == null)
            {
                Debug.LogWarning("register key invalid : " + obj);
                return new Token();
            }
            return heap.Get(obj.ToString());
        }

        public override Token Property(Heap heap, Token token)
        {
            if (heap.Get(obj.ToString()) == null)
            {
                Debug.LogWarning("register key invalid : " + obj);
                return new Token();
            }
            // The field name is the token's obj text, and the field is read from the object held
            // in this register's slot. For example, if slot "p" holds a player instance, p.hp
            // gives FieldLiteral("hp", player).
            return new FieldLiteral(token.obj.ToString(), heap.Get(obj.ToString()).obj);
        }

        public override Token Index(Heap heap, Token token)
        {
            // The index is solved once more when it is itself a register, so the slot's value is
            // used. For example, arr with an index whose slot holds 2 gives the register "arr_2".
            var index = token.Solve(heap);
            if (index is RegisterLiteral)
            {
                index = index.Solve(heap);
            }
            return new RegisterLiteral(heap, obj + "_" + index.obj);
        }

        public override Token Assignment(Heap heap, Token token)
        {
            // If the right side names a registered type, a fresh instance is built and wrapped as
            // a register. Otherwise the solved value is stored. Either way the slot's new content
            // is returned.
            if (TypeFactory.Defined(token.obj.ToString()))
            {
                var instance = System.Activator.CreateInstance(TypeFactory.Get(token.obj.ToString()));
                var literal = new RegisterLiteral(heap, instance);
                heap.Set(obj.ToString(), literal);
            }
            else
            {
                heap.Set(obj.ToString(), token.Solve(heap));
            }
            return heap.Get(obj.ToString());
        }

        public override string ToString()
        {
            return "reg:" + obj;
        }
    }

    internal class FieldLiteral : Literal
    {
        private object parent;
        private System.Reflection.FieldInfo typeinfo;

        public FieldLiteral(object key, object o)
        {
            obj = key;
            parent = o;
            // GetField finds only public fields by name. A missing field leaves typeinfo null, and
            // every other method checks for that first.
            typeinfo = parent.GetType().GetField(obj.ToString());
            if (typeinfo == null)
            {
                Debug.LogWarning("null type : " + parent.GetType().ToString() + "." + obj.ToString());
                return;
            }
        }

        public override float Value(Heap heap)
        {
            if (typeinfo == null)
            {
                Debug.LogWarning("null type : " + parent.GetType().ToString() + "." + obj);
                return base.Value(heap);
            }
            var result = typeinfo.GetValue(parent);
            Debug.Log(result);
            // The field value is read through its text form. A null or non-numeric value falls
            // back to Token.Value.
            if (result != null && float.TryParse(result.ToString(), out float f))
            {
                return f;
            }
            return base.Value(heap);
        }

        public override Token Solve(Heap heap)
        {
            if (typeinfo == null)
            {
                Debug.LogWarning("null type : " + parent.GetType().ToString() + "." + obj);
                return new Token();
            }
            var result = typeinfo.GetValue(parent);
            // String, int and float fields become plain value literals that Node's operators can
            // use. Any other field type returns this FieldLiteral so that Property can go deeper.
            if (result is string)
            {
                return new StringLiteral(result);
            }
            if (result is float || result is int)
            {
                return new NumberLiteral(result);
            }
            return this;
        }

        public override Token Property(Heap heap, Token token)
        {
            if (typeinfo == null)
            {
                Debug.LogWarning("null property : " + parent + "." + obj);
                return new Token();
            }
            var result = typeinfo.GetValue(parent);
            if (result == null)
            {
                Debug.LogWarning("null property : " + parent + "." + obj);
                return new Token();
            }
            // In a.b.c, the object held in field b becomes the parent for c.
            return new FieldLiteral(token.obj, result);
        }

        public override Token Index(Heap heap, Token token)
        {
            Debug.LogWarning("index of field literal is not implemented : " + parent + "." + obj);
            return null;
        }

        public override Token Assignment(Heap heap, Token token)
        {
            if (typeinfo == null)
            {
                Debug.LogWarning("null type : " + parent.GetType().ToString() + "." + obj);
                return new Token();
            }
            // NumberLiteral keeps its obj as a string, so numeric fields need this parse. For
            // example, "3" going into an int field becomes the int 3.
            var right = token.Solve(heap).obj;
            switch (System.Type.GetTypeCode(typeinfo.FieldType))
            {
                case System.TypeCode.Single:
                    if (float.TryParse(right.ToString(), out float f))
                    {
                        right = f;
                    }
                    break;
                case System.TypeCode.Int32:
                    if (int.TryParse(right.ToString(), out int i))
                    {
                        right = i;
                    }
                    break;
            }

            // After conversion the types must match exactly, or nothing is written. For example,
            // "3.5" fails the int parse, stays a string and is rejected.
            if (typeinfo.FieldType != right.GetType())
            {
                Debug.LogWarning("implicit type : " + obj + "(" + typeinfo.FieldType.ToString() + ") <- " + token.Solve(heap).obj + "(" + token.Solve(heap).obj.GetType().ToString() + ")");
                return new Token();
            }

            typeinfo.SetValue(parent, right);
            return new FieldLiteral(obj, parent);
        }

        public override string ToString()
        {
            return obj.ToString();
        }
    }

    public static class TypeFactory
    {
        private static System.Collections.Generic.Dictionary<string, System.Type> dict;

        /// <summary>
        /// Every public method calls this first, so TypeFactory needs no setup call before use.
        /// </summary>
        private static void Initialize()
        {
            if (dict == null)
            {
                dict = new System.Collections.Generic.Dictionary<string, System.Type>();
            }
        }

        public static void ClearTypes()
        {
            Initialize();
            dict.Clear();
        }

        public static void AddTypes(string name, System.Type type)
        {
            Initialize();
            // Dictionary.Add throws on a name that is already present, so ClearTypes must run
            // before registering the same name again.
            dict.Add(name, type);
        }

        public static bool Defined(string name)
        {
            Initialize();
            return dict.ContainsKey(name);
        }

        public static System.Type Get(string name)
        {
            Initialize();
            // The indexer throws for an unknown name, so callers check Defined first.
            return dict[name];
        }
    }
}
