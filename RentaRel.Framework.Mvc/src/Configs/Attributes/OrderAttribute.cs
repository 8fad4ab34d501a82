/*
 * Class-level attribute carrying an integer run order. The field starts at 1, but the only public
 * constructor always sets it explicitly.
 */
using System;

namespace RentaRel.Framework.Mvc.Configs.Attributes
{
	[AttributeUsage(AttributeTargets.Class)]
	public class OrderAttribute : System.Attribute
	{
		private int order = 1;

		public int RunOrder
		{
			get => order;
			set => order = value;
		}

		private OrderAttribute()
		{
		}

		public OrderAttribute(int order)
		{
			RunOrder = order;
		}
	}
}
