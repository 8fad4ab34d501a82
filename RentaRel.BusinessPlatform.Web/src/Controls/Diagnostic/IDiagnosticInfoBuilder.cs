using System;
using RentaRel.BusinessPlatform.Common.Navigation;

namespace RentaRel.BusinessPlatform.Web.Controls.Diagnostic
{
    /// <summary>
    /// Builds the diagnostic information shown for an element of one kind of navigation data.
    /// </summary>
    public interface IDiagnosticInfoBuilder<in T> where T : EventArgNavigation
    {
        bool DisplayDiagnosticInfoCondition(T a_eventArgNavigation);

        DiagnosticInfoElement GetInfo(T a_eventArgNavigation, System.Web.UI.Control a_control);

        DiagnosticInfoElement GetExceptionInfo(Exception a_exception);
    }
}
