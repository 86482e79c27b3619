/*
 * Evaluates an expression tree in which each Node holds an operator string in obj and its operands
 * in args. Solve works recursively: operands are solved, most are read as floats through Value,
 * and results are wrapped in a NumberLiteral, with truth written as 1 or 0. The operators ==, !=
 * and + also handle StringLiterals. Member access, indexing and assignment pass the resolved left
 * side to its Property, Index or Assignment method. An operator not listed in Solve yields null.
 */
using System.Collections.Generic;

namespace Elranix
{
    public class Node : Token
    {
        /// <summary>
        /// Binary operators read args[0] and args[1], and unary ones read only args[0]. A list with
        /// too few entries makes the List indexer throw.
        /// </summary>
        public List<Token> args;

        private static Dictionary<string, int> pr;

        public Node()
        {
        }

        public Node(string operator_string, params Token[] token)
        {
            this.obj = operator_string;
            this.args = new List<Token>((IEnumerable<Token>)token);
        }

        /// <summary>
        /// IsAcceptableMethod is an exact, case-sensitive check against this list. Solve never
        /// consults it.
        /// </summary>
        public static string[] acceptableMethodNames = new string[] { "(", "\"", "max", "min", "sqrt", "sin", "cos", "log", "int", "abs", "pow" };

        public static bool IsAcceptableMethod(string method)
        {
            for (var i = 0; i < acceptableMethodNames.Length; i++)
            {
                if (method == acceptableMethodNames[i])
                {
                    return true;
                }
            }
            return false;
        }

        public override float Value(Heap heap)
        {
            return Solve(heap).Value(heap);
        }

