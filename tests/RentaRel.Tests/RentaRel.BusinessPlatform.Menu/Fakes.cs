/*
 * Stands in, as one object, for the rights, user, menu configuration and address services that
 * menu code fetches. Tests steer the results by setting its public fields. Register builds the
 * object and registers it under every interface. A right is a guid derived from a service id and a
 * key, and it is held only when that guid is in Granted. The user's roles come from UserRoles and
 * vanish when SignedIn is false. Links are plain strings, so whole addresses can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Menu.Configuration;
using RentaRel.BusinessPlatform.ReportDesigner.BusinessLogic;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Formula;

namespace RentaRel.Tests.BusinessPlatformMenu {
  /// <summary>
  /// The services the menu reads through ObjectBuilder, as the web application would register them.
  /// </summary>
  internal sealed class Fakes : IRightsClient, IUserManager, IUserInfo, IMenuConfiguration,
    IAddressBuilder<ListNavigationData>, IAddressBuilder<FormNavigationData>, IAddressBuilder<StartNewWorkflowNavigationData>,
    IAddressBuilder<StartMicroWorkflowNavigationData>, IAddressBuilder<ReportNavigationData> {
    /// <summary>
    /// Rights that CheckRights answers true for; a test grants a right by adding its guid here,
    /// before or after building the item.
    /// </summary>
    public readonly HashSet<Guid> Granted = new HashSet<Guid>();
    /// <summary>
    /// Every key passed to GetRight, in request order, so a test can see which key was asked for.
    /// </summary>
    public readonly List<string> RightKeys = new List<string>();
    public string[] UserRoles = new string[0];
    /// <summary>
    /// When false, GetCurrentUserInfo returns null, which is how a visitor who has not signed in is
    /// modelled.
    /// </summary>
    public bool SignedIn = true;
    public SpecialPage[] Pages = new SpecialPage[0];
    public PopupKind PopupKind { get; set; }

    /// <summary>
    /// Each call builds a fresh instance and registers it under all nine interfaces, so the caller
    /// must keep the returned object to change its fields.
    /// </summary>
    public static Fakes Register() {
      var fakes = new Fakes();
      ObjectBuilder.RegisterInstance<IRightsClient>(fakes);
      ObjectBuilder.RegisterInstance<IUserManager>(fakes);
      ObjectBuilder.RegisterInstance<IUserInfo>(fakes);
      ObjectBuilder.RegisterInstance<IMenuConfiguration>(fakes);
      ObjectBuilder.RegisterInstance<IAddressBuilder<ListNavigationData>>(fakes);
      ObjectBuilder.RegisterInstance<IAddressBuilder<FormNavigationData>>(fakes);
      ObjectBuilder.RegisterInstance<IAddressBuilder<StartNewWorkflowNavigationData>>(fakes);
      ObjectBuilder.RegisterInstance<IAddressBuilder<StartMicroWorkflowNavigationData>>(fakes);
      ObjectBuilder.RegisterInstance<IAddressBuilder<ReportNavigationData>>(fakes);
      return fakes;
    }

    /// <summary>The right of an external item: one guid per service and key.</summary>
    public static Guid RightOf(Guid a_service, string a_key) {
      // Only the first two bytes differ from the service id, so GetRight and a test computing the
      // expected right get the same guid for the same pair; for the key "Sales/Q1" of length 8,
      // byte 1 is XORed with 8.
      var bytes = a_service.ToByteArray();
      bytes[0] ^= (byte)a_key.GetHashCode();
      bytes[1] ^= (byte)a_key.Length;
      return new Guid(bytes);
    }

    public Guid GetRight(Guid a_serviceId, string a_key) {
      RightKeys.Add(a_key);
      return RightOf(a_serviceId, a_key);
    }

    /// <summary>
    /// A right counts as held only if its exact guid was added to Granted.
    /// </summary>
    public bool CheckRights(Guid a_right) => Granted.Contains(a_right);
    public IUserInfo GetCurrentUserInfo() => SignedIn ? this : null;
    public IEnumerable<string> Roles => UserRoles;
    public object ID => "u1";
    public string PrimaryId => "u1";
    public string Login => "u1";
    public void EstablishUserInfo(IUserInfo a_userInfo) { }
    public CatalogElement[] Reports => new CatalogElement[0];
    public SpecialPage[] SpecialPages => Pages;
    /// <summary>
    /// Each link is a fixed path plus one id; the form link also carries ElementId as ElId.
    /// </summary>
    public string GenerateLink(ListNavigationData a_data) => "/list?ListId=" + a_data.ListId;
    public string GenerateLink(FormNavigationData a_data) => "/form?FormId=" + a_data.FormId + "&ElId=" + a_data.ElementId;
    public string GenerateLink(StartNewWorkflowNavigationData a_data) => "/workflow?WorkflowId=" + a_data.WorkflowId;
    public string GenerateLink(StartMicroWorkflowNavigationData a_data) => "/micro?MicroWorkflowId=" + a_data.MicroWorkflowId;
    public string GenerateLink(ReportNavigationData a_data) => "/report?ReportPath=" + a_data.ReportPath;
    /// <summary>
    /// Any parse through this object throws NotSupportedException, so a test that reaches one
    /// fails.
    /// </summary>
    public bool TryParseFromQueryString(out ListNavigationData a_data) => throw new NotSupportedException();
    public bool TryParseFromQueryString(out FormNavigationData a_data) => throw new NotSupportedException();
    public bool TryParseFromQueryString(out StartNewWorkflowNavigationData a_data) => throw new NotSupportedException();
    public bool TryParseFromQueryString(out StartMicroWorkflowNavigationData a_data) => throw new NotSupportedException();
    public bool TryParseFromQueryString(out ReportNavigationData a_data) => throw new NotSupportedException();
  }

  /// <summary>
  /// A formula node with a fixed value (the designer's formulas are built from such nodes).
  /// </summary>
  public sealed class ConstantNode : INode {
    public object Constant { get; set; }
    /// <summary>
    /// Ignores the configuration and always returns the Constant set on the node; for example,
    /// Constant 7 yields element id 7 in a form link.
    /// </summary>
    public NodeValue CalculateValue(FormulaConfiguration a_configuration) => new NodeValue(Constant);
  }
}
