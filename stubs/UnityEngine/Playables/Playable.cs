// Stand-in for UnityEngine.Playables' Playable, PlayableHandle, PlayableGraph and FrameData (Unity engine): a small node graph the director drives.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>
    /// A small graph of playables with no evaluation step. Each node sits in its graph's node list,
    /// and Playable and PlayableHandle both wrap a reference to that node, so equality is node
    /// identity and a default value is the null playable. Each node keeps parallel lists of input
    /// nodes and weights plus one output link. Connect only fills an existing empty input port and
    /// points the source's output back at the destination, and any node with no output counts as a
    /// root. SetInputCount pads both lists with null inputs and zero weights or trims them
    /// together, and AddInput adds one port before connecting into it. Destroying a node flags it,
    /// calls its behaviour's OnPlayableDestroy with any exception logged, and drops it from the
    /// list; destroying the graph does this for every node before flagging the graph.
    /// </summary>
    public enum PlayState { Paused = 0, Playing = 1 }

    /// <summary>A node of a graph: its behaviour (null for a plain playable), weighted inputs, local time.</summary>
    internal sealed class PlayableNode
    {
        internal PlayableGraph.Data graph;
        internal IPlayableBehaviour behaviour;
        internal PlayableNode output;
        internal readonly List<PlayableNode> inputs = new List<PlayableNode>();
        internal readonly List<float> weights = new List<float>();
        internal double time, duration = double.MaxValue;
        internal PlayState state = PlayState.Playing;
        internal bool destroyed;

        internal PlayableNode(PlayableGraph.Data g, IPlayableBehaviour b, int inputCount)
        {
            graph = g; behaviour = b;
            for (int i = 0; i < inputCount; i++) { inputs.Add(null); weights.Add(0f); }
            g?.nodes.Add(this);
        }
    }

    /// <summary>Opaque reference to a node of a graph.</summary>
    public struct PlayableHandle : IEquatable<PlayableHandle>
    {
        internal PlayableNode node;
        internal PlayableHandle(PlayableNode n) { node = n; }
        public static PlayableHandle Null => default;
        public bool IsValid() => node != null && !node.destroyed;
        public bool Equals(PlayableHandle other) => node == other.node;
        public override bool Equals(object obj) => obj is PlayableHandle h && Equals(h);
        public override int GetHashCode() => node == null ? 0 : node.GetHashCode();
        public static bool operator ==(PlayableHandle a, PlayableHandle b) => a.node == b.node;
        public static bool operator !=(PlayableHandle a, PlayableHandle b) => a.node != b.node;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    /// <summary>A plain playable (no behaviour); also what every playable converts to.</summary>
    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal PlayableNode node;
        internal Playable(PlayableNode n) { node = n; }

        public static Playable Null => default;

        public static Playable Create(PlayableGraph graph, int inputCount = 0) => new Playable(new PlayableNode(graph.data, null, inputCount));

        public PlayableHandle GetHandle() => new PlayableHandle(node);
        public Type GetPlayableType() => node?.behaviour == null ? typeof(Playable) : typeof(ScriptPlayable<>).MakeGenericType(node.behaviour.GetType());
        public bool Equals(Playable other) => node == other.node;
        public override bool Equals(object obj) => obj is Playable p && Equals(p);
        public override int GetHashCode() => node == null ? 0 : node.GetHashCode();
        public static bool operator ==(Playable a, Playable b) => a.node == b.node;
        public static bool operator !=(Playable a, Playable b) => a.node != b.node;
    }

    /// <summary>The node operations, for Playable and ScriptPlayable alike.</summary>
    public static class PlayableExtensions
    {
        static PlayableNode N<U>(U p) where U : struct, IPlayable => p.GetHandle().node;

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().IsValid();
        public static bool IsNull<U>(this U playable) where U : struct, IPlayable => N(playable) == null;
        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable => new PlayableGraph(N(playable)?.graph);
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => N(playable)?.inputs.Count ?? 0;
        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable => new Playable(N(playable)?.inputs[inputPort]);
        public static int GetOutputCount<U>(this U playable) where U : struct, IPlayable => N(playable) == null ? 0 : 1;
        public static Playable GetOutput<U>(this U playable, int outputPort) where U : struct, IPlayable => new Playable(N(playable)?.output);
        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable => N(playable)?.weights[inputIndex] ?? 0f;
        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n != null) n.weights[inputIndex] = weight;
        }
        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n == null) return;
            while (n.inputs.Count < value) { n.inputs.Add(null); n.weights.Add(0f); }
            if (n.inputs.Count > value) { n.inputs.RemoveRange(value, n.inputs.Count - value); n.weights.RemoveRange(value, n.weights.Count - value); }
        }
        public static bool ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex, float weight = 0f)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            bool ok = playable.GetGraph().Connect(sourcePlayable, sourceOutputIndex, playable, inputIndex);
            if (ok) playable.SetInputWeight(inputIndex, weight);
            return ok;
        }
        public static int AddInput<U, V>(this U playable, V sourcePlayable, int sourceOutputIndex, float weight = 0f)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            int index = playable.GetInputCount();
            playable.SetInputCount(index + 1);
            playable.ConnectInput(index, sourcePlayable, sourceOutputIndex, weight);
            return index;
        }
        public static double GetTime<U>(this U playable) where U : struct, IPlayable => N(playable)?.time ?? 0;
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n != null) n.time = value;
        }
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => N(playable)?.duration ?? 0;
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n != null) n.duration = value;
        }
        public static PlayState GetPlayState<U>(this U playable) where U : struct, IPlayable => N(playable)?.state ?? PlayState.Paused;
        public static void Destroy<U>(this U playable) where U : struct, IPlayable => N(playable)?.graph?.DestroyNode(N(playable));
    }

    /// <summary>What a behaviour learns about the frame being played.</summary>
    public struct FrameData
    {
        public enum EvaluationType { Evaluate = 0, Playback = 1 }
        public ulong frameId { get; internal set; }
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
        public float effectiveWeight { get; internal set; }
        public float effectiveSpeed { get; internal set; }
        public EvaluationType evaluationType { get; internal set; }
        public bool seekOccurred { get; internal set; }
        public bool timeLooped { get; internal set; }
        public bool timeHeld { get; internal set; }
        public PlayState effectivePlayState { get; internal set; }
    }

    /// <summary>A graph of playables; its resolver is the director that plays it.</summary>
    public struct PlayableGraph
    {
        internal sealed class Data
        {
            internal readonly List<PlayableNode> nodes = new List<PlayableNode>();
            internal IExposedPropertyTable resolver;
            internal string name;
            internal bool destroyed;

            internal void DestroyNode(PlayableNode n)
            {
                if (n == null || n.destroyed) return;
                n.destroyed = true;
                try { n.behaviour?.OnPlayableDestroy(new Playable(n)); }
                catch (Exception e) { Debug.LogException(e); }
                nodes.Remove(n);
            }
        }

        internal Data data;
        internal PlayableGraph(Data d) { data = d; }

        public static PlayableGraph Create() => Create(null);
        public static PlayableGraph Create(string name) => new PlayableGraph(new Data { name = name });

        public bool IsValid() => data != null && !data.destroyed;
        public string GetEditorName() => data?.name;
        public IExposedPropertyTable GetResolver() => data?.resolver;
        public void SetResolver(IExposedPropertyTable value) { if (data != null) data.resolver = value; }
        public int GetPlayableCount() => data?.nodes.Count ?? 0;
        public int GetRootPlayableCount() => data == null ? 0 : data.nodes.FindAll(n => n.output == null).Count;
        public Playable GetRootPlayable(int index) => new Playable(data?.nodes.FindAll(n => n.output == null)[index]);

        /// <summary>Connects source's output to destination's input port (which must exist and be free).</summary>
        public bool Connect<U, V>(U source, int sourceOutputPort, V destination, int destinationInputPort)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var s = source.GetHandle().node; var d = destination.GetHandle().node;
            if (s == null || d == null || destinationInputPort < 0 || destinationInputPort >= d.inputs.Count || d.inputs[destinationInputPort] != null) return false;
            d.inputs[destinationInputPort] = s;
            s.output = d;
            return true;
        }

        public void Disconnect<U>(U input, int inputPort) where U : struct, IPlayable
        {
            var d = input.GetHandle().node;
            if (d == null || d.inputs[inputPort] == null) return;
            d.inputs[inputPort].output = null;
            d.inputs[inputPort] = null;
        }

        /// <summary>Destroys every playable (OnPlayableDestroy) and the graph.</summary>
        public void Destroy()
        {
            if (data == null || data.destroyed) return;
            foreach (var n in data.nodes.ToArray()) data.DestroyNode(n);
            data.destroyed = true;
        }
    }
}
