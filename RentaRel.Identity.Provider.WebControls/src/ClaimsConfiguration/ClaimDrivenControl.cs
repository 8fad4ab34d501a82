/*
 * Base for controls whose ConstraintApplications property is driven by claims. Each instance
 * builds a modifier control and adds it as a child. During init, after the base init, it registers
 * its own client ID and that property's name with the modifier, using an empty expression of the
 * claim-app-list restriction type.
 */
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration
{
	public abstract class ClaimDrivenControl : ScriptedMessageControl
	{
		protected ClaimDrivenModifierControl ClaimDrivenModifier { get; set; }

		public int[] ConstraintApplications { get; set; }

		protected ClaimDrivenControl()
		{
			ClaimDrivenModifier = new ClaimDrivenModifierControl();
		}

		protected override void CreateChildControls()
		{
			Controls.Add(ClaimDrivenModifier);
		}

		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);
			ClaimDrivenModifier.AddControlToModify(this.ClientID, nameof(ConstraintApplications), new ClaimsDrivenModifierExpression("", ExpressionType.ClaimAppListRestriction));
		}
	}
}
