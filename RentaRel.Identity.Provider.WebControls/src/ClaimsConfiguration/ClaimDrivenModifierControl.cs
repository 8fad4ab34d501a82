/*
 * Changes properties of other controls on the page according to the current user's claims and
 * roles. A caller registers a target by client ID, property name and expression; the registrations
 * live in view state so they survive postbacks, and every registration is evaluated again at
 * PreRender. Evaluation finds the target under the naming container, looks up the named property
 * through TypeDescriptor, asks the strategy manager for the strategy matching the expression's
 * type, and writes the converted result into that property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Account.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;

public class ClaimDrivenModifierControl : Control
{
    /// <summary>
    /// Created lazily on first access and kept in ViewState, so the stored Pair contents, including
    /// the expression, must be serializable.
    /// </summary>
    protected Dictionary<string, Pair> Properties
    {
        get
        {
            if (ViewState["ControlToDrive"] == null)
            {
                ViewState["ControlToDrive"] = new Dictionary<string, Pair>();
            }
            return (Dictionary<string, Pair>) ViewState["ControlToDrive"];
        }
    }

    public void AddControlToModify(string a_controlClientId, string a_property,
        Expression.ClaimsDrivenModifierExpression a_expression)
    {
        // Only the first registration for a client ID is stored; a later call with the same ID
        // still applies its own expression immediately but is not kept for PreRender.
        if(!Properties.ContainsKey(a_controlClientId))
        {
            Properties.Add(a_controlClientId, new Pair(a_property, a_expression));
        }
        // NotSet and ClaimValue are applied only at PreRender; other types are applied now and
        // again at PreRender.
        if(a_expression.ClaimType != Expression.ExpressionType.NotSet &&
            a_expression.ClaimType != Expression.ExpressionType.ClaimValue)
        {
            SetControlValue(a_controlClientId, a_property, a_expression);
        }
    }

    protected override void OnPreRender(EventArgs a_args)
    {
        BindValues();
        base.OnPreRender(a_args);
    }
    private static System.ComponentModel.PropertyDescriptor GetAttachedProperty(Object a_component, string a_property)
    {
        return System.ComponentModel.TypeDescriptor.GetProperties(a_component)[a_property];
    }

    private void BindValues()
    {
        foreach (var prop in Properties)
        {
            var clientID = prop.Key;
            var props = prop.Value.First as String;
            var expression = prop.Value.Second as Expression.ClaimsDrivenModifierExpression;
            SetControlValue(clientID, props, expression);
        }
    }

    /// <summary>
    /// Depth-first search by ClientID that checks the root itself first; returns null when no
    /// control in the tree matches.
    /// </summary>
    private static Control FindControlRecursive(Control a_root, string a_clientId)
    {
        if (a_root.ClientID == a_clientId) return a_root;
        foreach (Control ctl in a_root.Controls)
        {
            Control foundCtl = FindControlRecursive(ctl, a_clientId);
            if (foundCtl != null)
                return foundCtl;
        }
        return null;
    }

    /// <summary>
    /// Leaves the target untouched when any piece is missing: naming container, expression, target
    /// control, property, page user, user info or strategy, or when the strategy returns null. A
    /// non-null result is converted with the invariant culture to the property's type before it is
    /// set.
    /// </summary>
    private void SetControlValue(string a_controlId, string a_propertyToModify,
        Expression.ClaimsDrivenModifierExpression a_expression)
    {
        if(NamingContainer != null && a_expression != null)
        {
            Control control = FindControlRecursive(NamingContainer, a_controlId);
            if(control == null) return;

            var prop = GetAttachedProperty(control, a_propertyToModify);
            if (prop == null) return;

            if (Page == null || Page.User == null) return;
            var userInfo = AuthorizationProviderFactory.CurrentUser as RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.UserInfo;

            var strategy = Strategies.ClaimsDrivenModifierStrategyManager.GetStrategy(a_expression.ClaimType);
            if(strategy == null || userInfo == null) return;
            
            object value = strategy.Execute(userInfo, a_expression);
            if (value == null)
                return;
            object obj = Convert.ChangeType(value, prop.PropertyType, CultureInfo.InvariantCulture);
            prop.SetValue(control, obj);
        }
    }

    /// <summary>
    /// Only drops the stored registration; a value already written to the target stays as it is,
    /// and an unknown ID is ignored.
    /// </summary>
    public void RemoveControlToModify(string clientID)
    {
        Properties.Remove(clientID);
    }

}
