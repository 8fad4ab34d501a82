using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.Web.DynamicValues;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
	/// <summary>
	/// Container dla komórek i wierszy tabeli
	/// </summary>
	public class RowTemplateContainer : Control, INamingContainer
	{
    /// <summary>
    /// Numer wiersza
    /// </summary>
    public int RowIndex { get; }

    /// <summary>
    /// Czy wiersz powinien być ukryty czy widoczny.
    /// </summary>
    public bool ShouldBeExpressed => m_bShouldBeExpressed;

    private bool m_bShouldBeExpressed;

		/// <summary>
		/// Ilość komórek w header'rze
		/// </summary>
		public int HeaderCellCount { get; set; }

		/// <summary>
		/// Ilość komórek w footer'rze
		/// </summary>
		public int FooterCellCount { get; set; }

    /// <summary>
    /// Przechowuje informację jaki rozmiar mają dodatkowe komórki lub pusta wartość obliczona na podstawie ilości komórek filtra.
    /// </summary>
    public Unit AdditionalCellsSize { get; set; } = Unit.Empty;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_nZeroBasedRowIndex">Numer wiersza (licząc od zera)</param>
		public RowTemplateContainer( int a_nZeroBasedRowIndex, bool a_bShouldBeExpressed  )
		{
      // RowIndex is one-based, while the constructor argument is zero-based.
      RowIndex = a_nZeroBasedRowIndex + 1;
      m_bShouldBeExpressed = a_bShouldBeExpressed;
		}

    /// <summary>
    /// Instantiuje template1 dla wiersza. Stary layout.
    /// </summary>
    public void InstantiateDefaultStartTemplate()
    {
      // When the row should not be expressed, it is rendered hidden with display: none rather than
      // left out.
      Controls.Add( new LiteralControl( string.Format( "<tr style=\"width: 100% {0}\">", m_bShouldBeExpressed ? "" : "; display: none" ) ) );
    }

    /// <summary>
    /// Instantiuje template2 dla wiersza. Stary layout.
    /// </summary>
    public void InstantiateDefaultEndTemplate()
    {
      // This closes the row opened by InstantiateDefaultStartTemplate, so the two calls must be
      // paired.
      Controls.Add( new LiteralControl( "</tr>" ) );
    }
  }
}
