/*
 * Unit type with a Guid Id, a name and a symbol, all set by the three-argument constructor; the
 * parameterless one leaves them at their defaults.
 */
using System;

namespace Vip.DomainModel.Hierarchy
{
    public class UnitType
    {
        public virtual Guid Id { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual string Symbol { get; protected set; }

        public UnitType()
        { }

        public UnitType(Guid a_id, string a_name, string a_symbol)
        {
            Id = a_id;
            Name = a_name;
            Symbol = a_symbol;
        }

    }
}
