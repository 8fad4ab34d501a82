/*
 * Flattens an attribute type, whose concrete subclass decides its kind, into a transfer object
 * with one boolean flag per kind plus that kind's limits. The constructor tests the subclass with
 * as and is casts. For int and decimal types Min and Max hold value bounds, and for strings they
 * hold length bounds alongside Pattern. Only the five flags and ChoiceValues are data members.
 */
using System.Runtime.Serialization;
using Attribute.DomainModel;

namespace Attribute.ServiceLayer.DataTransfer
{
    [DataContract]
    public class AttributeTypeDT
    {
        public string Description { get; protected set; }

        public int Id { get; protected set; }

        public string TypeName { get; protected set; }

        [DataMember]
        public bool IsInt { get; protected set; }

        [DataMember]
        public bool IsDecimal { get; protected set; }

        [DataMember]
        public bool IsString { get; protected set; }

        [DataMember]
        public bool IsBool { get; protected set; }

        [DataMember]
        public bool IsChoice { get; protected set; }        

        /// <summary>
        /// Holds a boxed bound whose type depends on the kind, and stays null when the type matches
        /// none of the int, decimal or string subclasses.
        /// </summary>
        public object Min { get; protected set; }

        public object Max { get; protected set; }

        public string Pattern { get; protected set; }

        [DataMember]
        public string ChoiceValues { get; protected set; }        

        public AttributeTypeDT(AttributeType a_type)
        {
            // A null type leaves all flags false and every value null.
            if (a_type != null)
            {                
                this.Description = a_type.Description;
                this.Id = a_type.Id;
                this.TypeName = a_type.TypeName;
                // Each kind is tested separately rather than in an else chain. For a string type
                // with MinLength 1 and MaxLength 50, IsString is set, Min is 1, Max is 50 and
                // Pattern is copied.
                IntAttributeType l_itype = a_type as IntAttributeType;
                if (l_itype != null)
                {
                    this.IsInt = true;                    
                    this.Min = l_itype.MinValue;
                    this.Max = l_itype.MaxValue;                    
                }
                ChoiceAttributeType l_ctype = a_type as ChoiceAttributeType;
                if (l_ctype != null)
                {
                    this.IsChoice = true;                    
                    this.ChoiceValues = l_ctype.ChoiceValues;
                }
                // Bool types carry no limits, so only the flag is set.
                this.IsBool = a_type is BoolAttributeType;
                DecimalAttributeType l_dtype = a_type as DecimalAttributeType;
                if (l_dtype != null)
                {
                    this.IsDecimal = true;                    
                    this.Min = l_dtype.MinValue;
                    this.Max = l_dtype.MaxValue;                    
                }
                StringAttributeType l_stype = a_type as StringAttributeType;
                if (l_stype != null)
                {
                    this.IsString = true;                    
                    this.Min = l_stype.MinLength;
                    this.Max = l_stype.MaxLength;
                    this.Pattern = l_stype.Pattern;
                }                                                        
            }                
        }
    }
}
