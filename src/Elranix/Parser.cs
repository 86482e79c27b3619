/*
 * Turns one expression string into a tree of Node and Literal tokens. Parse first tokenizes: it
 * pulls out quoted strings, surrounds operator characters with tabs, rebuilds decimals and
 * two-character comparisons, then splits on tabs. The token list is then parsed by recursive
 * descent, one method per precedence level from assignment down to primary. Each method takes the
 * shared index by ref and leaves it on the first token it did not consume. Only the first complete
 * expression is returned; any tokens after it are ignored.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Elranix
{
    public class Parser
    {
        public Parser()
        {
        }

        public Token Parse(string src)
        {
            List<Token> input = new List<Token>();

            // Turns the two characters backslash and n into a real newline before anything else,
            // including inside quotes.
            src = src.Replace("\\n", "\n");

            List<string> tmp = new List<string>();
            List<string> quartedParts = new List<string>();
            // Each quoted string is replaced by a quote, a placeholder and a quote, and its text
            // is saved in order, so operator characters inside it are never split later. A quote
            // preceded by a backslash does not end the string and the backslash stays in the text;
            // a quote never closed runs to the end of the input.
            for (int i = 0; i < src.Length; i++)
            {
                if (src[i] == '\"')
                {
                    tmp.Add("\"");
					i++;
                    string text = string.Empty;
                    for (; i < src.Length; i++)
                    {
                        if (src[i] == '\"' && src[i - 1] != '\\')
                        {
							break;
                        }
                        text += src[i];
                    }
					quartedParts.Add(text);
					tmp.Add("___QUATE___");
					tmp.Add("\"");
                }
                else
                {
                    tmp.Add(src[i].ToString());
                }
            }
            src = string.Join(string.Empty, tmp.ToArray());

            // Every operator character gets tabs on both sides; repeated tabs are collapsed below,
            // so how operators sit against each other in the input does not matter.
            src = src.Replace(":", "\t:\t");
            src = src.Replace("&&", "\t&&\t");
            src = src.Replace("||", "\t||\t");
            src = src.Replace("=", "\t=\t");
            src = src.Replace("!", "\t!\t");
            src = src.Replace(".", "\t.\t");

            src = src.Replace("(", "\t(\t");
            src = src.Replace(")", "\t)\t");

            src = src.Replace("+", "\t+\t");
            src = src.Replace("-", "\t-\t");
            src = src.Replace("*", "\t*\t");
            src = src.Replace("/", "\t/\t");
            src = src.Replace("%", "\t%\t");
            src = src.Replace("~", "\t~\t");
            src = src.Replace("<", "\t<\t");
            src = src.Replace(">", "\t>\t");


            src = src.Replace(",", "\t,\t");
            src = src.Replace("[", "\t[\t");
            src = src.Replace("]", "\t]\t");
            src = src.Replace("\"", "\t\"\t");

            src = Regex.Replace(src, "([a-z]+)\\(", "\t$1\t(\t");
            // Rejoins decimals split at the dot: "3.5" became "3\t.\t5" and returns to "3.5".
            src = Regex.Replace(src, "([0-9]+)\\t\\.\\t([0-9]+)", "$1.$2");

            // Collapsing must come before rebuilding comparisons: "a==b" became "a\t=\t\t=\tb",
            // collapses to "a\t=\t=\tb", and then yields the single token "==". "!=" is rebuilt
            // the same way.
            src = Regex.Replace(src, "\\t+", "\t");

            src = src.Replace("=\t=", "==");
            src = src.Replace("!\t=", "!=");

            // Trimming avoids an empty first or last token; an empty input still yields one empty
            // token.
            src = src.TrimStart('\t');
            src = src.TrimEnd('\t');

            // Only tabs separate tokens; a space stays part of the token it sits in.
            string[] result = src.Split('\t');
            foreach (string str in result)
            {
                string str_each = str;
				// Placeholders are swapped back in order, one saved string each.
				if ("___QUATE___" == str)
                {
					str_each = quartedParts [0];
					quartedParts.RemoveAt (0);
                }
                input.Add(new Token(str_each));
            }
            int i2 = 0;
            return sRoot(input, ref i2);
        }

        //START
        // $root -> $assignment
        // $assignment -> $evaluate
        // $assignment -> $evaluate '=' $evaluate 
        public Token sRoot(List<Token> input, ref int i)
        {
            return sAssignment(input, ref i);
        }
        /// <summary>
        /// Left-associative: "a = b = c" parses as (a = b) = c. The right side of each "=" is an
        /// evaluate, so it may start with ':'.
        /// </summary>
        public Token sAssignment(List<Token> input, ref int i)
        {
            Token ret = sEvaluater(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "=")
                {
                    i++;
                    ret = new Node("=", new Token[] { ret, sEvaluater(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        // $evaluate -> $or
        // $evaluate -> ':' $or 
        public Token sEvaluater(List<Token> input, ref int i)
        {
            // A ':' is recognised only at the start of an evaluate, and it wraps the whole
            // or-expression after it in a one-child ":" node.
            if (i < input.Count)
            {
                if (input[i].obj.ToString() == ":")
                {
                    i++;
                    return new Node(":", new Token[] { sOr(input, ref i) });
                }
            }
            return sOr(input, ref i);
        }

        // $or -> $and
        // $or -> $or '||' $and 
        public Token sOr(List<Token> input, ref int i)
        {
            // The binary levels all follow one pattern: parse the next higher level, then while
            // the current token is one of this level's operators, consume it and fold the result
            // into a left-leaning node. Precedence rises from || through &&, comparisons, + and -,
            // to * / %.
            Token ret = sAnd(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "||")
                {
                    i++;
                    ret = new Node("||", new Token[] { ret, sAnd(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        // $and -> $compare
        // $and -> $and '&&' $compare 
        public Token sAnd(List<Token> input, ref int i)
        {
            Token ret = sCompare(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "&&")
                {
                    i++;
                    ret = new Node("&&", new Token[] { ret, sCompare(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        // $compare -> $additive
        // $compare -> $compare '<' $additive 
        // $compare -> $compare '>' $additive 
        // $compare -> $compare '==' $additive 
        // $compare -> $compare '!=' $additive 
        public Token sCompare(List<Token> input, ref int i)
        {
            // Comparisons chain left to right, so "a<b<c" compares the result of a<b with c.
            Token ret = sAdditive(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "<")
                {
                    i++;
                    ret = new Node("<", new Token[] { ret, sAdditive(input, ref i) });
                }
                else if (input[i].obj.ToString() == ">")
                {
                    i++;
                    ret = new Node(">", new Token[] { ret, sAdditive(input, ref i) });
                }
                else if (input[i].obj.ToString() == "==")
                {
                    i++;
                    ret = new Node("==", new Token[] { ret, sAdditive(input, ref i) });
                }
                else if (input[i].obj.ToString() == "!=")
                {
                    i++;
                    ret = new Node("!=", new Token[] { ret, sAdditive(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        // $additive -> $multiply
        // $additive -> $additive '+' $multiply 
        // $additive -> $additive '-' $multiply 
        public Token sAdditive(List<Token> input, ref int i)
        {
            Token ret = sMultiply(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "+")
                {
                    i++;
                    ret = new Node("+", new Token[] { ret, sMultiply(input, ref i) });
                }
                else if (input[i].obj.ToString() == "-")
                {
                    i++;
                    ret = new Node("-", new Token[] { ret, sMultiply(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        // $multiply -> $unary
        // $multiply -> $multiply '*' $unary 
        // $multiply -> $multiply '/' $unary 
        // $multiply -> $multiply '%' $unary 
        public Token sMultiply(List<Token> input, ref int i)
        {
            Token ret = sUnary(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "*")
                {
                    i++;
                    ret = new Node("*", new Token[] { ret, sUnary(input, ref i) });
                }
                else if (input[i].obj.ToString() == "/")
                {
                    i++;
                    ret = new Node("/", new Token[] { ret, sUnary(input, ref i) });
                }
                else if (input[i].obj.ToString() == "%")
                {
                    i++;
                    ret = new Node("%", new Token[] { ret, sUnary(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        // $unary -> $property
        // $unary -> '-' $unary
        // $unary -> '+' $unary
        public Token sUnary(List<Token> input, ref int i)
        {
            // Prefix signs get the node names "u+" and "u-" to keep them apart from binary + and
            // -: "2--3" becomes a "-" node over 2 and a "u-" node over 3.
            if (i < input.Count)
            {
                if (input[i].obj.ToString() == "+")
                {
                    i++;
                    return new Node("u+", new Token[] { sUnary(input, ref i) });
                }
                else if (input[i].obj.ToString() == "-")
                {
                    i++;
                    return new Node("u-", new Token[] { sUnary(input, ref i) });
                }
            }
            return sProperty(input, ref i);
        }

        // $property -> $index
        // $property -> $property '.' $index 
        public Token sProperty(List<Token> input, ref int i)
        {
            // '.' binds tighter than a prefix sign, so "-a.b" negates the property a.b.
            Token ret = sIndex(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == ".")
                {
                    i++;
                    ret = new Node(".", new Token[] { ret, sIndex(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        // $index -> $primary
        // $index -> $index '[' $root ']' 
        public Token sIndex(List<Token> input, ref int i)
        {
            // After the index expression, the next token is consumed as the closing ']' without
            // being checked; "a[1][2]" nests as an index of an index.
            Token ret = sPrimary(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "[")
                {
                    i++;
                    ret = new Node("[]", new Token[] { ret, sRoot(input, ref i) });
                    i++;
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        // $primary -> $literal
        // $primary -> '(' $root ')'
        // $primary -> '"' $literal '"'
        // $primary -> $method '(' $parameter ')'
        public Token sPrimary(List<Token> input, ref int i)
        {
            Token ret = null;
            // Any token that Node.IsAcceptableMethod rejects becomes a Literal, so "(" and a quote
            // reach their branches only if it accepts them. A token must exist at i: an expression
            // ending in an operator, such as "a+", indexes past the list and throws.
            if (!Node.IsAcceptableMethod(input[i].obj.ToString()))
            {
                ret = sLiteral(input[i]);
                i++;
                return ret;
            }
            string operator_str = input[i].obj.ToString();
            if ("(" == operator_str)
            {
                i++;
                ret = sRoot(input, ref i);
                // Skips the closing ')' without checking it.
                i++;
            }
            else if ("\"" == operator_str)
            {
                // The tokens here are quote, saved text, quote; the text becomes a StringLiteral
                // inside a node named by two quote characters, and both the text and the closing
                // quote are stepped over.
                i++;
                ret = new Node("\"\"", new Token[] { new StringLiteral(input[i].obj) });
                i++;
                i++;
            }
            else if (Node.IsAcceptableMethod(operator_str))
            {
                // Steps over the method name and its '('; after the arguments, the closing ')' is
                // skipped unchecked. "max(a,b)" yields a "max" node with children a and b.
                i++;
                i++;
                ret = sParameter(input, ref i, operator_str);
                i++;
            }
            return ret;
        }

        // $parameter -> $root
        // $parameter -> $parameter ',' $root 
        public Token sParameter(List<Token> input, ref int i, string opr)
        {
            // Each argument is a full root expression, so it may hold assignments or nested calls;
            // only commas separate arguments.
            var ret = new Node(opr, new Token[] { sRoot(input, ref i) });
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == ",")
                {
                    i++;
                    ret.args.Add(sRoot(input, ref i));
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }
        /// <summary>
        /// Wraps the raw token text; reading it as a number or a name is left to Literal.
        /// </summary>
        public Token sLiteral(Token input)
        {
            return new Literal(input.obj);
        }
    }
}
