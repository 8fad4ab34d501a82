using System;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	/// <summary>
	/// Presenter z komunikacji messeg ktore przesyla komunikaty do dispacera (do dziennika)
	/// </summary>
	[PlatformServiceMetadata(PlatformElementType.Service, typeof(IPresenter))]
	[ApplicationServiceExport]
	class WorkflowUserMessageLogPresenter : IPresenter
	{
		/// <summary>
		/// Every entry is written under this component name.
		/// </summary>
		private const string ShortComponentName = "Diagnostic";
		/// <summary>
		/// Each FillData only stores its value; nothing is logged until Show.
		/// </summary>
		private String m_data;
		private Exception m_exception;
		private UserMessageInfo m_userMessageInfo;

		#region IPresenter interface

		/// <summary>
		/// Okresla dane to zapisania do diagnostic
		/// </summary>
		/// <param name="a_data">informacja do zalogowania</param>
		public void FillData(string a_data)
		{
			m_data = a_data;
		}

		/// <summary>
		/// Okresla wyjatek to zapisania do dziennika dispatcher (diagnostic)
		/// </summary>
		/// <param name="a_exception">Wyjatek ktory ma zostac zapisany w dziennika dispatcher (diagnostic)</param>
		public void FillData(Exception a_exception)
		{
			m_exception = a_exception;
		}

		/// <summary>
		/// Okresla informacja ktora jest zapamietywana w logu dispatcher (diagnostic)
		/// </summary>
		/// <param name="a_userMessageInfo">Informacja do zapamietania w dzienniku dispatchera (diagnostic)</param>
		public void FillData(UserMessageInfo a_userMessageInfo)
		{
			m_userMessageInfo = a_userMessageInfo;
		}

		/// <summary>
		/// Inicjuje wyœwietlenie komunikatu
		/// </summary>
		public UserMessageResult Show()
		{
			// Empty text is skipped rather than logged as a blank entry.
			if (!string.IsNullOrEmpty(m_data))
			{
				Logger.LogInfo(ShortComponentName, m_data, null);
				// Each field is cleared after logging so a later Show does not write it twice.
				m_data = null;
			}

			if (m_exception != null)
			{
				// The exception is logged with its message as text and itself as detail.
				Logger.LogError(ShortComponentName, m_exception.Message, m_exception);
				m_exception = null;
			}

			if (m_userMessageInfo != null)
			{
				switch (m_userMessageInfo.MessageType)
				{
					case UserMessageType.Info:
						Logger.LogInfo(ShortComponentName, m_userMessageInfo.UserText, null);
						break;
					case UserMessageType.Warning:
						Logger.LogWarning(ShortComponentName, m_userMessageInfo.UserText, null);
						break;
					case UserMessageType.Error:
						Logger.LogError(ShortComponentName, m_userMessageInfo.UserText, null);
						break;
					// Unknown message types are logged as info rather than dropped.
					default:
						Logger.LogInfo(ShortComponentName, m_userMessageInfo.UserText, null);
						break;
				}
				m_userMessageInfo = null;
			}
			// Always Ok: logging gives the user no choice to report.
			return UserMessageResult.Ok;
		}

		#endregion IPresenter interface
	} // WorkflowUserMessageLogPresenter
}
