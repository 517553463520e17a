/*
 * Field-only PropertyAttribute that carries a warning message, set once in the constructor and
 * read through WarningMessage.
 */
using System;
using Gamelogic.Extensions.Internal;
using UnityEngine;

namespace Gamelogic.Extensions
{	
	[AttributeUsage(AttributeTargets.Field)]
	public class WarningIfNullAttribute : PropertyAttribute
	{
		public string WarningMessage { get; private set; }		

		public WarningIfNullAttribute(string warningMessage)
		{
			WarningMessage = warningMessage;
		}
	}
}
