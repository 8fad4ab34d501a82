namespace RentaRel.BusinessPlatform.Menu.Definitions
{
	using System.Collections.ObjectModel;
	using RentaRel.archITekt.Core.Integrity;

	/// <summary>
	/// The menu definition base.
	/// </summary>
	public class MenuDefinitionBase : IIntegrity
	{
		#region Implementation of IIntegrity

		/// <summary>
		/// Checks the specified context
		/// </summary>
		/// <param name="a_context">
		/// The a_context.
		/// </param>
		/// <returns>
		///     <see cref="IntegrityCheck"/>.
		/// </returns>
		public virtual IntegrityCheck Check(IntegrityContext a_context)
		{
			// The base check reports nothing; derived definitions add their own items.
			return new IntegrityCheck();
		}
		#endregion

		/// <summary>
		/// Gets or sets the items.
		/// </summary>
		public Collection<MenuItemDefinition> Items { get; set; } = new Collection<MenuItemDefinition>();

	}
}
