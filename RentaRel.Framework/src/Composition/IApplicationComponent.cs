using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

namespace RentaRel.Framework.Composition {
	/// <summary>
	/// Element aplikacji inicjalizowany podczas jej uruchamiania.
	/// </summary>
	[InheritedExport] 
	public interface IApplicationComponent {
		/// <summary>
		/// Inicjalizacja elementu.
		/// </summary>
		void Initialize();
		void TearDown();
	}
	
	/// <summary>
	/// ApplicationComponent który można inicjalizować asynchronicznie.
	/// </summary>
	public interface IApplicationComponentAsync : IApplicationComponent {
		/// <summary>
		/// Inicjalizacja elementu.
		/// </summary>
		void Initialize( CancellationToken a_cancellationToken );
	}
	
	/// <summary>
	/// ApplicationComponent który należy inicjalizować po inicjalizacji ApplicationComponent.
	/// </summary>
	[InheritedExport]
	public interface IApplicationComponentDelayed : IApplicationComponent {
		/// <summary>
		/// Rodzaj zadania InitializeDelayed - background lub gui thread (jeśli komponent obsługuje się okienka) - nie musi<para>
		/// <b>TRZEBA USTAWIĆ WŁAŚCIWĄ WARTOŚĆ</b></para>
		/// </summary>
		DelayedWorkType WorkType { get; }
		
		/// <summary>
		/// Runs after the plain components have initialized, on a thread pool or GUI thread chosen
		/// by WorkType. The repeated [InheritedExport] also exports implementers under this
		/// contract.
		/// </summary>
		Task InitializeDelayed( CancellationToken token );
	}
}
