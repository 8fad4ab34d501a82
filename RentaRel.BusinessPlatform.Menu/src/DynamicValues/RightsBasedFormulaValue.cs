namespace RentaRel.BusinessPlatform.Menu.DynamicValues
{
	using System;
	using System.Collections;
	using System.Xml.Serialization;
	using RentaRel.Framework;
	using RentaRel.VersionServer;
	using RentaRel.Framework.Formula;
	using RentaRel.Framework.Formula.Impl.ReturnType;
	using RentaRel.Framework.ComponentModel.LocalizedAttributes;
	using RentaRel.BusinessPlatform.Common.DynamicValues;
	using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
	using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
	using RentaRel.BusinessPlatform.Lists.ControlDefinition;
	using RentaRel.BusinessPlatform.Menu.Contracts;
	using RentaRel.BusinessPlatform.Menu.Resources.Lang;
	using RentaRel.BusinessPlatform.Rights.Contracts;
	using RentaRel.BusinessPlatform.Rights.Impl.Formula;

	/// <summary>
	/// The right dynamic value.
	/// </summary>
	[Serializable]
	[LocalizedDisplayName("NaPodstawieUprawnienia", typeof(Menu))]
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.StringConverter))]
	public class RightsBasedFormulaValue : FormulaValue<bool, BoolReturnType>
	{
		/// <summary>
		/// The _formula.
		/// </summary>
		[NonSerialized]
		private FormulaNode<BoolReturnType> _formula;

		/// <summary>
		/// Initializes a new instance of the <see cref="RightsBasedFormulaValue"/> class.
		/// </summary>
		/// <param name="hParams">
		/// The params.
		/// </param>
		public RightsBasedFormulaValue(IDictionary hParams)
			: base(hParams)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RightsBasedFormulaValue"/> class.
		/// </summary>
		public RightsBasedFormulaValue()
		{
		}

		/// <summary>
		/// The url data.
		/// </summary>
		private const string UrlData = "UrlData";

		/// <summary>
		/// Gets or sets the formula.
		/// </summary>
		/// <value>The formula.</value>
		[System.ComponentModel.Browsable(false)]
		[XmlIgnore]
		public override FormulaNode<BoolReturnType> Formula
		{
			get
			{
				return this._formula;
			}

			// The setter ignores assignments; the formula is only ever produced by PrepareFormula.
			set
			{
			}
		}

		#region Overrides of FormulaValue<bool,BoolReturnType>

		/// <summary>
		/// The get value.
		/// </summary>
		/// <param name="a_context">The context.</param>
		/// <returns>True or false</returns>
		/// <exception cref="Exception">Configuration is not setted</exception>
		protected override bool GetValueInternal(IDynamicValueContext a_context)
		{
			// The cast may yield null; PrepareFormula then throws because it cannot read a
			// configuration.
			var context = a_context as IFormulaValueContext;

			// The formula is built lazily on first evaluation, so the base evaluation must come
			// after this call or it would see a null formula.
			this.PrepareFormula(context);

			return base.GetValueInternal(a_context);
		}

		/// <summary>
		/// Returns always false
		/// </summary>
		/// <returns>False</returns>
		public override bool IsNullOrEmpty()
		{
			return false;
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			return Menu.NaPodstawieUprawnienia;
		} 

		#endregion

		#region Methods

		/// <summary>
		/// The prepare formula.
		/// </summary>
		/// <param name="formulaContext">
		/// The formula context.
		/// </param>
		private void PrepareFormula(IFormulaValueContext formulaContext)
		{
			// The built formula is cached, so later changes to the configuration's UrlData have no
			// effect on this instance.
			if (this._formula == null)
			{
				if (formulaContext?.Configuration == null)
				{
					throw new Exception(Menu.KonfiguracjaFormulyNieZostalaUstawiona);
				}

				VersionId rigth;
				// Url data that carries its own right is used directly, without loading a list or
				// form from the version server.
				if (formulaContext.Configuration.GetData(UrlData) is IRightsConfigurableUrlData switalData)
				{
					rigth = switalData.Right;
				}
				else
				{
					var vs = ObjectBuilder.GetInstance<IVersionServerService>();
					var urlData = formulaContext.Configuration.GetData(UrlData) as IRightsBasedUrlData;
					if (urlData == null)
					{
						throw new Exception(
							string.Format(Menu.KonfiguracjaFormulyNieZawieraWymaganegoElementu0, UrlData));
					}
					var configuration = new FormulaConfiguration();

					IRightsConfigurable rightsConfigurable;
					// Only list and form url data are resolved here; any other IRightsBasedUrlData
					// type throws NotSupportedException.
					if (urlData is RentaRel.BusinessPlatform.Menu.UrlData.ListUrlData)
					{
						rightsConfigurable = vs.GetValidContent<ListDefinition>(urlData.RightsConfigurableVersionId);
					}
					else if (urlData is RentaRel.BusinessPlatform.Menu.UrlData.FormUrlData)
					{
						// For forms, the configuration is filled with the form's common values
						// before the right is evaluated, so the right formula can use them.
						var form = vs.GetValidContent<IMainForm>(urlData.RightsConfigurableVersionId);
						ObjectBuilder.GetInstance<IFormulaConfigurationFiller>()
							.FillFormulaConfigurationWithCommonValues(form, configuration);
						rightsConfigurable = form;
					}
					else
					{
						throw new NotSupportedException(
							string.Format(Menu.KonfiguracjaFormulyZawieraNieobslugiwanyTypElementu0, UrlData));
					}

					var fac = new FormulaValueContext(configuration);
					// A target with no right yields a null right, which is still wrapped and
					// converted below.
					rigth = rightsConfigurable.Right == null ? null : rightsConfigurable.Right.GetValue(fac);
				}

				var rightFormulaVariable = new RightFormulaVariable(rigth);

				// The right is wrapped in a variable node under a right-to-bool converter, making
				// this value's result the converted right.
				var r2B = new Right2BoolConverter();
				r2B.AddChild(rightFormulaVariable);
				this._formula = r2B;
			}
		} 

		#endregion
	}
}
