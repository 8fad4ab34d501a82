/*
 * Writes C# source text line by line to a TextWriter and prefixes each line with indentation for
 * the current nesting depth. Begin methods write a header, open a brace and raise the depth, and
 * the matching End methods lower it and close the brace, so calls must be paired for the output to
 * nest correctly. Every public method returns the writer, so a whole file can be emitted in one
 * chained expression. Helper methods build declarations from token lists: they drop null or empty
 * tokens, trim the rest and join them with spaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
    internal class CsWriter
    {
        private readonly TextWriter _target;
        private readonly string _tab;
        /// <summary>
        /// Nesting level; each level writes _tab once at the start of an indented line.
        /// </summary>
        private int _depth;

        /// <summary>
        /// The target is stored as given; this class never flushes or disposes it.
        /// </summary>
        public CsWriter(TextWriter target, string tab = "   ")
        {
            _target = target;
            _tab = tab;
        }

        public CsWriter(StringBuilder target, string tab = "   ") : this(new StringWriter(target), tab)
        {
        }

        public CsWriter Using(string @using)
        {
            return WriteLine($@"using {@using};");
        }

        public CsWriter BeginNamespace(string ns)
        {
            return WriteLine($@"namespace {ns}").BeginBlock();
        }

        public CsWriter EndNamespace()
        {
            return EndBlock();
        }

        public CsWriter BeginInterface(string name, TypeFlags flags = TypeFlags.None)
        {
            return WriteTokens("public", flags.HasFlag(TypeFlags.Partial) ? "partial" : null, "interface", name).BeginBlock();
        }

        /// <summary>
        /// Emits three lines: the declaration at the current depth, then the true and false
        /// branches one level deeper, with the depth restored afterwards. At depth 0,
        /// ("int","X","f","1","2") gives "public int X =&gt; f", "   ? 1" and "   : 2;".
        /// </summary>
        public CsWriter WriteTernaryGetProperty(string type, string name, string condition, string trueStatement,
            string falseStatement)
        {
            return WriteTokens("public", type, name, "=>", condition)
                .Ascend()
                .WriteTokens("?", trueStatement)
                .WriteTokens(":", falseStatement + ";")
                .Descend();
        }

        /// <summary>
        /// With a statement this writes an expression body, otherwise an auto getter; passing only
        /// Override leaves out "public".
        /// </summary>
        public CsWriter WriteGetOnlyProperty(string type, string name, string statement = null,
            TypeFlags flags = TypeFlags.Public)
        {
            string[] tokens =
            {
                flags.HasFlag(TypeFlags.Public) ? "public" : null,
                flags.HasFlag(TypeFlags.Override) ? "override" : null,
                type,
                name
            };

            string property = string.Join(" ", tokens.Where(i => i != null));

            return WriteLine(statement != null ? $"{property} => {statement};" : $"{property} {{ get; }}");
        }

        /// <summary>
        /// An explicit interface member takes no access modifier, so none is written.
        /// </summary>
        public CsWriter WriteExplicitGetOnlyProperty(string interfaceName, string type, string name, string statement)
        {
            return WriteTokensTerminate(type, interfaceName + "." + name, "=>", statement);
        }

        /// <summary>
        /// Modifiers are written in the fixed order public, private, static, and each appears only
        /// if its flag is set.
        /// </summary>
        public CsWriter WriteExpressionMethod(string type, string name, TypeFlags flags = TypeFlags.Public,
            string args = null, string expression = null)
        {
            return WriteTokensTerminate(
                flags.HasFlag(TypeFlags.Public) ? "public" : null,
                flags.HasFlag(TypeFlags.Private) ? "private" : null,
                flags.HasFlag(TypeFlags.Static) ? "static" : null,
                type,
                $"{name}({args})",
                "=>",
                expression);
        }


        public CsWriter WriteAutoProperty(string type, string name)
        {
            return WriteLine($"public {type} {name} {{ get; set; }}");
        }

        /// <summary>
        /// The field is always private. The " = " prefix is trimmed with the other tokens, so
        /// ("int","_x",Static,"5") gives "private static int _x = 5;".
        /// </summary>
        public CsWriter WriteField(string type, string name, TypeFlags flags = TypeFlags.None, string value = null)
        {
            return WriteTokensTerminate(
                "private",
                flags.HasFlag(TypeFlags.Static) ? "static" : null,
                flags.HasFlag(TypeFlags.Readonly) ? "readonly" : null,
                type, name, value != null ? " = " + value : null);
        }

        public CsWriter EndInterface()
        {
            return EndBlock();
        }

        public CsWriter WriteGuid(string name, Guid value)
        {
            return WriteLine($@"public static readonly Guid {name} = Guid.Parse(""{value}"");");
        }

        /// <summary>
        /// Writes the indentation and the attribute, e.g. "[Key(1, 2)]", but no line end, so the
        /// next output continues on the same line.
        /// </summary>
        public CsWriter WriteAttributeDecoration(string attribute, params string[] args)
        {
            return BeginLine()
                .Write("[" + attribute)
                .Write(args.Length > 0 ? "(" + string.Join(", ", args) + ")" : null)
                .Write("]");
        }

        /// <summary>
        /// If both baseCallArgs and thisCallArgs are given, both initializers are appended; any
        /// flags without Public produce a private constructor.
        /// </summary>
        public CsWriter BeginContructor(string className, IEnumerable<string> args = null,
            TypeFlags flags = TypeFlags.Public,
            string baseCallArgs = null, string thisCallArgs = null)
        {
            string formatted = args != null ? string.Join(", ", args) : null;

            return WriteTokens(
                flags.HasFlag(TypeFlags.Public) ? "public" : "private",
                className + "(" + formatted + ")",
                baseCallArgs != null ? " : base(" + baseCallArgs + ")" : null,
                thisCallArgs != null ? " : this(" + thisCallArgs + ")" : null
            ).BeginBlock();
        }

        /// <summary>
        /// Opens the collection initializer of a private static readonly dictionary field; entries
        /// follow and EndDictionary closes it.
        /// </summary>
        public CsWriter BeginDictionary(string field, string keyType, string valueType)
        {
            return WriteTokens("private", "static", "readonly", $"IReadOnlyDictionary<{keyType}, {valueType}>", field,
                "=", $"new Dictionary<{keyType}, {valueType}>").BeginBlock();
        }

        public CsWriter WriteDictionaryEntry(string key, string value)
        {
            return WriteTokens($"[{key}]", "=", value + ",");
        }

        /// <summary>
        /// The initializer ends a field declaration, so the closing brace needs a semicolon.
        /// </summary>
        public CsWriter EndDictionary()
        {
            return Descend().WriteLine("};");
        }

        /// <summary>
        /// SecurityElement.Escape escapes XML special characters; a null or empty summary writes
        /// nothing.
        /// </summary>
        public CsWriter WriteSummary(string summary)
        {
            if (!string.IsNullOrEmpty(summary)) WriteLine($"///<summary>{SecurityElement.Escape(summary)}</summary>");

            return this;
        }

        /// <summary>
        /// Opens two blocks, the property and its getter, which EndGetOnlyProperty closes together.
        /// </summary>
        public CsWriter BeginGetOnlyProperty(string type, string name, TypeFlags flags = TypeFlags.None)
        {
            return WriteTokens("public", flags.HasFlag(TypeFlags.Override) ? "override" : null, type, name)
                .BeginBlock()
                .WriteLine("get")
                .BeginBlock();
        }

        public CsWriter EndGetOnlyProperty()
        {
            return EndBlock().EndBlock();
        }

        public CsWriter EndConstructor()
        {
            return EndBlock();
        }

        public CsWriter BeginUsing(string expression)
        {
            return WriteLine("using(" + expression + ")").BeginBlock();
        }

        public CsWriter EndUsing()
        {
            return EndBlock();
        }

        private CsWriter BeginBlock()
        {
            return WriteLine("{").Ascend();
        }

        private CsWriter EndBlock()
        {
            return Descend().WriteLine("}");
        }

        public CsWriter BeginClass(string name, params string[] interfaces)
        {
            return BeginClass(name, TypeFlags.None, interfaces);
        }


        public CsWriter BeginClass(string name, TypeFlags flags, params string[] interfaces)
        {
            string formattedInterfaces = interfaces.Length > 0 ? " : " + string.Join(", ", interfaces) : string.Empty;

            return WriteTokens("public", flags.HasFlag(TypeFlags.Partial) ? "partial" : null, "class", name,
                formattedInterfaces).BeginBlock();
        }

        /// <summary>
        /// A semicolon is appended only when the code lacks one.
        /// </summary>
        public CsWriter WriteInstruction(string code)
        {
            return WriteLine(code.EndsWith(";") ? code : code + ";");
        }


        public CsWriter Write(Action<CsWriter> code)
        {
            code(this);
            return this;
        }

        /// <summary>
        /// Emits an if without braces, with its single instruction indented one level.
        /// </summary>
        public CsWriter WriteIf(string condition, string instruction)
        {
            return WriteLine("if(" + condition + ")").Ascend().WriteInstruction(instruction).Descend();
        }

        /// <summary>
        /// A single statement is written verbatim as the expression body, so it must carry its own
        /// semicolon; zero or several statements go unchanged into a get block.
        /// </summary>
        public CsWriter WriteGetter(string type, string name, params string[] statements)
        {
            if (statements.Length == 1) return WriteLine($@"public {type} {name} => {statements[0]}");

            WriteLine($@"public {type} {name}").BeginBlock().WriteLine("get").BeginBlock();

            foreach (var statement in statements) WriteLine(statement);

            return EndBlock().EndBlock();
        }

        public CsWriter EndClass()
        {
            return EndBlock();
        }

        public CsWriter NewLine()
        {
            _target.WriteLine();
            return this;
        }

        public CsWriter Ascend()
        {
            _depth++;
            return this;
        }

        public CsWriter Descend()
        {
            // Clamped at zero, so surplus calls never make the depth negative.
            if (_depth > 0) _depth--;

            return this;
        }

        /// <summary>
        /// Splitting on \n and trimming \r accepts both LF and CRLF text; each line gets the
        /// current indentation on top of its own, and empty lines stay blank.
        /// </summary>
        public CsWriter ImportLines(string lines)
        {
            foreach (var line in lines.Split('\n'))
            {
                WriteLine(line.TrimEnd('\r'));
            }

            return this;
        }

        private CsWriter WriteTokens(params string[] tokens)
        {
            var nonEmpty = tokens.Where(i => !string.IsNullOrEmpty(i)).Select(i => i.Trim());

            return WriteLine(string.Join(" ", nonEmpty));
        }

        private CsWriter WriteTokensTerminate(params string[] tokens)
        {
            var nonEmpty = tokens.Where(i => !string.IsNullOrEmpty(i)).Select(i => i.Trim());

            return WriteLine($"{string.Join(" ", nonEmpty)};");
        }

        private CsWriter WriteLine(string text)
        {
            // Blank lines get no indentation.
            if (string.IsNullOrEmpty(text))
            {
                _target.WriteLine();
                return this;
            }

            for (var i = 0; i < _depth; i++) _target.Write(_tab);
            _target.Write(text);

            _target.WriteLine();

            return this;
        }

        private CsWriter Write(string text)
        {
            if (text != null) _target.Write(text);

            return this;
        }

        /// <summary>
        /// Writes only the indentation, without a line end, so Write can build the rest of the
        /// line.
        /// </summary>
        private CsWriter BeginLine()
        {
            for (var i = 0; i < _depth; i++) _target.Write(_tab);

            return this;
        }
    }
}
