/*
 * Builds piecewise-constant response curves on ResponseCurveBase by overriding its Lerp so that,
 * between two neighbouring samples, the output snaps to one of them instead of blending. The step
 * type picks the lower sample, the upper sample, or whichever side of the midpoint t falls on.
 */
using System.Collections.Generic;

namespace Gamelogic.Extensions.Algorithms
{
	public class StepResponse
	{
		public enum StepType
		{
			Left,
			Mid,
			Right
		}

		/// <summary>
		/// Makes a two-sample curve with inputs x - 1 and x and Right stepping, so Lerp between
		/// them always returns y1; for example, x = 3 puts the samples at 2 and 3.
		/// </summary>
		public static StepResponse<T> GetStep<T>(float x, T y0, T y1)
		{
			var xs = new List<float> { x - 1, x };
			var ys = new List<T> { y0, y1 };

			return new StepResponse<T>(xs, ys, StepType.Right);
		}		
	}

	public class StepResponse<T> : ResponseCurveBase<T>
	{
		private StepResponse.StepType stepStype;

		public StepResponse(IEnumerable<float> inputSamples, IEnumerable<T> outputSamples, StepResponse.StepType stepType = StepResponse.StepType.Left)
		: base(inputSamples, outputSamples)
		{			
			stepStype = stepType;			
		}

		/// <summary>
		/// Builds the same curve as the non-generic StepResponse.GetStep.
		/// </summary>
		public static StepResponse<T> GetStep(float x, T y0, T y1)
		{
			var xs = new List<float> { x - 1, x };
			var ys = new List<T> { y0, y1 };

			return new StepResponse<T>(xs, ys, StepResponse.StepType.Right);
		}

		protected override T Lerp(T outputSampleMin, T outputSampleMax, float t)
		{
			switch (stepStype)
			{
				case StepResponse.StepType.Left:
				// Any value outside the enum falls back to Left and returns the lower sample.
				default:
					return outputSampleMin;

				case StepResponse.StepType.Right:
					return outputSampleMax;

				case StepResponse.StepType.Mid:
					// The switch happens at the halfway point, and t = 0.5 already gives the upper
					// sample.
					return t < 0.5f ? outputSampleMin : outputSampleMax;
			}
		}
	}
}
