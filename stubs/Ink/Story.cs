// Stand-in for the ink runtime (Ink.Runtime): Story, a small runner for a subset of ink SOURCE text.
//
// Supported ink (one statement per line; indentation is ignored):
//   text             `Hello there.`  `{expr}` prints a value; `{cond: shown|otherwise}` picks by a condition.
//   tags             `# tag` at the end of a line; lines holding only tags attach to the next text line.
//   choices          `* text` (once-only) or `+ text` (sticky); nested by repeating the bullet (`* *`).
//                    `[...]` text shows only in the choice, not in the line printed on choosing.
//                    `{cond}` right after the bullets makes a choice conditional; `-> target` may end it;
//                    `* -> target` is a fallback, taken when no other choice is shown.
//                    The lines below a choice are its content, up to the next choice or gather of its level.
//   gathers          `-`, `- -` … (may carry text or a divert); loose ends of the choices above meet there.
//   knots, stitches  `== name ==` (`===` too), `= name`.
//   diverts          `-> name`, `-> knot.stitch`, `-> END`, `-> DONE`, also at the end of a text line.
//   variables        `VAR x = 5`, `CONST x = 5` (int, float, true/false, "string"); `~ x = expr`, `~ x += expr`,
//                    `~ x -= expr`, `~ x++`, `~ x--`. Expressions: numbers, strings, variables, + - * / %,
//                    == != < > <= >=, and/or/not (&& || !), parentheses.
//   comments         `// …` lines (or after a space) and `/* … */`.
// Booleans are stored as ints (1/0), as the old runtime did. Not supported (an error is logged where seen):
// glue, tunnels, functions, threads, lists, temp variables; sequences `{a|b}` print their first item;
// multi-line conditionals and visit counts are not read. Compiled ink JSON ("inkVersion") is refused with an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Ink.Runtime
{
    public class Story : Object
    {
        public delegate void VariableObserver(string variableName, object newValue);

        enum Op { Text, Set, Jump, Choices, End }

        sealed class Ins
        {
            public Op op;
            public string text, name, knot;     // name: variable (Set) or divert target (Jump)
            public List<string> tags;
            public int target = -1;
            public List<Opt> opts;
        }

        sealed class Opt { public List<string> conds = new List<string>(); public string text; public bool once, fallback; public int body, id; }

        /// <summary>A source line; for '~' lines divert holds the variable and expr the value.</summary>
        sealed class Item { public char kind; public int level; public string text, divert, expr, output; public List<string> tags = new List<string>(), conds; public bool once; }

        readonly List<Ins> code = new List<Ins>();
        readonly Dictionary<string, int> labels = new Dictionary<string, int>();
        readonly Dictionary<string, object> defaults = new Dictionary<string, object>(), consts = new Dictionary<string, object>();
        readonly Dictionary<string, VariableObserver> observers = new Dictionary<string, VariableObserver>();
        readonly List<string> changed = new List<string>();
        bool batching;
        int optCount;

        public StoryState state { get; private set; }
        public VariablesState variablesState { get; }

        public Story(string text)
        {
            variablesState = new VariablesState(this);
            text = text ?? "";
            string head = text.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (head.StartsWith("{") && head.Contains("\"inkVersion\""))
                UnityEngine.Debug.LogError("Ink: compiled ink JSON is not supported by this runner; give the story as ink source.");
            else
                Parse(text);
            code.Add(new Ins { op = Op.End });
            ResetState();
        }

        public bool canContinue => state.pc >= 0;
        public string currentText => state.text;
        public List<string> currentTags => state.tags;
        public List<Choice> currentChoices => state.choices;

        /// <summary>Runs to the next line and returns it with its newline ("" when choices or the end came first).</summary>
        public string Continue()
        {
            if (!canContinue) throw new InvalidOperationException("Can't continue - should check canContinue before calling Continue");
            batching = true;
            try
            {
                state.text = ""; state.tags = new List<string>();
                if (Exec(state, true))
                {
                    state.text += "\n";
                    // Look ahead: if no further line comes before choices or the end, get there now.
                    if (!Exec(state.Clone(), false)) Exec(state, true);
                }
            }
            finally { batching = false; }
            FlushChanges();
            return state.text;
        }

        /// <summary>Takes a choice of currentChoices; the next Continue runs its content. Throws when out of range.</summary>
        public void ChooseChoiceIndex(int choiceIdx)
        {
            var choices = state.choices;
            if (choiceIdx < 0 || choiceIdx >= choices.Count) throw new ArgumentOutOfRangeException(nameof(choiceIdx), "choice out of range");
            Choice c = choices[choiceIdx];
            if (c.once) state.chosen.Add(c.id);
            state.pc = c.target;
            state.choices = new List<Choice>();
        }

        /// <summary>Back to the start with the declared values; observers stay and are not called.</summary>
        public void ResetState() => state = new StoryState { vars = new Dictionary<string, object>(defaults) };

        public StoryState StateSnapshot() => state.Clone();
        public void RestoreStateSnapshot(StoryState state) => this.state = state.Clone();

        public void ObserveVariable(string variableName, VariableObserver observer)
        {
            if (!variablesState.GlobalVariableExistsWithName(variableName))
                throw new ArgumentException("Cannot observe variable '" + variableName + "' because it wasn't declared in the ink story.");
            observers.TryGetValue(variableName, out var o);
            observers[variableName] = o + observer;
        }

        public void ObserveVariables(IList<string> variableNames, VariableObserver observer)
        {
            foreach (string n in variableNames) ObserveVariable(n, observer);
        }

        /// <summary>Removes the observer (null: all) from the variable (null: all variables).</summary>
        public void RemoveVariableObserver(VariableObserver observer = null, string specificVariableName = null)
        {
            foreach (string k in new List<string>(observers.Keys))
            {
                if (specificVariableName != null && k != specificVariableName) continue;
                var o = observer == null ? null : observers[k] - observer;
                if (o == null) observers.Remove(k); else observers[k] = o;
            }
        }

        internal void SetVar(StoryState s, string name, object value, bool notify)
        {
            s.vars.TryGetValue(name, out object old);
            s.vars[name] = value;
            if (!notify || Equals(old, value) || !observers.ContainsKey(name)) return;
            if (batching) { if (!changed.Contains(name)) changed.Add(name); }
            else observers[name]?.Invoke(name, value);
        }

        void FlushChanges()
        {
            var names = changed.ToArray();
            changed.Clear();
            foreach (string n in names)
                if (observers.TryGetValue(n, out var o)) o?.Invoke(n, state.vars[n]);
        }

        // ---- running ----

        /// <summary>Runs s until a non-empty line (true) or choices/the end (false, pc = -1).</summary>
        bool Exec(StoryState s, bool real)
        {
            List<string> pending = null;
            for (int guard = 0; s.pc >= 0 && s.pc < code.Count; guard++)
            {
                if (guard > 100000) { UnityEngine.Debug.LogError("Ink: the story loops without output."); break; }
                Ins ins = code[s.pc++];
                switch (ins.op)
                {
                    case Op.Text:
                        string t = Interpolate(ins.text, s);
                        if (ins.tags.Count > 0) (pending ??= new List<string>()).AddRange(ins.tags);
                        if (t.Length == 0) continue;
                        s.text = t;
                        s.tags = pending ?? new List<string>();
                        return true;
                    case Op.Set:
                        if (!s.vars.ContainsKey(ins.name)) UnityEngine.Debug.LogError("Ink: assignment to undeclared variable " + ins.name);
                        else SetVar(s, ins.name, Expr.Eval(ins.text, n => Lookup(s, n)), real);
                        continue;
                    case Op.Jump:
                        s.pc = ins.target;
                        continue;
                    case Op.Choices:
                        s.choices = new List<Choice>();
                        Opt fallback = null;
                        foreach (Opt o in ins.opts)
                        {
                            if (o.once && s.chosen.Contains(o.id)) continue;
                            if (!o.conds.TrueForAll(c => Expr.Truth(Expr.Eval(c, n => Lookup(s, n))))) continue;
                            if (o.fallback) { fallback ??= o; continue; }
                            s.choices.Add(new Choice { text = Interpolate(o.text, s), index = s.choices.Count, target = o.body, id = o.id, once = o.once });
                        }
                        if (s.choices.Count == 0 && fallback != null)
                        {
                            if (fallback.once) s.chosen.Add(fallback.id);
                            s.pc = fallback.body;
                            continue;
                        }
                        s.pc = -1;
                        return false;
                    default:
                        s.pc = -1;
                        return false;
                }
            }
            s.pc = -1;
            return false;
        }

        object Lookup(StoryState s, string name)
        {
            if (s.vars.TryGetValue(name, out object v) || consts.TryGetValue(name, out v)) return v;
            UnityEngine.Debug.LogError("Ink: unknown variable " + name);
            return 0;
        }

        /// <summary>Fills in {expr} and {cond: a|b}, drops escapes, trims and collapses spaces.</summary>
        string Interpolate(string text, StoryState s)
        {
            if (text.IndexOf('{') < 0 && text.IndexOf('\\') < 0) return text;
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == '\\' && i + 1 < text.Length) { sb.Append(text[++i]); continue; }
                if (ch != '{') { sb.Append(ch); continue; }
                int end = Close(text, i);
                string inner = text.Substring(i + 1, end - i - 1);
                i = end;
                int colon = TopLevel(inner, ':');
                if (colon >= 0)
                {
                    string rest = inner.Substring(colon + 1);
                    int bar = TopLevel(rest, '|');
                    bool cond = Expr.Truth(Expr.Eval(inner.Substring(0, colon), n => Lookup(s, n)));
                    sb.Append(Interpolate(cond ? (bar < 0 ? rest : rest.Substring(0, bar)) : (bar < 0 ? "" : rest.Substring(bar + 1)), s));
                }
                else if (TopLevel(inner, '|') >= 0) sb.Append(Interpolate(inner.Substring(0, TopLevel(inner, '|')), s));
                else sb.Append(Expr.Format(Expr.Eval(inner, n => Lookup(s, n))));
            }
            return Regex.Replace(sb.ToString(), "[ \t]{2,}", " ").Trim();
        }

        static int Close(string t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Length; i++)
            {
                if (t[i] == '\\') { i++; continue; }
                if (t[i] == '{') depth++;
                else if (t[i] == '}' && --depth == 0) return i;
            }
            return t.Length - 1;
        }

        /// <summary>Index of c outside braces, parentheses and quotes, or -1.</summary>
        static int TopLevel(string t, char c)
        {
            int depth = 0; bool quoted = false;
            for (int i = 0; i < t.Length; i++)
            {
                char ch = t[i];
                if (ch == '"') quoted = !quoted;
                else if (quoted) continue;
                else if (ch == '{' || ch == '(') depth++;
                else if (ch == '}' || ch == ')') depth--;
                else if (ch == c && depth == 0) return i;
            }
            return -1;
        }

        // ---- reading the source ----

        void Parse(string source)
        {
            source = Regex.Replace(source, @"/\*.*?\*/", "", RegexOptions.Singleline);
            var sections = new List<KeyValuePair<string, List<Item>>> { new KeyValuePair<string, List<Item>>("", new List<Item>()) };
            string knot = "";
            var pendingTags = new List<string>();
            foreach (string raw in source.Split('\n'))
            {
                string line = Regex.Replace(raw, @"(^|\s)//.*$", "").Trim();
                if (line.Length == 0) continue;
                Match m;
                if ((m = Regex.Match(line, @"^(VAR|CONST)\s+(\w+)\s*=\s*(.+)$")).Success)
                {
                    object v = Expr.Eval(m.Groups[3].Value, n => defaults.TryGetValue(n, out object x) || consts.TryGetValue(n, out x) ? x : 0);
                    (m.Groups[1].Value == "VAR" ? defaults : consts)[m.Groups[2].Value] = v;
                    continue;
                }
                if ((m = Regex.Match(line, @"^={2,}\s*(function\s+)?(\w+)")).Success)
                {
                    if (m.Groups[1].Success) UnityEngine.Debug.LogError("Ink: functions are not supported (" + m.Groups[2].Value + ")");
                    knot = m.Groups[2].Value;
                    sections.Add(new KeyValuePair<string, List<Item>>(knot, new List<Item>()));
                    continue;
                }
                if ((m = Regex.Match(line, @"^=\s*(\w+)\s*$")).Success)
                {
                    sections.Add(new KeyValuePair<string, List<Item>>(knot + "." + m.Groups[1].Value, new List<Item>()));
                    continue;
                }
                var items = sections[sections.Count - 1].Value;
                Item it = ParseLine(line);
                if (it == null) continue;
                if (it.kind == '#') { pendingTags.AddRange(it.tags); continue; }
                if (pendingTags.Count > 0 && (it.text ?? it.output ?? "").Length > 0)
                {
                    it.tags.InsertRange(0, pendingTags);
                    pendingTags.Clear();
                }
                items.Add(it);
            }
            var jumps = new List<Ins>();
            foreach (var sec in sections)
            {
                labels[sec.Key] = code.Count;
                int dot = sec.Key.IndexOf('.');
                string k = dot < 0 ? sec.Key : sec.Key.Substring(0, dot);
                int i = 0;
                Weave(sec.Value, ref i, 0, k, jumps);
                if (sec.Key.Length == 0 || sec.Value.Count > 0) code.Add(new Ins { op = Op.End });
            }
            foreach (Ins j in jumps)
            {
                if (j.name == null) continue;
                if (j.name == "END" || j.name == "DONE") { j.target = -1; continue; }
                if (!labels.TryGetValue(j.knot + "." + j.name, out j.target) && !labels.TryGetValue(j.name, out j.target))
                {
                    UnityEngine.Debug.LogError("Ink: divert to unknown target " + j.name);
                    j.target = -1;
                }
            }
        }

        /// <summary>Reads one line: '*' choice, '-' gather, '~' logic, '>' divert, '#' tags only, 't' text.</summary>
        static Item ParseLine(string line)
        {
            var it = new Item();
            int tag = FindUnescaped(line, "#", 0);
            if (tag >= 0)
            {
                foreach (string t in line.Substring(tag + 1).Split('#'))
                    if (t.Trim().Length > 0) it.tags.Add(t.Trim());
                line = line.Substring(0, tag).Trim();
                if (line.Length == 0) { it.kind = '#'; return it; }
            }
            if (line.StartsWith("~"))
            {
                it.kind = '~';
                Match m = Regex.Match(line, @"^~\s*(\w+)\s*(\+\+|--|\+=|-=|=)\s*(.*)$");
                if (!m.Success || m.Groups[1].Value == "temp" || (m.Groups[2].Value.Length == 1 || m.Groups[2].Value[1] == '=') && m.Groups[3].Value.Length == 0)
                {
                    UnityEngine.Debug.LogError("Ink: unsupported logic line: " + line);
                    return null;
                }
                string v = m.Groups[1].Value, op = m.Groups[2].Value, e = m.Groups[3].Value;
                it.divert = v;
                it.expr = op == "++" ? v + " + 1" : op == "--" ? v + " - 1" : op == "=" ? e : v + " " + op[0] + " (" + e + ")";
                return it;
            }
            int level = 0;
            char bullet = line[0];
            if (bullet == '*' || bullet == '+' || bullet == '-' && !line.StartsWith("->"))
            {
                while (line.Length > 0 && line[0] == bullet && !line.StartsWith("->")) { level++; line = line.Substring(1).TrimStart(); }
                it.level = level;
                it.kind = bullet == '-' ? '-' : '*';
                it.once = bullet == '*';
                line = Regex.Replace(line, @"^\(\w+\)\s*", "");
            }
            else it.kind = 't';
            if (it.kind == '*')
            {
                it.conds = new List<string>();
                while (line.StartsWith("{"))
                {
                    int end = Close(line, 0);
                    it.conds.Add(line.Substring(1, end - 1));
                    line = line.Substring(end + 1).TrimStart();
                }
            }
            int arrow = FindUnescaped(line, "->", 0);
            if (arrow >= 0)
            {
                it.divert = line.Substring(arrow + 2).Trim();
                if (it.divert.Contains("->") || it.divert.Length == 0) UnityEngine.Debug.LogError("Ink: tunnels are not supported: " + line);
                line = line.Substring(0, arrow).Trim();
            }
            if (line.Contains("<>")) UnityEngine.Debug.LogError("Ink: glue is not supported: " + line);
            it.text = it.output = line;
            int open = FindUnescaped(line, "[", 0), close = open < 0 ? -1 : FindUnescaped(line, "]", open);
            if (it.kind == '*' && open >= 0 && close > open)
            {
                it.text = (line.Substring(0, open) + line.Substring(open + 1, close - open - 1)).Trim();
                it.output = (line.Substring(0, open) + line.Substring(close + 1)).Trim();
            }
            if (it.kind == 't' && line.Length == 0) it.kind = '>';
            return it;
        }

        static int FindUnescaped(string s, string token, int from)
        {
            for (int i = s.IndexOf(token, from, StringComparison.Ordinal); i >= 0; i = s.IndexOf(token, i + 1, StringComparison.Ordinal))
                if (i == 0 || s[i - 1] != '\\') return i;
            return -1;
        }

        /// <summary>
        /// Emits the weave at depth 'level' (choices with level+1 bullets) until a choice or gather of a lower
        /// depth. A choice set emits a Choices instruction, then each body followed by a jump to the end of the set.
        /// </summary>
        void Weave(List<Item> items, ref int i, int level, string knot, List<Ins> jumps)
        {
            while (i < items.Count)
            {
                Item it = items[i];
                if (it.kind == '*' || it.kind == '-')
                {
                    if (it.level <= level) return;
                    if (it.kind == '-') { i++; Emit(it, knot, jumps); continue; }
                    var set = new Ins { op = Op.Choices, opts = new List<Opt>() };
                    code.Add(set);
                    var ends = new List<Ins>();
                    int depth = it.level;
                    while (i < items.Count && items[i].kind == '*' && items[i].level == depth)
                    {
                        Item c = items[i++];
                        var o = new Opt { conds = c.conds, text = c.text, once = c.once, fallback = c.text.Length == 0 && c.divert != null, body = code.Count, id = optCount++ };
                        set.opts.Add(o);
                        if (c.output.Length > 0) code.Add(new Ins { op = Op.Text, text = c.output, tags = c.tags });
                        if (c.divert != null) Jump(c.divert, knot, jumps);
                        Weave(items, ref i, depth, knot, jumps);
                        var end = new Ins { op = Op.Jump };
                        code.Add(end); ends.Add(end);
                    }
                    foreach (Ins e in ends) e.target = code.Count;
                    continue;
                }
                i++;
                Emit(it, knot, jumps);
            }
        }

        void Emit(Item it, string knot, List<Ins> jumps)
        {
            if (it.kind == '~') { code.Add(new Ins { op = Op.Set, name = it.divert, text = it.expr }); return; }
            if (!string.IsNullOrEmpty(it.text) || it.tags.Count > 0) code.Add(new Ins { op = Op.Text, text = it.text ?? "", tags = it.tags });
            if (it.divert != null) Jump(it.divert, knot, jumps);
        }

        void Jump(string target, string knot, List<Ins> jumps)
        {
            var j = new Ins { op = Op.Jump, name = target.Trim(), knot = knot };
            code.Add(j); jumps.Add(j);
        }
    }
}
