using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using JetBrains.Annotations;

namespace System.ComponentModel.Composition.Hosting
{

    public static class CompositionContainerExtensions
	{
		/// <summary>
		/// Gets the exported type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="a_container">The container.</param>
		/// <returns></returns>
		public static IEnumerable<Type> GetExportTypes<T>([NotNull] this CompositionContainer a_container)
		{
			return GetExportTypes(a_container, typeof(T));
		}

		/// <summary>
		/// Gets the exported type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="a_container">The container.</param>
		/// <returns></returns>
		public static IEnumerable<Tuple<Type,TMetadataView>> GetExportTypes<T, TMetadataView>([NotNull] this CompositionContainer a_container)
		{
			return GetExportTypes<TMetadataView>(a_container, typeof(T));
		}

		/// <summary>
		/// Gets the types that are exported from the container.
		/// </summary>
		/// <typeparam name="TMetadataView">The metadata view type for the composition container.</typeparam>
		/// <param name="a_container">The container.</param>
		/// <param name="a_type">Type of exports to retrieve.</param>
		/// <returns>Enumerable of the exports for the specified type.</returns>
		public static IEnumerable<Tuple<Type,TMetadataView>> GetExportTypes<TMetadataView>([NotNull] this CompositionContainer a_container, [NotNull] Type a_type)
		{
			// The result is deferred, so the catalog is read each time it is enumerated. A part
			// that exports the type more than once yields one tuple per matching export.
			return
			       from p in a_container.Catalog.Parts
			       from e in p.ExportDefinitions
			       where IsExportTypeIdentityMatch(e, a_type)
			       select Tuple.Create(ReflectionModelServices.GetPartType(p).Value, AttributedModelServices.GetMetadataView<TMetadataView>(e.Metadata));
		}

		/// <summary>
		/// Gets the types that are exported from the container.
		/// </summary>
		/// <param name="a_container">The container.</param>
		/// <param name="a_type">Type of exports to retrieve.</param>
		/// <returns>Enumerable of the exports for the specified type.</returns>
		public static IEnumerable<Type> GetExportTypes([NotNull] this CompositionContainer a_container, [NotNull] Type a_type)
		{
			// Each part appears at most once, because Any stops at the first matching export.
			return
			       from p in a_container.Catalog.Parts
			       where p.ExportDefinitions.Any(e => IsExportTypeIdentityMatch(e, a_type))
			       select ReflectionModelServices.GetPartType(p).Value;
		}

		/// <summary>
		/// Gets the types that are exported from the container.
		/// </summary>
		/// <typeparam name="TMetadataView">The metadata view type for the composition container.</typeparam>
		/// <param name="a_container">The container.</param>
		/// <param name="a_definition">The import definition to locate exports for.</param>
		/// <returns>Enumerable of the exports for the specified type.</returns>
		public static IEnumerable<Tuple<Type,TMetadataView>> GetExportTypes<TMetadataView>([NotNull] this CompositionContainer a_container, [NotNull] ImportDefinition a_definition)
		{
			return
			       from p in a_container.Catalog.Parts
			       from e in p.ExportDefinitions
			       where a_definition.IsConstraintSatisfiedBy(e)
			       select Tuple.Create(ReflectionModelServices.GetPartType(p).Value, AttributedModelServices.GetMetadataView<TMetadataView>(e.Metadata));
		}

		/// <summary>
		/// Gets the types that are exported from the container.
		/// </summary>
		/// <param name="a_container">The container.</param>
		/// <param name="a_definition">The import definition to locate exports for.</param>
		/// <returns>Enumerable of the exports for the specified type.</returns>
		public static IEnumerable<Type> GetExportTypes([NotNull] this CompositionContainer a_container, [NotNull] ImportDefinition a_definition)
		{
			return
			       from p in a_container.Catalog.Parts
			       where p.ExportDefinitions.Any(e => a_definition.IsConstraintSatisfiedBy(e))
			       select ReflectionModelServices.GetPartType(p).Value;
		}

