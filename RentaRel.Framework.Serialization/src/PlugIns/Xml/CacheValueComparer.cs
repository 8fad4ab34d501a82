using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	/// <summary>
	/// Two wrappers count as equal when their UniqueName strings match, so the name must be
	/// distinct within a type and neither wrapper nor name may be null.
	/// </summary>
	internal class CacheValueComparer : IEqualityComparer<MemberInfoWrapper>
	{
		//Zakładamy, że kolejność wszystkich pól jest tą samą kolejnością
		//Zakładamy, że nazwa pól się nie powtarza w tym samym typie bo niby jak
		//Zatem nie powinno być problemu z porównywaniem obiektów tylko po nazwie pola
		#region IEqualityComparer<MemberInfo> Members
        
		public bool Equals(MemberInfoWrapper a_x, MemberInfoWrapper a_y)
		{
			// Ordinal, case-sensitive comparison; names differing only in case are distinct keys.
			return a_x.UniqueName.Equals(a_y.UniqueName);
		}

		public int GetHashCode(MemberInfoWrapper a_obj)
		{
			return a_obj.UniqueName.GetHashCode();
		}
		#endregion
	}
}
