/*
 * Attributes that carry a query-string key name. QueryStringMainKeyAttribute adds nothing but its
 * type, so code reading attributes can tell a main key apart from an ordinary one.
 */
using System;

namespace RentaRel.BusinessPlatform.Web.Navigation.Attributes
{
   public class QueryStringKeyAttribute : Attribute
   {
      #region Constructors

      public QueryStringKeyAttribute(string a_key)
      {
         Key = a_key;
      }

      #endregion Constructors

      #region Properties

      public string Key { get; set; }

      #endregion Properties
   }

   public class QueryStringMainKeyAttribute : QueryStringKeyAttribute
   {
      #region Constructors

      public QueryStringMainKeyAttribute(string a_key) : base(a_key) { }

      #endregion Constructors
   }
}
