using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls
{
	/// <summary>
	/// Collects handler assignments from the rendered controls, the toolbar buttons and sublist
	/// action panels, then emits client script linking them to update panels.
	/// </summary>
	internal class RefreshingHelper
	{
		const string Triggers = "triggers";
		readonly Dictionary<string, List<WebBaseContainer>> m_containers;
		readonly ActionDataPanel m_actionDataPanel;
		readonly List<WebBaseControl> m_renderedControls;
		readonly IEnumerable<HandlerControlAssignment> m_assignments;

		/// <param name="a_renderedControls">Wszystkie kontrolki dostępne na aktualnie renderowanym widoku obiektu</param>
		/// <param name="a_actionDataPanel"></param>
		public RefreshingHelper(List<WebBaseControl> a_renderedControls, ActionDataPanel a_actionDataPanel)
		{
			m_actionDataPanel = a_actionDataPanel;
			m_renderedControls = a_renderedControls;

			// Containers sharing a name are kept together, so one assignment name can refresh
			// every container (for example every tab) carrying it.
			m_containers = m_renderedControls
				.OfType<WebBaseContainer>() //parentem kontrolki jest WebBaseContainer (np zakładka, panel)
				.GroupBy(a_c => a_c.Name) //grupowane po nazwie - używane w przypisaniach akcji (największe znaczenie ma to dla zakładek)
				.Select(a_containersGroup => a_containersGroup)
				.ToDictionary(a_group => a_group.Key, a_group => a_group.Select(a_item => a_item).ToList());

			//akcje przypisane do toolbara
			var actionDataButtons = m_actionDataPanel.Buttons
				.Select(a_button => a_button)
				.Union(m_containers.Values //w tym samym widoku są również podgrupy, pobierane z obiektu
				                           //z nieodciętej listy - przez to kontrolki podgrupy mogą mieć przypisania
					.SelectMany(a_container => a_container)
					.OfType<WebSubListControl>()
					.Where(a_lw => a_lw.CustomListToDisplay != null)
					.SelectMany(a_lw => a_lw.CustomListToDisplay.ActionPanel.Buttons));

			//pobieranie handlerów i ich przypisań*
			m_assignments = m_renderedControls //handlery i przypisania kontrolek na zakładkach
				.Where( control => control.HandlerAssignments != null)
				.SelectMany( control => control.HandlerAssignments, 
					( control, assignment ) => new { control, assignment } )
				.Where( a => a.assignment.NameOfContainerToRefresh != null )
				.Select( a => a.assignment )
				.Union( //przypisania z danej akcji ( z toolbara )
					actionDataButtons
						.SelectMany( 
							button => button.HandlerControlAssignments,
							( button, assignment ) => new { button, assignment } )
						.Where( a => a.assignment.NameOfContainerToRefresh != null )
						.Select( a => a.assignment ) )
				.SelectMany( x => x.PopupHandler != null ? 
					new[] { x, x.PopupHandler } : new[] { x } ); //handlery popup from również są obecne
		}

		/// <summary>
		/// Generowanie javascriptu z przypisaniami
		/// z kontrolki do kontenerów które powinny się odświeżyć po zwróceniu przypisań przez lisnera
		/// </summary>
		public string GenerateTriggersTableJavaScript()
		{
			// Merges into an existing global triggers object, so several helpers on one page add
			// keys instead of replacing them. Keys are update panel client ids, values are arrays
			// of trigger ids.
			return @"$.extend(triggers=(typeof triggers==='undefined'?{}:triggers),{" +
				   string.Join(",", m_assignments
										.Where( assignment => 
											assignment.ReloadKind == ReloadKinds.Trigger
											&& !string.IsNullOrEmpty( assignment.NameOfContainerToRefresh ) )
										.GroupBy( assignment => assignment.NameOfContainerToRefresh )
										.Select( g => new { g, updatePanel = GetUpdatePanel( m_containers, g.Key ) } )
										.Select( a => new
													{
														a,
														triggers = a.g.Select(item => {
															// An explicit ControlId wins; otherwise a
															// WebBaseControl supplies ValidClientId and any
															// other control falls back to its ASP.NET ClientID.
															if (item.ControlId != null) return item.ControlId;
															var control = item.Control as WebBaseControl;
															if (control == null) return item.Control.ClientID;
															return control.ValidClientId;
														})
													} )
										.SelectMany( a => a.a.updatePanel,
													( a, up ) => new { UpdatePanel = up, Triggers = string.Join( "','", a.triggers ) } )
										.GroupBy( x => x.UpdatePanel.ClientID, x => x.Triggers )
										.Select( x => "'" +
													  x.Key +
													  "':['" +
													  string.Join( "','", x.Distinct() ) +
													  "']" ) ) +
				   "});";
		}

		/// <summary>
		/// Generowanie javascriptu z przypisaniami
		/// z kontenerów które zostana odświeżone
		/// do kontrolki która spowoduje ich odświeżenie w momencie wykonania metody po stronie serwera
		/// </summary>
		public string GenerateTriggersJavaScript()
		{
			// Inverse table of the triggers script: each trigger id maps to the update panel
			// client ids it refreshes. A repeated trigger id emits a repeated key, and the later
			// one wins in the object literal.
			return @"$.extend(_t2=(typeof _t2==='undefined'?{}:_t2),{" +
				   string.Join(",", m_assignments
										.Where( assignment => 
											assignment.ReloadKind == ReloadKinds.Trigger
											&& !string.IsNullOrEmpty( assignment.NameOfContainerToRefresh ) )
										.Select( assignment => new
																{
																	assignment, //przypisanie
																	containers = GetUpdatePanel( m_containers,
																		assignment.NameOfContainerToRefresh ).Select( up => up.ClientID )
																} )
										.Where( a => a.containers.Any() )
										.Select( a => new { a, baseControl = a.assignment.Control as WebBaseControl } )
										.Select( a => new { a, controlId = a.a.assignment.ControlId ?? a.baseControl?.ValidClientId ?? a.a.assignment.Control.ClientID } )
										.Select( a => "'" + a.controlId + "':['" + string.Join( "','", a.a.a.containers.Distinct() ) + "']" ) ) +
				   "});";
		}

		/// <summary>
		/// Oznaczenie kontrolek powodujących odświeżenie whole page.
		/// </summary>
		public void SetWholePageRefreshControls()
		{
			// Toolbar and control assignments of kind WholePage only mark their control; the "wp"
			// attribute is read on the client.
			foreach (var assignment in m_assignments
				.Where( a_assignment => a_assignment != null && a_assignment.ReloadKind == ReloadKinds.WholePage ) )
			{
				assignment.Control.Attributes["wp"] = "1";
			}
		}

		/// <summary>
		/// Pozyskanie <see cref="UpdatePanelControl"/> zawierającej podaną zawartość <see cref="WebBaseContainer"/>, do którego przypisana jest akcja.
		/// </summary>
		static IEnumerable<UpdatePanelControl> GetUpdatePanel(IDictionary<string, List<WebBaseContainer>> updatePanels, string containerNames)
		{
			// Containers without an update panel are left out, so the result may be empty even
			// when the name is found.
			var result = new List<UpdatePanelControl>();

			// A name may list several containers separated by ';', ',', ' ' or ':', and empty
			// pieces are dropped, so "tab1; tab2" yields two lookups.
			foreach (var s in containerNames.Split(new[] {';', ',', ' ', ':'}, System.StringSplitOptions.RemoveEmptyEntries))
			{
				if (updatePanels.TryGetValue(s, out var hashSet))
				{
					result.AddRange(
						hashSet.Where(x => x.ContainerUpdatePanel != null).Select(x => x.ContainerUpdatePanel)
					);
				}
				else
				{
					// An unknown name only logs a warning with the whole name string and
					// contributes no panel, so the assignment is silently skipped in the script
					// tables.
					Logger.LogWarning(FormsWeb.KontenerONazwie0NieZostalOdnaleziony, containerNames);
				}
			}
			return result;
		}
	}
}
