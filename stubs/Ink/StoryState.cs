// Stand-in for the ink runtime (Ink.Runtime): a story's state (position, variables, choices) and its variables view.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    /// <summary>Where a story is and what it holds; StateSnapshot gives deep copies.</summary>
    public class StoryState : Object
    {
        internal int pc;                                     // next instruction; -1: at choices or ended
        internal Dictionary<string, object> vars = new Dictionary<string, object>();
        internal HashSet<int> chosen = new HashSet<int>();   // once-only choices taken
        internal List<Choice> choices = new List<Choice>();
        internal string text = "";
        internal List<string> tags = new List<string>();

        internal StoryState Clone()
        {
            var s = (StoryState)MemberwiseClone();
            s.vars = new Dictionary<string, object>(vars);
            s.chosen = new HashSet<int>(chosen);
            s.choices = choices.ConvertAll(c => c.Copy());
            s.tags = new List<string>(tags);
            return s;
        }

        /// <summary>
        /// Writes only the fields this stub keeps, as flat JSON; ink's own StoryState.ToJson writes
        /// its own save format, which this layout does not match.
        /// </summary>
        public string ToJson()
        {
            var choiceArray = new JArray();
            foreach (var c in choices)
                choiceArray.Add(new JObject { ["text"] = c.text, ["index"] = c.index, ["target"] = c.target, ["id"] = c.id, ["once"] = c.once });
            return new JObject
            {
                ["pc"] = pc, ["vars"] = JObject.FromObject(vars), ["chosen"] = new JArray(chosen),
                ["choices"] = choiceArray, ["text"] = text, ["tags"] = new JArray(tags)
            }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public void LoadJson(string json)
        {
            var o = JObject.Parse(json);
            pc = (int)o["pc"];
            vars = (Dictionary<string, object>)SimpleJson.FromToken(o["vars"]);
            chosen = new HashSet<int>(o["chosen"].ToObject<int[]>());
            choices = new List<Choice>();
            foreach (var c in o["choices"])
                choices.Add(new Choice { text = (string)c["text"], index = (int)c["index"], target = (int)c["target"], id = (int)c["id"], once = (bool)c["once"] });
            text = (string)o["text"];
            tags = new List<string>(o["tags"].ToObject<string[]>());
        }
    }

    /// <summary>The story's global variables (in declaration order). Writes notify the story's observers.</summary>
    public class VariablesState : IEnumerable<string>
    {
        readonly Story story;
        internal VariablesState(Story story) { this.story = story; }

        /// <summary>The value (int, float or string; booleans are ints) or null when not declared.</summary>
        public object this[string variableName]
        {
            get { story.state.vars.TryGetValue(variableName, out object v); return v; }
            set
            {
                if (!GlobalVariableExistsWithName(variableName))
                    throw new ArgumentException("Cannot assign to a variable (" + variableName + ") that hasn't been declared in the story");
                story.SetVar(story.state, variableName, Normalise(value), true);
            }
        }

        public bool GlobalVariableExistsWithName(string variableName) => variableName != null && story.state.vars.ContainsKey(variableName);

        public IEnumerator<string> GetEnumerator() => new List<string>(story.state.vars.Keys).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        static object Normalise(object v)
        {
            switch (v)
            {
                case int _: case float _: case string _: return v;
                case bool b: return b ? 1 : 0;
                case double d: return (float)d;
                case long l: return (int)l;
                case short s: return (int)s;
                case byte b8: return (int)b8;
                // Lists and divert paths are rejected here too, though ink's Value.Create also
                // accepts them.
                default: throw new ArgumentException("Invalid value passed to VariableState: " + (v == null ? "null" : v.ToString()));
            }
        }
    }
}
