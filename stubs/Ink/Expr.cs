// Stand-in for the ink runtime (Ink.Runtime): the small expression evaluator of the source runner.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ink.Runtime
{
    /// <summary>Evaluates ink expressions to int, float or string (comparisons and logic give 1/0).</summary>
    internal sealed class Expr
    {
        static readonly string[] Two = { "==", "!=", "<=", ">=", "&&", "||" };
        readonly List<string> toks = new List<string>();
        readonly Func<string, object> lookup;
        int p;

        Expr(string src, Func<string, object> lookup)
        {
            this.lookup = lookup;
            for (int i = 0; i < src.Length;)
            {
                char c = src[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int s = i;
                if (c == '"') { i = src.IndexOf('"', i + 1); i = i < 0 ? src.Length : i + 1; }
                else if (char.IsDigit(c) || c == '.') while (i < src.Length && (char.IsDigit(src[i]) || src[i] == '.')) i++;
                else if (char.IsLetter(c) || c == '_') while (i < src.Length && (char.IsLetterOrDigit(src[i]) || src[i] == '_' || src[i] == '.')) i++;
                else if (i + 1 < src.Length && Array.IndexOf(Two, src.Substring(i, 2)) >= 0) i += 2;
                else i++;
                toks.Add(src.Substring(s, i - s));
            }
        }

        internal static object Eval(string src, Func<string, object> lookup)
        {
            var e = new Expr(src ?? "", lookup);
            object v = e.Or();
            if (e.p < e.toks.Count) UnityEngine.Debug.LogError("Ink: can't read expression: " + src);
            return v;
        }

        internal static bool Truth(object v) => v is int i ? i != 0 : v is float f ? f != 0f : v is string s && s.Length > 0;
        internal static string Format(object v) => v is float f ? f.ToString(CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);

        string Peek => p < toks.Count ? toks[p] : "";
        bool Take(params string[] ops) { if (Array.IndexOf(ops, Peek) < 0) return false; p++; return true; }
        static object B(bool b) => b ? 1 : 0;

        object Or() { object a = And(); while (Take("||", "or")) { object b = And(); a = B(Truth(a) || Truth(b)); } return a; }
        object And() { object a = Eq(); while (Take("&&", "and")) { object b = Eq(); a = B(Truth(a) && Truth(b)); } return a; }

        object Eq()
        {
            object a = Rel();
            for (string op = Peek; Take("==", "!="); op = Peek) { object b = Rel(); a = B(Same(a, b) == (op == "==")); }
            return a;
        }

        object Rel()
        {
            object a = Add();
            for (string op = Peek; Take("<", ">", "<=", ">="); op = Peek)
            {
                object b = Add();
                int c = a is string || b is string ? string.CompareOrdinal(Format(a), Format(b)) : Num(a).CompareTo(Num(b));
                a = B(op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0);
            }
            return a;
        }

        object Add()
        {
            object a = Mul();
            for (string op = Peek; Take("+", "-"); op = Peek)
            {
                object b = Mul();
                if (op == "+" && (a is string || b is string)) a = Format(a) + Format(b);
                else a = Arith(op[0], a, b);
            }
            return a;
        }

        object Mul()
        {
            object a = Unary();
            // Only % is read as remainder. Ink also accepts the keyword mod, but here "7 mod 3"
            // stops the parse after 7 and Eval logs an error.
            for (string op = Peek; Take("*", "/", "%"); op = Peek) a = Arith(op[0], a, Unary());
            return a;
        }

        object Unary()
        {
            if (Take("-")) return Arith('-', 0, Unary());
            if (Take("!", "not")) return B(!Truth(Unary()));
            return Primary();
        }

        object Primary()
        {
            string t = Peek;
            p++;
            if (t == "(") { object v = Or(); Take(")"); return v; }
            if (t == "true") return 1;
            if (t == "false") return 0;
            if (t.StartsWith("\"")) return t.Trim('"');
            if (t.Length > 0 && (char.IsDigit(t[0]) || t[0] == '.'))
                return t.Contains(".") ? (object)float.Parse(t, CultureInfo.InvariantCulture) : int.Parse(t, CultureInfo.InvariantCulture);
            if (t.Length > 0 && (char.IsLetter(t[0]) || t[0] == '_')) return lookup(t);
            UnityEngine.Debug.LogError("Ink: unexpected '" + t + "' in an expression");
            return 0;
        }

        static double Num(object v) => v is int i ? i : v is float f ? f : 0;
        static bool Same(object a, object b) => a is string || b is string ? Format(a) == Format(b) : Num(a) == Num(b);

        static object Arith(char op, object a, object b)
        {
            if (a is int x && b is int y)
                return op == '+' ? x + y : op == '-' ? x - y : op == '*' ? x * y : y == 0 ? 0 : op == '/' ? x / y : x % y;
            float fa = (float)Num(a), fb = (float)Num(b);
            return op == '+' ? fa + fb : op == '-' ? fa - fb : op == '*' ? fa * fb : op == '/' ? fa / fb : fa % fb;
        }
    }
}
