namespace RentaRel.BusinessPlatform.Menu.Definitions
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using RentaRel.Framework.Formula;
	using RentaRel.BusinessPlatform.Common.DynamicValues;
	using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
	using RentaRel.BusinessPlatform.Menu.Contracts;
	using RentaRel.BusinessPlatform.Menu.Logic;

	/// <summary>
	/// The menu item definition.
	/// </summary>
	public class MenuItemDefinition : MenuDefinitionBase, IPopupArgs
	{
		/// <summary>
		/// The formula configuration.
		/// </summary>
		[NonSerialized]
		private FormulaConfiguration m_formulaConfiguration = new FormulaConfiguration();

		/// <summary>
		/// Gets or sets the value that determines whether this item is visible.
		/// </summary>
		public DynamicValue<bool> IsVisible { get; set; }

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		public DynamicValue<string> Text { get; set; }

		/// <summary>
		/// Gets or sets the tooltip.
		/// </summary>
		public DynamicValue<string> Tooltip { get; set; }

		/// <summary>
		/// The url data.
		/// </summary>
		public const string URLData = "UrlData";

		/// <summary>
		/// Gets or sets the i d.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// Gets or sets the left image.
		/// </summary>
		public string LeftImage { get; set; }

		/// <summary>
		/// Gets or sets the left image id.
		/// </summary>
		public Guid? LeftImageId { get; set; }

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		public int Width { get; set; }

		/// <summary>
		/// Gets or sets the rights.
		/// </summary>
		public List<string> Rights { get; set; }

		/// <summary>
		/// Gets or sets the url.
		/// </summary>
		public string Url { get; set; }
				
		/// <summary>
		/// Gets or sets the mode.
		/// </summary>
		public MenuItemMode Mode { get; set; }

		/// <summary>
		/// Gets or sets the java script command.
		/// </summary>
		public string JavascriptCommand { get; set; }
			   
		/// <summary>
		/// Gets or sets the URL open mode.
		/// </summary>
		public MenuOpenMode UrlOpenMode { get; set; }

		/// <summary>
		/// Gets or sets the URL data.
		/// </summary>
		public IUrlData UrlData { get; set; }

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		public FormulaConfiguration Configuration
		{
			get
			{
				// The current UrlData is stored on every read, so the returned configuration
				// always reflects the latest UrlData; the same instance is returned each time.
				this.m_formulaConfiguration.SetData(URLData, this.UrlData);
				return this.m_formulaConfiguration;
			}
		}

		#region Implementation of IPopupArgs

		/// <summary>
		/// Gets or sets the height of the window.
		/// </summary>
		/// <value>
		/// The height of the window.
		/// </value>
		public string WindowHeight { get; set; } = "600";

		/// <summary>
		/// Gets or sets the width of the window.
		/// </summary>
		/// <value>
		/// The width of the window.
		/// </value>
		public string WindowWidth { get; set; } = "800";
		/// <summary>
		/// Gets or sets the type of the popup.
		/// </summary>
		/// <value>
		/// The type of the popup.
		/// </value>
		public PopupType PopupType { get; set; }

		/// <summary>
		/// Gets or sets the name of the function called on popup open event.
		/// </summary>
		public string OpenFunction { get; set; }

		/// <summary>
		/// Gets or sets the name of the function called on popup close event.
		/// </summary>
		public string CloseFunction { get; set; }

		/// <summary>
		/// Gets or sets the name of the container.
		/// </summary>
		/// <value>
		/// The name of the container.
		/// </value>
		public string NameOfContainerToRefresh { get; set; }

		/// <summary>
		/// Gets or sets the object to refresh.
		/// </summary>
		/// <value>
		/// The object to refresh.
		/// </value>
		public ObjectsToRefresh ObjectToRefresh { get; set; }
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public DynamicValue<string> Title { get; set; } 
		#endregion
	}
}
