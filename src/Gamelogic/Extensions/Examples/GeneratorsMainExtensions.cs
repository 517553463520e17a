/*
 * Turns a generator of any values into one that produces each value's ToString text.
 */
using Gamelogic.Extensions.Algorithms;

namespace Gamelogic.Extensions.Examples
{
	public static class GeneratorsMainExtensions
	{
		public static IGenerator<string> ElementsToString<T>(this IGenerator<T> source)
		{
			return source.Select(x => x.ToString());
		}
	}
}
