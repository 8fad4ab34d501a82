/*
 * Runs a delegate and swallows any exception it throws. The Action form returns true on success
 * and false on a null delegate or an exception. The Func form returns the delegate's result, or
 * the given default in either failure case.
 */
using System;

namespace RentaRel.Framework.Mvc.Common.Utils
{
	public static class LanguageUtils
	{
		public static bool IgnoreErrors(Action operation)
		{
			if (operation == null)
			{
				return false;
			}
			try
			{
				operation();
			}
			catch
			{
				return false;
			}
			return true;
		}

		public static T IgnoreErrors<T>(Func<T> operation, T defaultValue = default(T))
		{
			if (operation == null)
			{
				return defaultValue;
			}
			try
			{
				return operation();
			}
			catch
			{
				return defaultValue;
			}
		}
	}
}