        public override Token Solve(Heap heap)
        {
            switch (obj.ToString())
            {
                // A value counts as true only when it is greater than 0, so -1 || 0 gives 0. C#
                // short-circuits here, so args[1] is not solved once the left side decides the
                // result; the same holds for &&.
                case "||":
                    return new NumberLiteral(((((0 < args[0].Solve(heap).Value(heap)) ||
(0 < args[1].Solve(heap).Value(heap)))) ? 1 : 0));

                case "&&":
                    return new NumberLiteral(((((0 < args[0].Solve(heap).Value(heap)) &&
(0 < args[1].Solve(heap).Value(heap)))) ? 1 : 0));

                // Comparisons wrap the result as a NumberLiteral holding 1 or 0.
                case "<":
                    return new NumberLiteral((args[0].Solve(heap).Value(heap) < args[1].Solve(heap).Value(heap)) ? 1 : 0);

                case ">":
                    return new NumberLiteral((args[0].Solve(heap).Value(heap) > args[1].Solve(heap).Value(heap)) ? 1 : 0);

                // Two solved StringLiterals compare by text. Everything else is re-solved and compared
                // as floats, where a string counts as 0.
                case "==":
                    {
                        // The double Solve turns a register into the token stored in its slot.
                        var s1 = args[0].Solve(heap).Solve(heap);
                        var s2 = args[1].Solve(heap).Solve(heap);
                        if (s1.GetType() == typeof(StringLiteral) && s2.GetType() == typeof(StringLiteral))
                        {
                            return new NumberLiteral(s1.obj.ToString() == s2.obj.ToString() ? 1 : 0);
                        }
                        return new NumberLiteral((args[0].Solve(heap).Value(heap) == args[1].Solve(heap).Value(heap)) ? 1 : 0);
                    }
                case "!=":
                    {
                        var s1 = args[0].Solve(heap).Solve(heap);
                        var s2 = args[1].Solve(heap).Solve(heap);
                        if (s1.GetType() == typeof(StringLiteral) && s2.GetType() == typeof(StringLiteral))
                        {
                            return new NumberLiteral(s1.obj.ToString() != s2.obj.ToString() ? 1 : 0);
                        }
                        return new NumberLiteral((args[0].Solve(heap).Value(heap) != args[1].Solve(heap).Value(heap)) ? 1 : 0);
                    }
                case "+":
                    {
                        var s1 = args[0].Solve(heap).Solve(heap);
                        var s2 = args[1].Solve(heap).Solve(heap);
                        // Concatenation uses each side's obj text. For example, "hp:" + 3 gives
                        // "hp:3", because a NumberLiteral holds float 3 as "3".
                        if (s1.GetType() == typeof(StringLiteral) || s2.GetType() == typeof(StringLiteral))
                        {
                            return new StringLiteral(s1.obj.ToString() + s2.obj.ToString());
                        }
                        return new NumberLiteral(args[0].Solve(heap).Value(heap) + args[1].Solve(heap).Value(heap));
                    }
                case "-":
                    return new NumberLiteral(args[0].Solve(heap).Value(heap) - args[1].Solve(heap).Value(heap));

                case "*":
                    return new NumberLiteral(args[0].Solve(heap).Value(heap) * args[1].Solve(heap).Value(heap));

                case "/":
                    // Float division does not throw on a zero divisor; it gives infinity or NaN.
                    return new NumberLiteral(args[0].Solve(heap).Value(heap) / args[1].Solve(heap).Value(heap));

                case "%":
                    // The float remainder takes the sign of the dividend, so -7 % 3 gives -1.
                    return new NumberLiteral(args[0].Solve(heap).Value(heap) % args[1].Solve(heap).Value(heap));

                // The u prefix marks the unary forms so they are kept apart from binary + and -.
                case "u+":
                    return new NumberLiteral(+args[0].Solve(heap).Value(heap));

                case "u-":
                    return new NumberLiteral(-args[0].Solve(heap).Value(heap));

                case "max":
                    return new NumberLiteral(UnityEngine.Mathf.Max(args[0].Solve(heap).Value(heap), args[1].Solve(heap).Value(heap)));

                case "min":
                    return new NumberLiteral(UnityEngine.Mathf.Min(args[0].Solve(heap).Value(heap), args[1].Solve(heap).Value(heap)));

                case "sqrt":
                    return new NumberLiteral(UnityEngine.Mathf.Sqrt(args[0].Solve(heap).Value(heap)));

                case "sin":
                    return new NumberLiteral(UnityEngine.Mathf.Sin(args[0].Solve(heap).Value(heap)));

                case "cos":
                    return new NumberLiteral(UnityEngine.Mathf.Cos(args[0].Solve(heap).Value(heap)));

                // The second operand is the base, so log(8, 2) gives 3.
                case "log":
                    return new NumberLiteral(UnityEngine.Mathf.Log(args[0].Solve(heap).Value(heap), args[1].Solve(heap).Value(heap)));

                case "int":
                    // This rounds up, not toward zero: 2.1 gives 3 and -2.1 gives -2.
                    return new NumberLiteral(UnityEngine.Mathf.CeilToInt(args[0].Solve(heap).Value(heap)));

                case "abs":
                    return new NumberLiteral(UnityEngine.Mathf.Abs(args[0].Solve(heap).Value(heap)));

                case "pow":
                    return new NumberLiteral(UnityEngine.Mathf.Pow(args[0].Solve(heap).Value(heap), args[1].Solve(heap).Value(heap)));

                case "\"\"":
                    // Wraps the operand's solved obj as text.
                    return new StringLiteral(args[0].Solve(heap).obj);

                case ".":
                    {
                        // The right side is solved as well, so a bare name becomes a
                        // RegisterLiteral whose obj text is the field name. Building that register
                        // also creates a heap slot for the name if none exists.
                        return args[0].Solve(heap).Property(heap, args[1].Solve(heap));
                    }
                case "[]":
                    {
                        var key = args[0];
                        var value = key.Solve(heap);
                        // Walks the left side until the key is a register whose value is not
                        // itself a register. For example, Literal "a" solves to register a, and if
                        // slot a holds a number the loop stops on register a. A non-register key
                        // that solves to its own type would loop forever, so the loop logs and
                        // returns null instead.
                        while (key.GetType() != typeof(RegisterLiteral) || value.GetType() == typeof(RegisterLiteral))
                        {
                            key = value;
                            value = value.Solve(heap);
                            if (key.GetType() != typeof(RegisterLiteral) && key.GetType() == value.GetType())
                            {
                                UnityEngine.Debug.LogWarning("dame- : " + key.GetType() + "," + value.GetType());
                                return null;
                            }
                        }
                        return key.Index(heap, args[1].Solve(heap));
                    }
                case "=":
                    {
                        var key = args[0];
                        var value = key.Solve(heap);
                        while (key.GetType() != typeof(RegisterLiteral) || value.GetType() == typeof(RegisterLiteral))
                        {
                            key = value;
                            value = value.Solve(heap);
                            if (key.GetType() != typeof(RegisterLiteral) && key.GetType() == value.GetType())
                            {
                                UnityEngine.Debug.LogWarning("dame- : " + key.GetType() + "," + value.GetType());
                                return null;
                            }
                        }
                        // Uses the same walk as indexing, then assigns the solved right side to
                        // the register the walk stops on.
                        return key.Assignment(heap, args[1].Solve(heap));
                    }
                case ":":
                    {
                        // Only the first operand is evaluated; any others are ignored here.
                        return args[0].Solve(heap);
                    }
            }
            return null;
        }

        public override string ToString()
        {
            // Builds debug text such as " { + , num:1 , reg:x } " for a sum of 1 and register x.
            var result = " { " + obj + " , ";
            var names = new List<string>();
            foreach (var token in args)
            {
                names.Add(token.ToString());
            }
            result += string.Join(" , ", names.ToArray());
            result += " }";
            return result;
        }

        public override Token Assignment(Heap heap, Token token)
        {
            // Solves this node first and hands the solved right side to the result's Assignment.
            return Solve(heap).Assignment(heap, token.Solve(heap));
        }
    }
}
