/*
 * Returns suggestions for the current text, limited by a count, with two nullable flags.
 */
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public delegate Collection<string> AutoCompleteHandler(string a_strActualValue, int a_ValuesMaxNumber, bool? a_matchCase, bool? a_matchSubset);
}
