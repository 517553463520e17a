/*
 * Counts input blocks: setting IsInputEnabled to false adds one, and setting it to true removes
 * one but never goes below zero.
 */
using System;

namespace fenlarix.rip.ui
{
	public static class InputManager
	{
		public static bool IsInputEnabled
		{
			// Input counts as enabled only at zero blocks; for example, two false sets then one
			// true leaves 1, so input stays disabled.
			get => _blockingInput == 0;
			set
			{
				if (value)
				{
					_blockingInput--;
					_blockingInput = Math.Max(_blockingInput, 0);
				}
				else
				{
					_blockingInput++;
				}
			}
		}

		/// <summary>
		/// Drops every outstanding block at once, whoever added it.
		/// </summary>
		public static void ClearBlocks()
		{
			_blockingInput = 0;
		}

		private static int _blockingInput = 0;
	}
}
