/*
 * Saves MEF part discovery results as JSON and rebuilds catalogs from them. ToJson turns part
 * definitions taken from an AssemblyCatalog into per-assembly lists of part types and their
 * contracts. It suffixes each metadata key with '|' and the value's type name so the value can be
 * restored later. LoadJson fills a static map from such JSON, and GetComposablePartCatalog then
 * returns a PrefetchedComposablePartCatalog for an assembly found there, or a plain
 * AssemblyCatalog otherwise, so LoadJson must run first.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace System.ComponentModel.Composition.Primitives
{
	public static class ComposablePartCatalogExtensions
	{
		[DebuggerDisplay( "\\{{Assembly,nq}\\}" )]
		private sealed class AssemblyParts
		{
			public string Assembly { get; set; }
			public Part[] Parts { get; set; }
		}

		[DebuggerDisplay( "\\{{Type,nq}\\}" )]
		private sealed class Part
		{
			public string Type { get; set; }
			public Export[] Exports { get; set; }
		}

		[DebuggerDisplay( "\\{{ContractName,nq}\\}" )]
		private sealed class Export
		{
			public string ContractName { get; set; }
			public IDictionary<string, object?> Metadata { get; set; }
		}

		/// <summary>
		/// Assemblies, part types and contracts are each sorted by name. Every definition's Origin
		/// must be an AssemblyCatalog, or the cast in ExtractPartDescription throws.
		/// </summary>
		public static string ToJson( this IQueryable<ComposablePartDefinition> a_composablePartDefinitions, bool a_useFullyQualifiedNames = true )
		{
			PartExtractor extractor = new PartExtractor( a_useFullyQualifiedNames );

			return JsonSerializer.Serialize(
				a_composablePartDefinitions
					.Select( extractor.ExtractPartDescription )
					.GroupBy( d => d.assemblyName )
					.Select( e => new AssemblyParts { Assembly = e.Key, Parts = e.Select( p => p.part ).OrderBy( p => p.Type ).ToArray() } )
					.OrderBy( e => e.Assembly )
					.ToArray(),
				new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }
			);
		}

		/// <summary>
		/// Looks up the full name first and then the simple name, so JSON written with either
		/// naming setting matches.
		/// </summary>
		public static ComposablePartCatalog GetComposablePartCatalog( this Assembly a_assembly )
		{
			if ( Sm_prefetchedExports.TryGetValue( a_assembly.FullName, out Part[]? parts ) ||
			     Sm_prefetchedExports.TryGetValue( a_assembly.GetName().Name, out parts ) )
			{
				return new PrefetchedComposablePartCatalog( a_assembly, parts );
			}

			return new Hosting.AssemblyCatalog( a_assembly );
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException for an assembly name that is already loaded, so
		/// the same JSON cannot be loaded twice.
		/// </summary>
		internal static void LoadJson( this string a_exportJson )
		{
			JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			foreach ( AssemblyParts ap in JsonSerializer.Deserialize<AssemblyParts[]>( a_exportJson, options )! )
				Sm_prefetchedExports.Add( ap.Assembly, ap.Parts );
		}

		/// <summary>
		/// Written only by LoadJson and read by GetComposablePartCatalog; its keys are assembly
		/// names in whichever form the JSON used.
		/// </summary>
		private static IDictionary<string, Part[]> Sm_prefetchedExports = new Dictionary<string, Part[]>();

		private sealed class PrefetchedComposablePartCatalog : ComposablePartCatalog
		{
			public override IQueryable<ComposablePartDefinition> Parts { get; }


			/// <summary>
			/// Resolves all listed types at once, so a type name that is missing from the assembly
			/// makes the constructor throw.
			/// </summary>
			public PrefetchedComposablePartCatalog( Assembly a_assembly, Part[] a_parts )
			{
				m_assembly = a_assembly;

				Parts = a_parts
					.Select( CreatePartDefinition )
					.ToArray()
					.AsQueryable();
			}

			public override string ToString()
			{
				return "PrefetchedCatalog (Assembly=\"" + m_assembly.FullName + "\")";
			}

			/// <summary>
			/// Imports, exports and part metadata are read from the type's attributes only when MEF
			/// first asks for them.
			/// </summary>
			private ComposablePartDefinition CreatePartDefinition( Part a_part )
			{
				Type type = m_assembly.GetType( a_part.Type, true )!;
				bool isDisposalRequired = typeof( IDisposable ).IsAssignableFrom( type );

				return ReflectionModel.ReflectionModelServices.CreatePartDefinition(
					new Lazy<Type>( () => type ),
					isDisposalRequired,
					new Lazy<IEnumerable<ImportDefinition>>( () => GetImportDefinitions( type ) ),
					new Lazy<IEnumerable<ExportDefinition>>( () => GetExportDefinitions( type, a_part.Exports ) ),
					new Lazy<IDictionary<string, object?>>( () => AttributedModelServices.CreatePartDefinition( type, null ).Metadata ),
					null
				);
			}

			/// <summary>
			/// The JSON format stores only exports, so imports are read from the type's attributes.
			/// </summary>
			private static IEnumerable<ImportDefinition> GetImportDefinitions( Type a_type )
			{
				return AttributedModelServices.CreatePartDefinition( a_type, null ).ImportDefinitions;
			}

			/// <summary>
			/// The JSON decides which contracts appear. Each stored contract is matched by name
			/// against the reflected exports, a contract the type no longer exports yields nothing,
			/// and reflected contracts missing from the JSON are dropped. Each match keeps its
			/// exporting member.
			/// </summary>
			private static IEnumerable<ExportDefinition> GetExportDefinitions( Type a_type, IEnumerable<Export>? a_exports )
			{
				ExportDefinition[] reflectedExports = AttributedModelServices.CreatePartDefinition( a_type, null ).ExportDefinitions.ToArray();
				return a_exports!.SelectMany( e => reflectedExports
					.Where( d => d.ContractName == e.ContractName )
					.Select( d => ReflectionModel.ReflectionModelServices.CreateExportDefinition(
						ReflectionModel.ReflectionModelServices.GetExportingMember( d ),
						e.ContractName,
						new Lazy<IDictionary<string, object?>>( () =>
						{
							IDictionary<string, object?> metadata = GetMetadata( e );
							// If the reflected export has no type identity, the contract name that
							// GetMetadata put there remains.
							if ( d.Metadata.TryGetValue( CompositionConstants.ExportTypeIdentityMetadataName, out object? typeIdentity ) )
								metadata[CompositionConstants.ExportTypeIdentityMetadataName] = typeIdentity;
							return metadata;
						} ),
						null ) ) );
			}

			private static IDictionary<string, object?> GetMetadata( Export a_export )
			{
				// The type identity entry was dropped on export and is re-added here with the
				// contract name as its value; GetExportDefinitions puts the exporting member's own
				// type identity in its place.
				Dictionary<string, object?> metadata = a_export.Metadata
					.Select( UnformatEntry )
					.ToDictionary( e => e.Key, e => e.Value );

				metadata.Add( CompositionConstants.ExportTypeIdentityMetadataName, a_export.ContractName );

				return metadata!;
			}

			/// <summary>
			/// A stored key such as "Targets|System.String[], " followed by an assembly name splits
			/// into the key "Targets" and the type string[]. Metadata keys must therefore not
			/// contain '|'.
			/// </summary>
			private static KeyValuePair<string, object?> UnformatEntry( KeyValuePair<string, object?> a_entry )
			{
				string[] parts = a_entry.Key.Split( METADATA_KEY_TYPE_SEPARATOR );
				string key = parts[0];
				Type metadataValueType = Type.GetType( parts[1], true )!;
				object? metadataValue = UnformatValue( ( JsonElement )a_entry.Value!, metadataValueType );

				return new KeyValuePair<string, object?>( key, metadataValue );
			}

			/// <summary>
			/// Arrays are rebuilt with the recorded element type, so a_type must be an array type
			/// in that case. Strings become Type objects only when a Type is expected. Numbers are
			/// read as Int32, so a number with a fraction or outside that range makes GetInt32
			/// throw FormatException. A number becomes an enum when the recorded type is one; for
			/// example, an ApplicationComponentSource written as 2 comes back as Plugin. In ToJson
			/// output a null can only occur inside an array, because FormatKey needs a non-null
			/// value.
			/// </summary>
			private static object? UnformatValue( JsonElement a_value, Type a_type )
			{
				switch ( a_value.ValueKind )
				{
					case JsonValueKind.Array:
						Type elementType = a_type.GetElementType()!;
						Array array = Array.CreateInstance( elementType, a_value.GetArrayLength() );
						for ( int i = 0; i < array.Length; i++ )
							array.SetValue( UnformatValue( a_value[i], elementType ), i );

						return array;
					case JsonValueKind.String:
						string stringValue = a_value.GetString()!;
						if ( !typeof( Type ).IsAssignableFrom( a_type ) )
							return stringValue;

						return Type.GetType( stringValue, true );
					case JsonValueKind.Number:
						int numberValue = a_value.GetInt32();
						if ( !a_type.IsEnum )
							return numberValue;

						return Enum.ToObject( a_type, numberValue );
					case JsonValueKind.True:
						return true;
					case JsonValueKind.False:
						return false;
					case JsonValueKind.Null:
						return null;
					default:
						throw new NotImplementedException( "Jeśli poleciał ten wyjątek tzn. że dodano jakieś dotychczas nieużywane typy w metadanych i trzeba doimplementować ich obsługę." );
				}
			}

			private readonly Assembly m_assembly;
		}

		private class PartExtractor
		{
			public PartExtractor( bool a_useFullyQualifiedNames )
			{
				m_useFullyQualifiedNames = a_useFullyQualifiedNames;
			}

			/// <summary>
			/// Exports that share a contract are merged into one record holding the distinct union
			/// of their metadata, minus the type identity entry, which is matched ignoring case.
			/// Two entries with the same key and value type but different values make ToDictionary
			/// throw.
			/// </summary>
			public (string assemblyName, Part part) ExtractPartDescription( ComposablePartDefinition a_composablePartDefinition )
			{
				Hosting.AssemblyCatalog assemblyCatalog = ( Hosting.AssemblyCatalog )( ( ICompositionElement )a_composablePartDefinition ).Origin;
				return (
					GetAssemblyName( assemblyCatalog.Assembly ),
					new Part
					{
						Type = ReflectionModel.ReflectionModelServices.GetPartType( a_composablePartDefinition ).Value.FullName!,
						Exports = a_composablePartDefinition.ExportDefinitions
							.GroupBy( e => e.ContractName )
							.Select( e => new Export
							{
								ContractName = e.Key,
								Metadata = e
									.SelectMany( c => c.Metadata.Where( m => !m.Key.Equals( CompositionConstants.ExportTypeIdentityMetadataName, StringComparison.OrdinalIgnoreCase ) ) )
									.Distinct()
									.ToDictionary( FormatKey, m => FormatValue( m.Value ) )
							} )
							.OrderBy( e => e.ContractName )
							.ToArray()
					}
				);
			}

			/// <summary>
			/// For example, key "Order" with an int value gives "Order|System.Int32, " followed by
			/// the assembly name. A null value throws here, so metadata values must be non-null.
			/// </summary>
			private string FormatKey( KeyValuePair<string, object?> a_entry )
			{
				Type valueType = a_entry.Value!.GetType();
				return a_entry.Key + METADATA_KEY_TYPE_SEPARATOR + GetTypeName( valueType );
			}

			/// <summary>
			/// An int[] is not an IEnumerable&lt;object?&gt;, so value-type arrays and other values
			/// such as enums reach the serializer unchanged, and System.Text.Json writes enums as
			/// numbers.
			/// </summary>
			private object FormatValue( object? a_value )
			{
				if ( a_value is string )
					return a_value;

				if ( a_value is Type typeValue )
					return GetTypeName( typeValue );

				if ( a_value is IEnumerable<object?> collectionValue )
					return collectionValue.Select( FormatValue ).ToArray();

				return a_value!;
			}

			private string GetAssemblyName( Assembly assembly )
			{
				if ( !m_useFullyQualifiedNames )
					return assembly.GetName().Name;

				return assembly.FullName!;
			}

			/// <summary>
			/// The short form is the full type name, a comma and the assembly's simple name,
			/// without version, culture or key token.
			/// </summary>
			private string GetTypeName( Type type )
			{
				if ( !m_useFullyQualifiedNames )
					return type.FullName + ", " + type.Assembly.GetName().Name;

				return type.AssemblyQualifiedName!;
			}

			private readonly bool m_useFullyQualifiedNames;
		}

		/// <summary>
		/// Separates a metadata key from its value's type name.
		/// </summary>
		private const char METADATA_KEY_TYPE_SEPARATOR = '|';
	}
}
