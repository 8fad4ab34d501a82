/*
 * Turns a domain event into a message on the current page. The event's type name, without "Event"
 * and any generic arity suffix, is the key into a resource set whose entries hold a severity and a
 * text joined by '#', and the severity picks error, warning or info.
 */
using System;
using System.Resources;
using System.Web;

using RentaRel.Framework.Web;
using RentaRel.Framework.Web.WebControls;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule
{
	/// <summary>
	/// Default handler for DDD events.
	/// Shows alert with info from resources. 
	/// </summary>
	public class DefaultUIEventHandler:DomainModelEvents.IEventHandler
	{
		/// <summary>
		/// Handle event.
		/// </summary>
		/// <param name="a_eventArgs">Event arguments</param>
		public void Handle(object a_eventArgs)
		{
			// The cast requires the current request's handler to be a BasePage.
			var currentPage = (BasePage)HttpContext.Current.Handler;

			// Every "Event" occurrence is removed, so "ItemAddedEvent`1" becomes "ItemAdded`1".
			var eventName = a_eventArgs.GetType().Name.Replace("Event", "");
			var genericTypeStart = eventName.IndexOf('`');
			if (genericTypeStart>0)
			{
				eventName = eventName.Substring(0, genericTypeStart); //Generics
			}
			var resourceManager = new ResourceManager("RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources.PolishResources", typeof(DefaultUIEventHandler).Assembly);
			var message = resourceManager.GetString(eventName);
			// Events without a resource entry produce no message.
			if (message != null)
			{
				// "ERROR#Text" splits into "ERROR" and "Text". The severity must match a
				// VALIDATOR_TYPE name case-sensitively, and text after a further '#' is dropped.
				var validatorData = message.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
				var validatorType = (VALIDATOR_TYPE)Enum.Parse(typeof(VALIDATOR_TYPE), validatorData[0]);
				var resMessage = validatorData[1];
				switch (validatorType)
				{
					case VALIDATOR_TYPE.ERROR:
						currentPage.AddErrorMessage(resMessage);
						break;
					case VALIDATOR_TYPE.WARNING:
						currentPage.AddWarningMessage(resMessage);
						break;
					case VALIDATOR_TYPE.INFORMATION:
						currentPage.AddInfoMessage(resMessage);
						break;
					default:
						throw new ArgumentOutOfRangeException("validatorType", validatorType, null);
				}
			}
		}
	}
}
