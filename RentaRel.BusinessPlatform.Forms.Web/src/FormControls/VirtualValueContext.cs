/*
 * Adapts a WebSubFormControl into a formula and dynamic-value context by forwarding the subform's
 * DynamicContext and its parent container's FormulaConfiguration.
 */
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
  public class VirtualValueContext : IFormulaValueContext, IDynamicValueContext
  {
    private WebSubFormControl m_subForm;

    public DynamicContext DynamicContext => this.m_subForm.DynamicContext;

    public FormulaConfiguration Configuration => this.m_subForm.ParentContainer.Configuration;

    public VirtualValueContext(WebSubFormControl a_subForm) => this.m_subForm = a_subForm;
  }
}
