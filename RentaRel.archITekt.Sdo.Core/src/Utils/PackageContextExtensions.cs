/*
 * Navigates a package's block graph. It finds the SDO or output port block, follows default output
 * links rightwards to a database output, and follows default input links leftwards to the source.
 * It also reads table and column names from the source query, builds an alter script from schema
 * mismatches, and reorders map-in-place operations. Block lookups use SingleOrDefault, so two
 * blocks of the searched type throw.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using RentaRel.archITekt.Sdo.Core.Blocks;
using VTS2.Base;
using VTS2.Base.Data.Map.Operations;
using VTS2.Base.Data.Writers.Database;
using VTS2.Core.Blocks;
using VTS2.Core.Blocks.Input;
using VTS2.Core.Blocks.Output;
using VTS2.Core.Blocks.Transform;
using VTS2.Core.Blocks.Utils;
using VTS2.Core.Links;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	public static class PackageContextExtensions
	{
		/// <summary>
		/// The null-conditional chain returns null for a null context or block list.
		/// </summary>
		public static OutputPortBlock? GetOutputPortBlock(this PackageContext packageContext) =>
			packageContext?.AllPackageBlocks?.OfType<OutputPortBlock>().SingleOrDefault();

		public static SdoBlock? GetSdoBlock(this PackageContext packageContext) =>
			packageContext?.AllPackageBlocks?.OfType<SdoBlock>().SingleOrDefault();

		public static DbOutput? GetSdoToDatabaseBlock(this PackageContext packageContext)
		{
			BaseBlock? currentBlock = packageContext.GetSdoBlock();

			// Only blocks after the SDO block are tested; the walk ends with null when a port, its
			// other side or its parent is missing.
			while (currentBlock != null)
			{
				currentBlock = currentBlock.DefaultOutputPort?.OtherSidePort?.ParentObject;
				if (currentBlock is DbOutput db)
				{
					return db;
				}
			}

			return default;
		}


		public static BaseBlock? GetNextBlock(this BaseBlock currentBlock) =>
			currentBlock.DefaultOutputPort?.OtherSidePort?.ParentObject;

		public static DbInput? GetMainInput(this PackageContext packageContext)
		{
			// Falls back to the output port block when the package has no SDO block.
			var sdoBlock = (BaseBlock)packageContext.GetSdoBlock() ?? packageContext.GetOutputPortBlock();

			if (sdoBlock == null)
				return null;

			var mainInput = GoLeftMainInput(sdoBlock.DefaultInputPort);

			if (mainInput is DbInput dbInput)
				return dbInput;
			return null;
		}

		/// <summary>
		/// Recurses leftwards until it reaches a block without a default input port, which is the
		/// main input. An unlinked port on the way gives null.
		/// </summary>
		private static BaseBlock? GoLeftMainInput(LinkPort inputPort)
		{
			if (inputPort.Link == null)
				return null;

			var leftBlock = inputPort.OtherSidePort.ParentObject;
			if (leftBlock.DefaultInputPort != null)
			{
				return GoLeftMainInput(leftBlock.DefaultInputPort);
			}

			return leftBlock;
		}

		public static string GetTableNameFromQuery(this DbInput mainInput)
		{
			var q = mainInput.Query;
			// Takes the first "from" followed by letters, digits, underscores or dots, ignoring
			// case: "select * from dbo.Orders order by Id" gives "dbo.Orders". Without a match,
			// Groups[1].Value is the empty string.
			const string pattern = @"from ([\w\d_.]+)";
			var regex = new Regex(pattern, RegexOptions.IgnoreCase);

			var groups = regex.Match(q).Groups;
			return groups[1].Value;
		}

		public static string GetColumnNameFromQuery(this DbInput mainInput)
		{
			var q = mainInput.Query;
			// Dots are not matched here, so "order by t.Id" gives "t".
			const string pattern = @"order by ([\w\d_]+)";
			var regex = new Regex(pattern, RegexOptions.IgnoreCase);

			var groups = regex.Match(q).Groups;
			return groups[1].Value;
		}


		public static string GetAlterScript(this DbOutput block)
		{
			const string lineSeparator = "\r\n";

			// Produces one text block per schema mismatch from its change-script operations minus
			// index creation, joined with CRLF. Client parameters are resolved for each mismatch,
			// and the DoIt dialect is used when none resolve. A missing implementation or mismatch
			// list gives an empty string.
			var esql = block.Implementation?.SchemaMismatches?
				.Select(m => {
					var clientParams = App.Instance.NameResolver.GetClientParams(block.DataSourceName, block.Environment?.Value);
					return string.Join(
						lineSeparator,
						m
							.GetChangeScript(true, clientParams?.Dialect ?? Vision.DataAccess.ClientParams.DialectTypes.DoIt)
							.Operations
							.Where(x => x.Type != OperationType.CreateTableIndexes)
							.Select(x => x.OperationText));
				})
			   ?? new string[0];
			return string.Join(lineSeparator, esql);
		}

		public static void AddAsFirstOperation(this MapInPlaceBlock smipBlock, SimpleSchemaOperation operation)
		{
			smipBlock.MapInPlace.AddOperation(operation);
			// Moving the operation by minus its current index brings it to index 0, for example
			// from 4 by -4.
			int operationIndex = smipBlock.MapInPlace.Operations.IndexOf(operation);

			// now move operations to top
			smipBlock.MapInPlace.MoveOperations(new System.Collections.Generic.List<SimpleSchemaOperation> { operation }, -operationIndex);
		}
	}
}
