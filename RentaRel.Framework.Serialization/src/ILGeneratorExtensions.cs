/*
 * Emits common IL fragments through a FluentILGenerator: typed constants and default values, array
 * element and field loads, XmlWriter and XmlReader calls, and structured control flow such as if,
 * and, not, while, and array or enumerator loops. Value helpers push their result or consume
 * operands the caller has already pushed. Control-flow helpers take Action callbacks that emit
 * code inline at the point they are invoked, so a condition callback must push exactly one value
 * and a body callback must leave the stack as it found it. The loop helpers are built from EmitIf
 * and EmitWhile and expect the array or enumerator on the stack when called.
 */
namespace RentaRel.Framework.Serialization
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
	using System.Reflection.Emit;

    using RentaRel.Framework.Serialization.Serialization;

    public static class ILGeneratorExtensions
    {
        /// <summary>
        /// Emits a new string array of the given length into a fresh local, then stores each
        /// literal at its index; the stack is left unchanged and the local is returned so later
        /// code can load it. For ("a", "b") that is Newarr of length 2 followed by two Ldloc,
        /// index, Ldstr, Stelem_Ref sequences. Each call declares its own local.
        /// </summary>
        public static LocalBuilder EmitLoadStringArray(this FluentILGenerator a_gen, params string[] a_array)
        {
            var array = a_gen.DeclareLocal(typeof(string[]));
            a_gen.Emit(OpCodes.Ldc_I4, a_array.Length)
                .Emit(OpCodes.Newarr, typeof(string))
                .Emit(OpCodes.Stloc, array);

            for (int i = 0; i < a_array.Length; i++)
            {
                a_gen.Emit(OpCodes.Ldloc, array)
                    .Emit(OpCodes.Ldc_I4, i)
                    .Emit(OpCodes.Ldstr, a_array[i])
                    .Emit(OpCodes.Stelem_Ref);
            }

            return array;
        }

        /// <summary>
        /// The sequence is enumerated once, into an array, before any IL is emitted.
        /// </summary>
        public static LocalBuilder EmitLoadStringArray(this FluentILGenerator a_gen, IEnumerable<string> a_strings)
        {
            return EmitLoadStringArray(a_gen, a_strings.ToArray());
        }


        /// <summary>
        /// Ldtoken pushes the runtime type handle and the call turns it into the Type object,
        /// leaving one reference on the stack.
        /// </summary>
        public static FluentILGenerator EmitLoadType(this FluentILGenerator a_gen, Type a_type)
        {
            // typeof(a_type)
            a_gen.Emit(OpCodes.Ldtoken, a_type)
                .Emit(OpCodes.Call, CommonMethods.Type_GetTypeFromHandle);
            return a_gen;
        }

        /// <summary>
        /// Expects the array and then the index on the stack and replaces both with the element.
        /// Structs, including enums since they are not primitive, are loaded by taking the element
        /// address with Ldelema and copying the value with Ldobj; primitives and reference types
        /// use Ldelem with the type token.
        /// </summary>
        public static FluentILGenerator EmitLoadElement(this FluentILGenerator a_gen, Type a_type)
        {
            // see: ILGeneratorExtensions.EmitLoadField for a similar destructuring
            if (!a_type.IsPrimitive && a_type.IsValueType)
            {
                a_gen.Emit(OpCodes.Ldelema, a_type);
                a_gen.Emit(OpCodes.Ldobj, a_type);
            }
            else
            {
                a_gen.Emit(OpCodes.Ldelem, a_type);
            }
            return a_gen;
        }

        /// <summary>
        /// Emits instance-field loads, so the stack must hold the owning object or its address; the
        /// same split as EmitLoadElement sends structs through Ldflda plus Ldobj and everything
        /// else through Ldfld.
        /// </summary>
        public static FluentILGenerator EmitLoadField(this FluentILGenerator a_gen, System.Reflection.FieldInfo a_fieldInfo)
        {
            var type = a_fieldInfo.FieldType;
            if (!type.IsPrimitive && type.IsValueType)
            {
                a_gen.Emit(OpCodes.Ldflda, a_fieldInfo);
                a_gen.Emit(OpCodes.Ldobj, type);
            }
            else
            {
                a_gen.Emit(OpCodes.Ldfld, a_fieldInfo);
            }
            return a_gen;
        }

        public static FluentILGenerator EmitLoadDefaultStruct(this FluentILGenerator a_gen, Type a_type)
        {
            // This replicates behavior of the default(T) expression for a struct
            // There are ways to do this according to the IL specification, however
            // there is no direct emit way to accomplish them
            LocalBuilder temp = a_gen.DeclareLocal(a_type);
            // Initobj needs the address of the storage, so the fresh local is loaded by address,
            // zeroed in place and then pushed by value; each call adds one more local.
            a_gen.Emit(OpCodes.Ldloca_S, temp);
            a_gen.Emit(OpCodes.Initobj, a_type);
            a_gen.Emit(OpCodes.Ldloc, temp);
            return a_gen;
        }

        /// <summary>
        /// Int32 zero covers bool, char and the smaller integer types; only double, float, long and
        /// ulong need their own constant width.
        /// </summary>
        public static FluentILGenerator EmitLoadDefaultPrimitive(this FluentILGenerator a_gen, Type a_type)
        {
            // This replicates behavior of the default(T) expression for a primitive
            // There are ways to do this according to the IL specification, however
            // there is no direct emit way to accomplish them
            if (a_type == typeof(double))
                a_gen.Emit(OpCodes.Ldc_R8, (double)0);
            else if (a_type == typeof(float))
                a_gen.Emit(OpCodes.Ldc_R4, (float)0);
            else if (a_type == typeof(long) || a_type == typeof(ulong))
                a_gen.Emit(OpCodes.Ldc_I8, (long)0);
            else
                a_gen.Emit(OpCodes.Ldc_I4, 0);
            return a_gen;
        }

        /// <summary>
        /// The two branches expect different operands: Stobj takes an address and a value, so for a
        /// struct the caller must first push the element address, for example with Ldelema, while
        /// Stelem takes the array, the index and the value.
        /// </summary>
        public static FluentILGenerator EmitSetElement(this FluentILGenerator a_gen, Type a_type)
        {
            if (!a_type.IsPrimitive && a_type.IsValueType)
                a_gen.Emit(OpCodes.Stobj, a_type);
            else
                a_gen.Emit(OpCodes.Stelem, a_type);
            return a_gen;
        }

        /// <summary>
        /// The attribute name isNull and value true are fixed literals, matched on the reading side
        /// by EmitGetNullAttribute.
        /// </summary>
        public static FluentILGenerator EmitWriteNullAttribute(this FluentILGenerator a_gen, LocalBuilder a_writer)
        {
            // SerializerConfiguration.WriteAttributeStringBuildInSerializer(a_writer, "isNull", "true");
            a_gen.Emit(OpCodes.Ldloc, a_writer)
                .Emit(OpCodes.Ldstr, "isNull")
                .Emit(OpCodes.Ldstr, "true")
                .Emit(OpCodes.Call, CommonMethods.SerializerConfiguration_WriteAttributeStringBuildInSerializer);
            return a_gen;
        }

        /// <summary>
        /// The name goes through the encode call before the write, so characters not allowed in an
        /// XML name are escaped; EmitGetElementName reverses this with the decode call.
        /// </summary>
        public static FluentILGenerator EmitWriteStartElement(this FluentILGenerator a_gen, LocalBuilder a_writer, string a_name, string a_nameSpace)
        {
            // a_writer.WriteStartElement(a_name)
            a_gen.Emit(OpCodes.Ldloc, a_writer)
                .Emit(OpCodes.Ldstr, a_name)
                .Emit(OpCodes.Call, CommonMethods.XmlConvert_EncodeLocalName);
            // A null or empty namespace selects the one-argument overload; otherwise the namespace
            // is pushed after the encoded name as the second argument.
            if (!string.IsNullOrEmpty(a_nameSpace))
            {
                a_gen.Emit(OpCodes.Ldstr, a_nameSpace)
                    .Emit(OpCodes.Callvirt, CommonMethods.XmlWriter_WriteStartElementWithNamespace);
            }
            else 
            {
                a_gen.Emit(OpCodes.Callvirt, CommonMethods.XmlWriter_WriteStartElement);
            }
            return a_gen;
        }

        public static FluentILGenerator EmitWriteEndElement(this FluentILGenerator a_gen, LocalBuilder a_writer)
        {
            // a_writer.WriteEndElement();
            a_gen.Emit(OpCodes.Ldloc, a_writer)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlWriter_WriteEndElement);
            return a_gen;
        }

        public static FluentILGenerator EmitWriteEmptyString(this FluentILGenerator a_gen, LocalBuilder a_writer)
        {
            // write.WriteString(String.Empty);
            a_gen.Emit(OpCodes.Ldloc, a_writer)
                .Emit(OpCodes.Ldstr, String.Empty)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlWriter_WriteString);
            return a_gen;
        }

        public static FluentILGenerator EmitWriteCommaString(this FluentILGenerator a_gen, LocalBuilder a_writer)
        {
            // write.WriteString(",");
            a_gen.Emit(OpCodes.Ldloc, a_writer)
                .Emit(OpCodes.Ldstr, ",")
                .Emit(OpCodes.Callvirt, CommonMethods.XmlWriter_WriteString);
            return a_gen;
        }

        public static FluentILGenerator EmitGetElementName(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.Name
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlReader_NameGetter)
                .Emit(OpCodes.Call, CommonMethods.XmlConvert_DecodeName);
            return a_gen;
        }

        public static FluentILGenerator EmitReturn(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.Return();
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlReader_Return);
            return a_gen;
        }

        public static FluentILGenerator EmitReadStartElement(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.ReadStartElement();
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlReader_ReadStartElement);
            return a_gen;
        }

        public static FluentILGenerator EmitReadStringElement(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.ReadString();
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlReader_ReadString);
            return a_gen;
        }

        public static FluentILGenerator EmitReadEndElement(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.ReadEndElement();
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlReader_ReadEndElement);
            return a_gen;
        }

        /// <summary>
        /// The reader local must fit the XmlBufferedReader parameter of the helper, which is looked
        /// up by name and exact parameter types each time this fragment is emitted.
        /// </summary>
        public static FluentILGenerator EmitGetAttribute(this FluentILGenerator a_gen, LocalBuilder a_reader, string a_attributeName, string a_attributeNamespace)
        {
            // XmlSerializersConfiguration.GetAttribute(a_reader, attributeName, attributeNS);
            a_gen.Emit(OpCodes.Ldloc, a_reader);
            a_gen.Emit(OpCodes.Ldstr, a_attributeName);
            // A null namespace is pushed as a null reference with Ldnull rather than as a string
            // literal.
            if (a_attributeNamespace == null)
                a_gen.Emit(OpCodes.Ldnull);
            else
                a_gen.Emit(OpCodes.Ldstr, a_attributeNamespace);
            a_gen.Emit(OpCodes.Call, typeof(XmlSerializersConfiguration).GetStaticMethod("GetAttribute", new[] { typeof(XmlBufferedReader), typeof(string), typeof(string) }));
            return a_gen;
        }

        public static FluentILGenerator EmitSkip(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.Skip();
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Call, CommonMethods.XmlReader_Skip);
            return a_gen;
        }

        public static FluentILGenerator EmitReadOuterXml(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.ReadOuterXml();
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Call, CommonMethods.XmlReader_ReadOuterXml);
            return a_gen;
        }

        public static FluentILGenerator EmitGetNullAttribute(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // SerializerConfiguration.GetAttributeBuildInSerializer(a_reader, "isNull");
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Ldstr, "isNull")
                .Emit(OpCodes.Call, CommonMethods.SerializerConfiguration_GetAttributeBuildInSerializer);
            return a_gen;
        }

        public static FluentILGenerator EmitIsStartElement(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // XmlReader.IsStartElement(a_reader);
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Call, CommonMethods.XmlReader_IsStartElement);
            return a_gen;
        }

        public static FluentILGenerator EmitIsEmptyElement(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.IsEmptyElement
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlReader_IsEmptyElementGetter);
            return a_gen;
        }

        /// <summary>
        /// Ceq compares the node type with the Element value and pushes 1 or 0, which can serve
        /// directly as the condition of EmitIf, EmitWhile or EmitWhileNot.
        /// </summary>
        public static FluentILGenerator EmitIsXmlElement(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.NodeType == XmlNodeType.Element
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlReader_NodeTypeGetter)
                .Emit(OpCodes.Ldc_I4, (int)System.Xml.XmlNodeType.Element)
                .Emit(OpCodes.Ceq);
            return a_gen;
        }

        public static FluentILGenerator EmitIsXmlEndElement(this FluentILGenerator a_gen, LocalBuilder a_reader)
        {
            // a_reader.NodeType == XmlNodeType.EndElement
            a_gen.Emit(OpCodes.Ldloc, a_reader)
                .Emit(OpCodes.Callvirt, CommonMethods.XmlReader_NodeTypeGetter)
                .Emit(OpCodes.Ldc_I4, (int)System.Xml.XmlNodeType.EndElement)
                .Emit(OpCodes.Ceq);
            return a_gen;
        }

        /// <summary>
        /// The method comes from CommonMethods.Console_WriteLine for typeof(T); the value to print
        /// must already be on the stack.
        /// </summary>
        public static FluentILGenerator EmitConsoleWriteLine<T>(this FluentILGenerator a_gen)
        {
            // Console.WriteLine(string);
            a_gen.Emit(OpCodes.Call, CommonMethods.Console_WriteLine.Invoke(typeof(T)));
            return a_gen;
        }

        public static FluentILGenerator EmitConsoleWrite<T>(this FluentILGenerator a_gen)
        {
            // Console.Write(string);
            a_gen.Emit(OpCodes.Call, CommonMethods.Console_Write.Invoke(typeof(T)));
            return a_gen;
        }

        /// <summary>
        /// Short-circuit and: each callback must push one value; a zero after the left one jumps
        /// straight to push0, so the right callback's code never runs in that case. Both paths end
        /// with exactly one 1 or 0 on the stack, e.g. left 1 and right 0 takes the second Brfalse
        /// and yields 0.
        /// </summary>
        public static FluentILGenerator EmitAnd(this FluentILGenerator a_gen, Action a_left, Action a_right)
        {
            var finish = a_gen.DefineLabel();
            var push0 = a_gen.DefineLabel();

            a_left();   // left
            a_gen.Emit(OpCodes.Brfalse, push0);

            a_right();   // right
            a_gen.Emit(OpCodes.Brfalse, push0)
                .Emit(OpCodes.Ldc_I4_1)
                .Emit(OpCodes.Br, finish)
                .MarkLabel(push0)
                .Emit(OpCodes.Ldc_I4_0)
                .MarkLabel(finish);
            return a_gen;
        }

        /// <summary>
        /// With a null callback the operand must already be on the stack. Ceq against 0 maps 0 to 1
        /// and any non-zero value to 0, so a true other than 1 is also normalized.
        /// </summary>
        public static FluentILGenerator EmitNot(this FluentILGenerator a_gen, Action a_boolAction)
        {
            if (a_boolAction != null)
                a_boolAction();
            a_gen.Emit(OpCodes.Ldc_I4_0)
                .Emit(OpCodes.Ceq);
            return a_gen;
        }

        /// <summary>
        /// Add on an int local wraps around on overflow instead of throwing.
        /// </summary>
        public static FluentILGenerator EmitIncrement(this FluentILGenerator a_gen, LocalBuilder a_index)
        {
            a_gen.Emit(OpCodes.Ldloc, a_index)
                .Emit(OpCodes.Ldc_I4_1)
                .Emit(OpCodes.Add)
                .Emit(OpCodes.Stloc, a_index);
            return a_gen;
        }

        /// <summary>
        /// Brfalse treats zero and null alike, so the test may push an int, a bool or an object
        /// reference, as EmitIterateArray does with the array. The success and failure callbacks
        /// must leave the same stack depth, because both paths meet at finish.
        /// </summary>
        public static FluentILGenerator EmitIf(this FluentILGenerator a_gen, Action a_test, Action a_success, Action a_failure = null)
        {
            // emit condition (IL puts the result on the stack)
            var finish = a_gen.DefineLabel();
            var @else = a_gen.DefineLabel();

            a_test();
            a_gen.Emit(OpCodes.Brfalse, @else);  // test returns true or false, if false jump to else

            // emit success
            if (a_success != null)
                a_success();
            a_gen.Emit(OpCodes.Br, finish)

                // emit fail
                .MarkLabel(@else);
            if (a_failure != null)
                a_failure();

            // done
            a_gen.MarkLabel(finish);

            return a_gen;
        }

        /// <summary>
        /// Expects the array on the stack and stores it into a new local; a null array skips the
        /// loop entirely because the array reference itself is the EmitIf test. Otherwise the index
        /// runs from 0 while it is less than the length, so a three-element array runs the body for
        /// 0, 1 and 2 and stops when Clt on 3 and 3 pushes 0.
        /// </summary>
        public static FluentILGenerator EmitIterateArray(this FluentILGenerator a_gen, Type a_elementType, Action a_beforeIterate, Action a_iteration)
        {
            var array = a_gen.DeclareLocal(a_elementType.MakeArrayType());

            a_gen.Emit(OpCodes.Stloc, array).EmitIf(() => a_gen.Emit(OpCodes.Ldloc, array), () =>
            {
                var currentIndex = a_gen.DeclareLocal(typeof(int));
                a_gen.Emit(OpCodes.Ldc_I4_0)
                    .Emit(OpCodes.Stloc, currentIndex);

                var endIndex = a_gen.DeclareLocal(typeof(int));

                // Ldlen yields a native unsigned int, which Conv_I4 turns into the int local; the
                // length is read once, before the loop starts.
                a_gen.Emit(OpCodes.Ldloc, array)
                    .Emit(OpCodes.Ldlen)
                    .Emit(OpCodes.Conv_I4)
                    .Emit(OpCodes.Stloc, endIndex)
                    .EmitWhile(
                    () => a_gen.Emit(OpCodes.Ldloc, currentIndex)
                        .Emit(OpCodes.Ldloc, endIndex)
                        .Emit(OpCodes.Clt),
                    () =>
                    {
                        // This runs before the element is pushed, so anything it leaves on the
                        // stack sits beneath the element that a_iteration must consume.
                        if (a_beforeIterate != null)
                            a_beforeIterate();

                        a_gen.Emit(OpCodes.Ldloc, array)
                            .Emit(OpCodes.Ldloc, currentIndex);
                        a_gen.EmitLoadElement(a_elementType);

                        // action on element at currentIndex in array
                        a_iteration();

                        a_gen.EmitIncrement(currentIndex);
                    });
            }, null);
            return a_gen;
        }

        /// <summary>
        /// The condition label is marked before the condition code, so the test is re-evaluated
        /// before every pass and a false first test runs the body zero times. The body must leave
        /// the stack balanced, since the back branch returns to the same point.
        /// </summary>
        public static FluentILGenerator EmitWhile(this FluentILGenerator a_gen, Action a_condition, Action a_iteration)
        {
            var finish = a_gen.DefineLabel();
            var condition = a_gen.DefineLabel();

            a_gen.MarkLabel(condition);
            {
                // condition (IL puts the result on the stack)
                a_condition();
            }
            a_gen.Emit(OpCodes.Brfalse, finish);
            a_iteration();
            a_gen.Emit(OpCodes.Br, condition);
            a_gen.MarkLabel(finish);
            return a_gen;
        }

		/// <summary>
		/// Same shape as EmitWhile but leaves on Brtrue, so the body repeats while the condition is
		/// zero or null; with EmitIsXmlEndElement as the condition, for example, it repeats until
		/// the reader is on an end element.
		/// </summary>
		public static FluentILGenerator EmitWhileNot(this FluentILGenerator a_gen, Action a_condition, Action a_iteration)
		{
			var finish = a_gen.DefineLabel();
			var condition = a_gen.DefineLabel();
			
			a_gen.MarkLabel(condition);
			{
				// condition (IL puts the result on the stack)
				a_condition();
			}

			a_gen.Emit(OpCodes.Brtrue, finish);
			a_iteration();
			a_gen.Emit(OpCodes.Br, condition);
			a_gen.MarkLabel(finish);
			return a_gen;
		}

        /// <summary>
        /// The stack must already hold an enumerator, not the collection, since it is stored
        /// directly into the enumerator local and MoveNext is called on it. A null element type
        /// falls back to object and a null collection type to IList before the generic check.
        /// </summary>
        public static FluentILGenerator EmitIterate(this FluentILGenerator a_gen, Type a_collectionType, Type a_elementType, Action a_beforeIterate, Action a_iteration)
        {
            a_elementType = a_elementType ?? typeof(object);
            a_collectionType = a_collectionType ?? typeof(IList);

            bool isGenericCollection = Utility.IsGenericCollection(a_collectionType);
            var move_next_method = CommonMethods.IEnumerator_MoveNext;
            // The same MoveNext method serves both kinds, while Current is taken from the generic
            // getter built for the element type only when the collection is generic, and from the
            // non-generic getter otherwise.
            var current_method = isGenericCollection
                ? CommonMethods.IEnumeratorGeneric_CurrentGetter.Invoke(a_elementType)
                : CommonMethods.IEnumerator_CurrentGetter;

            var enumerator = a_gen.DeclareLocal(isGenericCollection
                ? typeof(IEnumerator<>).MakeGenericType(a_elementType)
                : typeof(IEnumerator));
            a_gen.Emit(OpCodes.Stloc, enumerator)
                .EmitWhile(
                () => a_gen.Emit(OpCodes.Ldloc, enumerator)
                    .Emit(OpCodes.Callvirt, move_next_method),
                () =>
                {
                    if (a_beforeIterate != null)
                        a_beforeIterate();

                    a_gen.Emit(OpCodes.Ldloc, enumerator)
                        .Emit(OpCodes.Callvirt, current_method);

                    // action on element of enumerator
                    a_iteration();
                });
            return a_gen;
        }
    }
}
