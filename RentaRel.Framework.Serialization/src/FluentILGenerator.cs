/*
 * Wraps an ILGenerator so that Emit and MarkLabel return the wrapper and calls can be chained;
 * each call forwards its arguments unchanged to the wrapped generator, so IL appears in exactly
 * the order the calls are made. DeclareLocal and DefineLabel return the generator's own
 * LocalBuilder and Label values, which are later passed back into the Emit overloads and belong to
 * that one generator.
 */
namespace RentaRel.Framework.Serialization
{
    using System;
    using System.Reflection;
    using System.Reflection.Emit;

    /// <summary>
    /// A wrapper around ILGenerator that returns itself rather than void from Emit calls.
    /// </summary>
    /// <remarks>
    /// returns itself rather than void to simplify call syntax (avoids {} when stacking multiple calls)
    /// i.e. FluentILGenerator.Emit(a).Emit(b)  
    /// </remarks>
    public sealed class FluentILGenerator
    {
        /// <summary>
        /// The one generator every call forwards to; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private readonly ILGenerator m_gen;

        public FluentILGenerator(ILGenerator a_gen)
        {
            m_gen = a_gen;
        }

        /// <summary>
        /// Each Emit overload calls the ILGenerator.Emit overload for the same operand type, so the
        /// operand is encoded just as ILGenerator would; the opcode must fit that operand, such as
        /// Ldc_I4 with an int or Ldstr with a string.
        /// </summary>
        public FluentILGenerator Emit(OpCode a_code)
        {
            m_gen.Emit(a_code);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, byte a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, ConstructorInfo a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, double a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, FieldInfo a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, short a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, int a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, long a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, Label a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        /// <summary>
        /// A label array is the operand form used by the Switch opcode, one target per case value.
        /// </summary>
        public FluentILGenerator Emit(OpCode a_code, Label[] a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, LocalBuilder a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, MethodInfo a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, sbyte a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, SignatureHelper a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, float a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, string a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        public FluentILGenerator Emit(OpCode a_code, Type a_arg)
        {
            m_gen.Emit(a_code, a_arg);
            return this;
        }

        /// <summary>
        /// A label may be branched to before it is marked; EmitIf and EmitWhile in the extensions
        /// emit branches to labels they mark later.
        /// </summary>
        public FluentILGenerator MarkLabel(Label a_label)
        {
            m_gen.MarkLabel(a_label);
            return this;
        }

        /// <summary>
        /// Same as DeclareLocal(typeof(T)); each call adds a new local slot to the method body.
        /// </summary>
        public LocalBuilder DeclareLocal<T>()
        {
            return m_gen.DeclareLocal(typeof(T));
        }

        public LocalBuilder DeclareLocal(Type a_type)
        {
            return m_gen.DeclareLocal(a_type);
        }

        public Label DefineLabel()
        {
            return m_gen.DefineLabel();
        }
	}
}
