/*
 * Data-free marker attribute that its AttributeUsage restricts to methods.
 */
using System;

namespace Gamelogic.Extensions
{	
	[AttributeUsage(System.AttributeTargets.Method)]
	public class InspectorButtonAttribute : Attribute { }
}
