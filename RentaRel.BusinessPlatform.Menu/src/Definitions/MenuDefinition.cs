namespace RentaRel.BusinessPlatform.Menu.Definitions
{
	using VTS2.Base.Expression;
	using System.Linq;
	using System.Xml.Serialization;
	using RentaRel.VersionServer;
	using RentaRel.archITekt.Core.Integrity;
	using RentaRel.BusinessPlatform.Common;
	using RentaRel.BusinessPlatform.Common.Integration;
	using RentaRel.BusinessPlatform.Common.DynamicValues;
	using RentaRel.BusinessPlatform.Common.Expression;
	using RentaRel.BusinessPlatform.Menu.Contracts;
	using RentaRel.BusinessPlatform.Menu.Resources.Lang;

	/// <summary>
	/// The menu definition.
	/// </summary>
	public class MenuDefinition : MenuDefinitionBase, IExpressionGroupOwner, IValueExpressionFiller
	{
		/// <summary>
		/// Gets or sets the default start page.
		/// </summary>
		public IUrlData DefaultStartPage { get; set; }

		/// <summary>
		/// Gets or sets the retriever that allows dynamically create start page. If this value is not specified the DefaultStartPage is used.
		/// </summary>
		public StartPageRetriever StartPageRetriever { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [hide empty urls].
		/// </summary>
		/// <value><c>true</c> if [hide empty urls]; otherwise, <c>false</c>.</value>
		public bool HideEmptyUrls { get; set; }

		/// <summary>
		/// Gets or sets the orientation.
		/// </summary>
		public MenuOrientation Orientation { get; set; }

		/// <summary>
		/// Checks this menu definition.
		/// </summary>
		/// <param name="a_Context">The context.</param>
		/// <returns>Integrity check</returns>
		public override IntegrityCheck Check(IntegrityContext a_Context)
		{
			var integrity = base.Check(a_Context);

			integrity = this.Validate(integrity);

			// only one default menu is allowed
			var versions = DefaultMenu.GetAll();
			// Counts default menus over the whole version server, not just this definition, so
			// this error can appear on any menu once two defaults exist.
			if (versions.Count > 1)
			{
				// The message lists each default menu as Name(Id) so the duplicates can be
				// located.
				integrity.Add(new IntegrityCheckItem(
					string.Format(Menu.MoreThanOneDefaultMenuIsDefinedInTheVersionServer0,
						string.Join(", ", versions.Select(x => string.Format("{0}({1})", x.Name, x.Id)))),
					IntegrityCheckStatus.Error));
			}
			return integrity;
		}

		/// <summary>
		/// Gets the mapping host.
		/// </summary>
		[XmlIgnore]
		public CommonMappingHost MappingHost
		{
			get { return CommonMappingHost.I; }
		}

		#region ExpressionGroup handling
		/// <summary>
		/// The expression group
		/// </summary>
		private ExpressionGroup _expressionGroup;

		/// <summary>
		/// Gets the expression group.
		/// </summary>
		public ExpressionGroup GetExpressionGroup()
		{
			// The expression group is created on first use and reused for this definition.
			return this._expressionGroup ?? (this._expressionGroup = MappingHost.GetExpressionGroupWithCommonFunctionsAndDataTrees());
		}

		/// <summary>
		/// Creates the value expression.
		/// </summary>
		public ValueExpression CreateValueExpression()
		{
			return GetExpressionGroup().CreateExpression();
		}

		/// <summary>
		/// Fills the value expression.
		/// </summary>
		/// <param name="a_fillValueExpressionArgs">The fill value expression args.</param>
		public ValueExpression FillValueExpression(FillValueExpressionArgs a_fillValueExpressionArgs)
		{
			// The arguments are not used; every call returns a fresh expression from the shared
			// group.
			return CreateValueExpression();
		}

		#endregion
	}
}
