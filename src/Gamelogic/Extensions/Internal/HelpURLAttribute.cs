/*
 * Class-only attribute whose constructor accepts a help string but stores nothing from it.
 */
using System;

namespace Gamelogic.Extensions.Internal
{
	[Version(2,4,0)]
	[AttributeUsage(AttributeTargets.Class)]
	public class HelpURLAttribute : Attribute
	{
		public HelpURLAttribute(string help) { }
	}
}
