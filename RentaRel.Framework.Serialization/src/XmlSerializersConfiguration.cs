/*
 * Holds process-wide switches that decide how serialized XML is written and read. OptimizeXml is
 * read once from the application settings on first use and chooses between compact output (plain
 * attribute names, friendly type names) and full output (attributes in the module namespace,
 * assembly-qualified type names); changing it raises ClearCache. The attribute and string helpers
 * write in the current mode, and the matching readers fall back to the other spelling so either
 * form can be read. GetType resolves a written type name through registered custom mappers first,
 * then chained name mappers, then TypeSpec when optimizing. Auto converters are kept per source
 * and target type pair.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Xml;

namespace RentaRel.Framework.Serialization {
	/// <summary>
	/// One row of the shortcut table: the assembly, the full type name and the short name that
	/// stands for it.
	/// </summary>
	public sealed class TypeShortcutDef {
		public string AssemblyName;
		public string TypeName;
		public string TypeShortcut;

		public TypeShortcutDef(string assemblyName, string typeName, string typeShortcut) {
			AssemblyName = assemblyName;
			TypeName = typeName;
			TypeShortcut = typeShortcut;
		}
	}

	public static class XmlSerializersConfiguration {
		#region private fields

		static bool Sm_init = false;
		static bool _optimizeXml = true;

		/// <summary>
		/// Pairs framework types with short names; generic types keep their arity suffix, as in
		/// Tuple`2.
		/// </summary>
		public static readonly List<TypeShortcutDef> TypeShortcuts = new List<TypeShortcutDef>
																	 {
																		 new TypeShortcutDef("mscorlib","System.Int16","Int16"),
																		 new TypeShortcutDef("mscorlib","System.Int32","Int"),
																		 new TypeShortcutDef("mscorlib","System.Int64","Int64"),
																		 new TypeShortcutDef("mscorlib","System.Single","Float"),
																		 new TypeShortcutDef("mscorlib","System.Double","Double"),
																		 new TypeShortcutDef("mscorlib","System.Decimal","Decimal"),
																		 new TypeShortcutDef("mscorlib","System.DateTime","DateTime"),
																		 new TypeShortcutDef("mscorlib","System.TimeSpan","TimeSpan"),
																		 new TypeShortcutDef("mscorlib","System.Object","Object"),
																		 new TypeShortcutDef("mscorlib","System.Tuple`2","Tuple`2"),
																		 new TypeShortcutDef("mscorlib","System.Tuple`3","Tuple`3"),
																		 new TypeShortcutDef("mscorlib","System.Char","Char"),
																		 new TypeShortcutDef("mscorlib","System.Nullable`1","Nullable"),
																		 new TypeShortcutDef("mscorlib","System.Byte","Byte"),
																		 new TypeShortcutDef("mscorlib","System.Boolean","Bool"),
																		 new TypeShortcutDef("mscorlib","System.Guid","Guid"),
																		 new TypeShortcutDef("mscorlib","System.String","String"),

																		 new TypeShortcutDef("mscorlib","System.Collections.Generic.List`1","List"),
																		 new TypeShortcutDef("mscorlib","System.Collections.Generic.Dictionary`2","Dictionary"),
																		 new TypeShortcutDef("mscorlib","System.Collections.ObjectModel.Collection`1","Collection"),
																		 new TypeShortcutDef("mscorlib","System.Collections.Generic.KeyValuePair`2","Pair"),

																		 new TypeShortcutDef("System","System.Collections.ObjectModel.ObservableCollection`1","ObservableCollection")

																	 };

		/// <summary>
		/// Applied in registration order, each one receiving the previous one's output.
		/// </summary>
		static readonly List<Func<string, string>> _additionalTypeNameMappers = new List<Func<string, string>>();
		/// <summary>
		/// Asked in order until one returns a non-null type.
		/// </summary>
		static readonly List<Func<string, Type>> _customTypeNameToTypeMappers = new List<Func<string, Type>>();
		/// <summary>
		/// Keyed by the (from, to) type pair; AddAutoConverter overwrites an existing entry for the
		/// same pair.
		/// </summary>
		static readonly Dictionary<Tuple<Type, Type>, Func<object, object>> _autoConverters = new Dictionary<Tuple<Type, Type>, Func<object, object>>();

		#endregion

		static void Init() {
			if (Sm_init) {
				return;
			}
			// The flag is set before the settings are read because assigning OptimizeXml below
			// calls Init again, and that call must return at once. A missing, unparsable or
			// unreadable setting leaves the default of true.
			Sm_init = true;
			try {
				string useShortcuts = ConfigurationManager.AppSettings["RentaRel.Framework.Serialization.OptimizeXml"];
				if (useShortcuts == null) return;
				bool value;
				if (Boolean.TryParse(useShortcuts, out value)) {
					OptimizeXml = value;
				}
			} catch {
			}
		}

		public static bool OptimizeXml {
			get {
				Init();
				return _optimizeXml;
			}
			set {
				Init();
				// Subscribers are told only when the value really changes, which includes Init
				// applying a configured false.
				if (_optimizeXml != value) {
					OnClearCache();
				}
				_optimizeXml = value;
			}
		}

		public static event Action ClearCache;

		static void OnClearCache() {
			if (ClearCache != null) {
				ClearCache();
			}
		}

		public static void WriteAttributeStringBuildInSerializer(XmlWriter writer, string attributeName, string value) {
			if (!OptimizeXml) {
				writer.WriteAttributeString(attributeName, "http://serialization.example/SerializationModule/Xml", value);
			} else {
				writer.WriteAttributeString(attributeName, value);
			}
		}

		public static string GetAttributeBuildInSerializer(XmlBufferedReader reader, string attributeName) {
			if (!OptimizeXml) {
				return reader.GetAttribute(attributeName, "http://serialization.example/SerializationModule/Xml");
			} else {
				// Even when optimizing, the namespaced form is tried first, so documents written
				// in the full mode stay readable.
				return reader.GetAttribute(attributeName, "http://serialization.example/SerializationModule/Xml")
											  ?? reader.GetAttribute(attributeName);
			}
		}

		public static void WriteAttributeString(XmlWriter writer, string attributeName, string attrNamespace, string value) {
			// With no namespace, the reserved names type and isNull are padded; for example, type
			// becomes _____type___. GetAttribute applies the same rename.
			if (OptimizeXml && string.IsNullOrEmpty(attrNamespace)) {
				if (attributeName == "type" || attributeName == "isNull") {
					attributeName = "_____" + attributeName + "___";
				}
			}
			writer.WriteAttributeString(attributeName, attrNamespace, value);
		}

		public static string GetAttribute(XmlBufferedReader reader, string attributeName, string attrNamespace) {
			string actualAttrName = attributeName;
			if (OptimizeXml && string.IsNullOrEmpty(attrNamespace)) {
				if (actualAttrName == "type" || actualAttrName == "isNull") {
					actualAttrName = "_____" + actualAttrName + "___";
				}
			}
			// Falls back to the unpadded name so attributes written without the renaming can still
			// be read.
			return reader.GetAttribute(actualAttrName, attrNamespace) ?? reader.GetAttribute(attributeName, attrNamespace);
		}

		public static void WriteString(XmlWriter writer, string str) {
			// A non-empty string made only of whitespace gets xml:space="preserve" so readers keep
			// it; when optimizing, an empty string writes no text node at all.
			if (str != "" && string.IsNullOrWhiteSpace(str)) {
				writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
			}
			if (!OptimizeXml || str != "") {
				writer.WriteString(str);
			}

		}

		public static string GetTypeName(Type type) {
			if (!OptimizeXml) {
				return type.AssemblyQualifiedName;
			}
			return Serialization.TypeSpec.GetFriendlyName(type);
		}

		/// <summary>
		/// Custom mappers return a Type directly and win. Otherwise the name passes through every
		/// additional mapper and, when optimizing, is expanded by TypeSpec to a long name. If
		/// parsing fails, the mapped name is used unchanged. Type.GetType then throws on unknown
		/// names and is case-sensitive.
		/// </summary>
		public static Type GetType(string typeName) {
			var customType = DoCustomTypeNameToTypeMap(typeName);
			if (customType != null) {
				return customType;
			}
			string mappedName = DoAdditionalTypeNameMappers(typeName);
			if (!OptimizeXml) {
				return Type.GetType(mappedName, true, false);
			} else {
				string newName = TransformTypeName(mappedName);
				if (newName == null) {
					Trace.WriteLine(string.Format("Problem z parsowaniem typu: {0} ({1})", mappedName, typeName));
					return Type.GetType(mappedName, true, false);
				} else {
					return Type.GetType(newName, true, false);
				}
			}
		}

		public static Func<object, object> GetAutoConverter(Type a_typeFrom, Type a_typeTo) {
			Func<object, object> result;
			// Returns null when no converter was registered for exactly this pair; base types and
			// interfaces are not searched.
			if (!_autoConverters.TryGetValue(Tuple.Create(a_typeFrom, a_typeTo), out result)) {
				return null;
			}
			return result;
		}

		static string TransformTypeName(string typeName) {
			try {
				var spec = Serialization.TypeSpec.Parse(typeName);
				return spec.ToLongString();
			} catch (Exception e) {
				System.Diagnostics.Trace.WriteLine("Problem z parsowaniem typu: " + e);
			}
			return null;
		}

		/// <summary>
		/// Adding a delegate that is already present moves it to the end instead of duplicating it;
		/// null is rejected.
		/// </summary>
		public static event Func<string, string> AdditionalTypeNameMappers {
			add {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				_additionalTypeNameMappers.Remove(value);
				_additionalTypeNameMappers.Add(value);
			}
			remove {
				_additionalTypeNameMappers.Remove(value);
			}
		}

		static string DoAdditionalTypeNameMappers(string typeName) {
			foreach (var mapper in _additionalTypeNameMappers) {
				typeName = mapper(typeName);
			}
			return typeName;
		}

		public static event Func<string, Type> CustomTypeNameToTypeMappers {
			add {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				_customTypeNameToTypeMappers.Remove(value);
				_customTypeNameToTypeMappers.Add(value);
			}
			remove {
				_customTypeNameToTypeMappers.Remove(value);
			}
		}

		static Type DoCustomTypeNameToTypeMap(string typeName) {
			foreach (var mapper in _customTypeNameToTypeMappers) {
				var result = mapper(typeName);
				if (result != null) {
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// The wrapper casts its object argument to TFrom, so passing an object of another type
		/// throws InvalidCastException.
		/// </summary>
		public static void AddAutoConverter<TFrom, TTo>(Func<TFrom, TTo> a_converter) {
			_autoConverters[Tuple.Create(typeof(TFrom), typeof(TTo))] = (a) => a_converter((TFrom)a);
		}
	}
}