		/// <summary>
		/// Determines whether the export identity matches the specified type.
		/// </summary>
		/// <param name="a_export">The export.</param>
		/// <param name="a_type">The type.</param>
		/// <returns></returns>
		private static bool IsExportTypeIdentityMatch([NotNull] ExportDefinition a_export, [NotNull] Type a_type)
		{
			// A match is decided by the ExportTypeIdentity metadata compared to the type's
			// FullName. Generic types use a different identity format, so they may not match, and
			// an export without that key never matches.
			return a_export.Metadata.ContainsKey(CompositionConstants.ExportTypeIdentityMetadataName)
			       && a_export.Metadata[CompositionConstants.ExportTypeIdentityMetadataName].Equals(a_type.FullName);
		}

		/// <summary>
		/// Gets the exports and type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="a_container">The container.</param>
		/// <returns></returns>
		public static IEnumerable<Tuple<Type,Lazy<object>>> GetExportsAndType<T>([NotNull] this CompositionContainer a_container)
		{
			return GetExportsAndType(a_container, typeof(T));
		}

		/// <summary>
		/// Gets the exports and type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="TMetadataView"></typeparam>
		/// <param name="a_container">The container.</param>
		/// <returns></returns>
		public static IEnumerable<Tuple<Type,Lazy<object>, TMetadataView>> GetExportsAndType<T, TMetadataView>([NotNull] this CompositionContainer a_container)
		{
			return GetExportsAndType<TMetadataView>(a_container, typeof(T));
		}

		public static IEnumerable<Tuple<Type,Lazy<object>, TMetadataView>> GetExportsAndType<TMetadataView>([NotNull] this CompositionContainer a_container, [NotNull] Type a_type)
		{
			return
			       from p in a_container.Catalog.Parts
			       from e in p.ExportDefinitions
			       where IsExportTypeIdentityMatch(e, a_type)
			       select Tuple.Create(ReflectionModelServices.GetPartType(p).Value, new Lazy<object>(() => p.CreatePart().GetExportedValue(e)), AttributedModelServices.GetMetadataView<TMetadataView>(e.Metadata));
		}

		public static IEnumerable<Tuple<Type,Lazy<object>>> GetExportsAndType([NotNull] this CompositionContainer a_container, [NotNull] Type a_type)
		{
			return
			       from p in a_container.Catalog.Parts
			       from e in p.ExportDefinitions
			       where IsExportTypeIdentityMatch(e, a_type)
			       select Tuple.Create(ReflectionModelServices.GetPartType(p).Value, new Lazy<object>(() => p.CreatePart().GetExportedValue(e)));
		}

		public static IEnumerable<Tuple<Type,Lazy<object>, TMetadataView>> GetExportsAndType<TMetadataView>([NotNull] this CompositionContainer a_container, [NotNull] ImportDefinition a_definition)
		{
			return
			       from p in a_container.Catalog.Parts
			       from e in p.ExportDefinitions
			       where a_definition.IsConstraintSatisfiedBy(e)
			       select Tuple.Create(ReflectionModelServices.GetPartType(p).Value, new Lazy<object>(() => p.CreatePart().GetExportedValue(e)), AttributedModelServices.GetMetadataView<TMetadataView>(e.Metadata));
		}

		public static IEnumerable<Tuple<Type,Lazy<object>>> GetExportsAndType([NotNull] this CompositionContainer a_container, [NotNull] ImportDefinition a_definition)
		{
			return
			       from p in a_container.Catalog.Parts
			       from e in p.ExportDefinitions
			       where a_definition.IsConstraintSatisfiedBy(e)
			       select Tuple.Create(ReflectionModelServices.GetPartType(p).Value, new Lazy<object>(() => p.CreatePart().GetExportedValue(e)));
		}
	}
}
