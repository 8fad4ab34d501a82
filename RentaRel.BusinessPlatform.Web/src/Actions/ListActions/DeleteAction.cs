/*
 * Deletes each selected element of the configured data-structure version, committing after every
 * element. A missing element, or a failure with SQL error number 547 anywhere in its
 * inner-exception chain, becomes a user message, and processing moves on to the next element. Any
 * other exception propagates and stops the loop, leaving earlier deletions committed. A summary
 * message follows: one text for exactly one deletion, another for more, and none for zero.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class DeleteAction : ListAction<DeleteActionData>
	{
		public override SelectionMode SupportedSelectionMode
		{
			get { return SelectionMode.Multiple; }
		}

		protected override void ExecuteAction()
		{
			// Without a version the element cannot be loaded, so the action fails before touching
			// any selection.
			if (Data.Version == null || Data.Version.IsNullOrEmpty())
			{
				throw new Exception(Web.Resources.Lang.Web.AkcjaZostalaNiewlasciwieSkonfigurowana);
			}
			var errors = new List<string>();
			var deleted = 0;
			foreach (object selected in Context.SelectedElements)
			{
				if (DeleteElement(GetId(selected), errors))
				{
					deleted++;
				}
				else
				{
					// Errors are shown and cleared per element, so each failure's messages appear
					// once, right after that element.
					errors.ForEach(error => UserMessage.ShowError(error));
					errors.Clear();
				}
			}
			// Example: with three selected and two deleted, the plural message is shown; with zero
			// deleted, no info message appears.
			if (deleted == 1)
			{
				UserMessage.ShowInfo(Data.ElementDeletedMessage.GetValue(this));
			}
			else if (deleted > 1)
			{
				UserMessage.ShowInfo(Data.ElementsDeletedMessage.GetValue(this));
			}
		}

		private bool DeleteElement(int a_idToDelete, List<string> a_errors)
		{
			try
			{
				var access = RentaRel.Framework.ObjectBuilder.GetInstance<RentaRel.BusinessPlatform.DataModule.DataAccess.IDataAccess>();
				var dataElement = RentaRel.BusinessPlatform.DataModule.DmHelper.GetDataElement(Data.Version.GetValue(this).Id, a_idToDelete, null);
				if (dataElement == null)
				{
					a_errors.Add(string.Format(Web.Resources.Lang.Web.NieZnalezionoElementuOID0, a_idToDelete));
					return false;
				}
				access.Delete(dataElement);
				access.Commit();
				return true;
			}
			catch (Exception exception)
			{
				if (ExceptionHasInnerSqlExceptionWith547Number(exception))
				{
					string message = Data.ElementReferencedMessage.GetValue(this);
					a_errors.Add(message);
					return false;
				}
				throw;
			}
		}

		/// <summary>
		/// Walks down the inner-exception chain recursively and never tests the top exception
		/// itself. Example: wrapper → wrapper → SqlException numbered 547 returns true; a chain
		/// with no such SqlException returns false at its end.
		/// </summary>
		private bool ExceptionHasInnerSqlExceptionWith547Number(Exception a_exception)
		{
			if (a_exception.InnerException != null)
			{
				if (a_exception.InnerException is SqlException && ((SqlException)a_exception.InnerException).Number == 547)
				{
					return true;
				}
				return ExceptionHasInnerSqlExceptionWith547Number(a_exception.InnerException);
			}
			return false;
		}
	}
}
