/*
 * Assigns a configured user as the performer of the current activity in the selected element's
 * workflow. IsAllowed first applies the base checks, then reads the optional Reassign flag into
 * m_reassign and rejects the action when the current performer state conflicts with it.
 * ExecuteAction reads that field, so it depends on IsAllowed having run first. The update goes
 * through the workflow persistence service. Success shows the configured message; failure is
 * logged with instance and activity context and reported as an error.
 */
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Core.VersionServer.Predefined.System;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Variables;

using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class AssignUserOnWorkflowAction : UserOnWorkflowActionBase<AssignUserOnWorkflowActionData>
	{
		#region Public Methods
		
		public AssignUserOnWorkflowAction
			(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowServicesConfiguration a_servicesConfiguration, IUserManager a_userManager)
				: base(a_workflowInstanceInformation, a_servicesConfiguration, a_userManager)
		{
		}

		#endregion

		#region Overrided Methods

		protected override bool IsAllowed()
		{
			if (base.IsAllowed())
			{
				// Null means Reassign is not configured: the performer check below is skipped and
				// null is passed to UpdateUser.
				m_reassign = Data.Reassign.IsNullOrEmpty() ? (bool?) null : Data.Reassign.GetValue(this);  

				// Trace: reassign true with an empty current user id gives true == true, so it is
				// blocked with "not specified". Reassign false with a user already set gives false
				// == false, so it is blocked with "already specified".
				if ( m_reassign.HasValue && (string.IsNullOrEmpty(m_workflowState.GetVariables().GetUserId()) == m_reassign.Value) )
				{	// for Reassignment = true then change only empty
					// for Reassignment = false then change only previously assigned
					UserMessage.ShowWarning(Localization.Get(
						m_reassign.Value ? Loc.CurrentActivityPerformerIsNotSpecified : Loc.CurrentActivityPerformerIsAlreadySpecified));
					return false;
				}
				return true;
			}
			return false;
		}

		protected override void ExecuteAction()
		{
			var persServ = m_servicesConfiguration.PersistenceService(null, m_workflowInstance);
			var initUserId = m_userManager.GetCurrentUserInfo().ID.ToString();

			// The update is keyed by the current ticket, with the requesting user as initiator and
			// the configured user as the new performer. A false result means the update did not
			// apply, which the log text links to the process already being in another state.
			var successUpdate = persServ.UpdateUser(
				m_workflowState.GetCurrentTicket(),
				initUserId, // inicjalizator requestu
				Data.UserId.GetValue(this), 
				m_reassign);
			
            if (successUpdate)
            {   // button click success message
                UserMessage.ShowInfo(Data.Message.GetValue(this));
            }
			else
            {
                // log unsuccess
                Logger.LogError(LogComponent, Web.Resources.Lang.Web.BladPodczasWykonywaniaAkcjiPrzezUzytkownika0NaProcesie1Czynnosci2Kontekscie3ProcesBylJuzWInnymStanie,
						null, initUserId, m_workflowInstance, m_workflowState.CurrentOperation, m_workflowState.CurrentWorkerStamp);

                // button click unsuccess message
                UserMessage.ShowError(Web.Resources.Lang.Web.NieUdaloSieWykonacAkcjiProcesZwrocilNieznanyBlad, string.Empty);
            }
        }
		#endregion

		#region Private fields

		/// <summary>
		/// Set in IsAllowed and consumed in ExecuteAction; it stays null when no Reassign value is
		/// configured.
		/// </summary>
		private bool? m_reassign;
	    #endregion
	}
}
