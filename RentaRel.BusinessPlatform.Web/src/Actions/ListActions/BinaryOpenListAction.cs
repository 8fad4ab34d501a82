/*
 * Opens a binary file stored on the selected element. OpenDocumentParams is built from the element
 * id, the structure version, the configured paths and a file name chosen by GetFileName. All
 * errors are shown to the user instead of propagating. An empty property in the file path gets the
 * configured no-file message, with the exception text as detail.
 */
using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.DataModule.Exceptions;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Actions.Utility;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class BinaryOpenListAction : ListAction<BinaryOpenActionData>
	{
		#region ListAction implementation

		protected override void ExecuteAction()
		{
			try
			{
				var openDocumentParams = new OpenDocumentParams
				{
					ElementID = GetId(Context.ElementId),
					StructureID = Data.DsVersion.GetValue(this).Id,
					PathBin = Data.MappedPathBin,
					PathNameFromDatabase = Data.FileName.MappedPathNameFromDatabase,
					PathNameFromUser = GetFileName(),
					Page = Context.CurrentPage
				};
				// Only the constructor is relied on to do the opening; the instance is not kept.
				new OpenDocument(openDocumentParams);
			}
			catch (EmptyPropertyInPathException exc)
			{
				UserMessage.ShowError(Data.NoFileMessage.GetValueOrDefault(this), exc.Message);
			}
			catch (Exception exc)
			{
				UserMessage.ShowError(exc.Message);
			}
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// FromUser returns the configured name and FromFormula evaluates the formula with the
		/// current configuration. Any other determination type yields an empty string.
		/// </summary>
		private string GetFileName()
		{
			switch (Data.FileName.FileNameDetermination)
			{
				case
					FileNameDeterminationTypes.FromUser:
					{
						return Data.FileName.MappedPathNameFromUser;
					}

				case
					FileNameDeterminationTypes.FromFormula:
					{
						return Data.FileName.MappedPathNameFromFormula.CalculateTypedValue(Configuration).StringValue;
					}

				default:
					return string.Empty;
			}
		}

		#endregion

	}
}
