// Stand-in for Gamelogic Extensions' response curves and generators (Gamelogic.Extensions.Algorithms).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Extensions.Algorithms
{
    /// <summary>A function from a float input to an output.</summary>
    public interface IResponseCurve<out T>
    {
        T this[float t] { get; }
        T Evaluate(float t);
    }

    /// <summary>
    /// Curve through sorted input samples: inputs outside the samples give the first or last output;
    /// between two samples the subclass's Lerp blends their outputs by the fraction of the way across.
    /// </summary>
    public abstract class ResponseCurveBase<T> : IResponseCurve<T>
    {
        protected readonly List<float> inputSamples;
        protected readonly List<T> outputSamples;

        protected ResponseCurveBase(IEnumerable<float> inputSamples, IEnumerable<T> outputSamples)
        {
            this.inputSamples = inputSamples.ToList();
            this.outputSamples = outputSamples.ToList();
            if (this.inputSamples.Count == 0 || this.inputSamples.Count != this.outputSamples.Count)
                throw new ArgumentException("Input and output samples must be non-empty and of the same count.");
        }

        public T this[float t] => Evaluate(t);

        public T Evaluate(float t)
        {
            int last = inputSamples.Count - 1;
            if (t <= inputSamples[0]) return outputSamples[0];
            if (t >= inputSamples[last]) return outputSamples[last];
            int i = 1;
            while (t > inputSamples[i]) i++;
            float x0 = inputSamples[i - 1], x1 = inputSamples[i];
            return Lerp(outputSamples[i - 1], outputSamples[i], x1 > x0 ? (t - x0) / (x1 - x0) : 1f);
        }

        protected abstract T Lerp(T outputSampleMin, T outputSampleMax, float t);
    }

    /// <summary>Endless source of values.</summary>
    public interface IGenerator<out T>
    {
        T Next();
    }

    public static class Generator
    {
        /// <summary>Generator that maps each value of source through selector.</summary>
        public static IGenerator<TResult> Select<TSource, TResult>(this IGenerator<TSource> source, Func<TSource, TResult> selector)
            => new SelectGenerator<TSource, TResult>(source, selector);

        sealed class SelectGenerator<TSource, TResult> : IGenerator<TResult>
        {
            readonly IGenerator<TSource> source;
            readonly Func<TSource, TResult> selector;
            public SelectGenerator(IGenerator<TSource> source, Func<TSource, TResult> selector) { this.source = source; this.selector = selector; }
            public TResult Next() => selector(source.Next());
        }
    }
}
