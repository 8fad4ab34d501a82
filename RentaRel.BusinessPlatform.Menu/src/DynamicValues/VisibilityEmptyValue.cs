namespace RentaRel.BusinessPlatform.Menu.DynamicValues
{
	using System.Collections;
	using System;
	using RentaRel.Framework;
	using RentaRel.Framework.ComponentModel.LocalizedAttributes;
	using RentaRel.BusinessPlatform.Common.DynamicValues;
	using RentaRel.BusinessPlatform.Menu.Resources.Lang;

	/// <summary>
	/// The visibility empty value.
	/// </summary>
	[Serializable]
	public sealed class VisibilityEmptyValue : EmptyValue<bool>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VisibilityEmptyValue"/> class.
		/// </summary>
		public VisibilityEmptyValue()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VisibilityEmptyValue"/> class.
		/// </summary>
		/// <param name="a_dParams">
		/// The params.
		/// </param>
		public VisibilityEmptyValue(IDictionary a_dParams)
			: base(a_dParams)
		{
		}

		#region Overrides of EmptyValue<bool>
		/// <summary>
		/// Gets the value - always true.
		/// </summary>
		/// <param name="a_context">The context.</param>
		/// <returns>
		/// The value.
		/// </returns>
		protected override bool GetValueInternal(IDynamicValueContext a_context)
		{
			// The empty visibility value means the item is shown to everyone.
			return true;
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			return Menu.WidoczneDlaWszystkich;
		}

		#region Overrides of Object

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// true if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="obj">The object to compare with the current object. </param>
		public override bool Equals(Object obj)
		{
			// All instances are interchangeable, so any two compare equal regardless of
			// parameters.
			return obj is VisibilityEmptyValue;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// A constant hash keeps equal instances hashing alike, as Equals requires.
			return 0;
		}

		#endregion 
		#endregion
	}
}
