/*
 * Adds a LINQ-style Select to response curves. The returned curve wraps the source and applies the
 * selector lazily on every indexer or Evaluate call, so no mapped values are precomputed.
 */
using System;
using UnityEngine;

namespace Gamelogic.Extensions.Algorithms
{
	/// <summary>
	/// Extension methods for response curves
	/// </summary>
	public static class ResponseCurve
	{
		public static IResponseCurve<TResult> Select<TSource, TResult>(this IResponseCurve<TSource> source,
		                                                               Func<TSource, TResult> selector)
		{
			return new SelectResponse<TSource, TResult>(source, selector);
		}

		/// <summary>
		/// Holds no samples of its own; it keeps the source curve and selector by reference and
		/// samples the source on each read.
		/// </summary>
		private class SelectResponse<TSource, TResult> : IResponseCurve<TResult>
		{
			private readonly IResponseCurve<TSource> source;
			private readonly Func<TSource, TResult> selector;

			public SelectResponse(IResponseCurve<TSource> source, Func<TSource, TResult> selector)
			{
				this.source = source;
				this.selector = selector;
			}

			public TResult this[float input]
			{
				get
				{
					return selector(source[input]);
				}
			}

			public TResult Evaluate(float t)
			{
				return selector(source.Evaluate(t));
			}
		}	
	}
}
