/*
 * Checks how the web action base prepares an action from its data and how it applies a
 * confirmation formula and a right. The helper maps the data type to its action, and the action
 * reads its right and refusal message from the data. The refusal reaches the user through the
 * message manager, which this class replaces to record each text.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.BusinessPlatform.Web.Actions;
using RentaRel.Framework;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Common;
using RentaRel.Tests.BusinessPlatformMenu;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  /// <summary>
  /// Action data that carries a right and the message shown when it is missing, the two values the
  /// rights check reads.
  /// </summary>
  public class ActionsTestData : ButtonActionData, IRightsConfigurable, IRightsUnavailableMessage {
    public DynamicValue<VersionId> Right { get; set; }
    public DynamicValue<string> RightsUnavailableMessage { get; set; }
  }

  /// <summary>An action of the web part, as its form and list actions derive from the base and check its right.</summary>
  public class ActionsTestAction : BaseWebAction<ActionsTestData, WebExecutionContext> {
    /// <summary>
    /// Exposes the base class's CheckRights to the tests.
    /// </summary>
    public bool Allowed => CheckRights();
  }

  public class ActionsTestCheckBox : CheckBox, ISupportDynamicConfirmation {
    /// <summary>
    /// A control that takes part in dynamic confirmation but answers that it is not supported.
    /// </summary>
    public bool IsSupportedDynamicConfirmation => false;
  }

  [Collection("ObjectBuilder")]
  public class ActionsTests : IMessageManager {
    [Fact]
    public void NoDialogIsRegisteredWhenTheClientConfirmsOrTheFormulaSaysNo() {
      var data = new ActionsTestData { ConfirmationText = new ConstantValue<string>("Sure?"), DisplayConfirmation = new ConstantValue<bool>(true) };
      // PrepareAction picks ActionsTestAction for ActionsTestData; the cast throws if the helper
      // maps the data type elsewhere.
      var action = (ActionsTestAction)new ActionManagerHelper().PrepareAction(data, new WebExecutionContext());

      // A plain Button with confirmation text and a true formula gets no dialog registered;
      // neither does the checkbox once the formula says false.
      Assert.False(action.RegisterDynamicConfirmationIfNeeded(new Button()));
      data.DisplayConfirmation = new ConstantValue<bool>(false);
      Assert.False(action.RegisterDynamicConfirmationIfNeeded(new ActionsTestCheckBox()));
    }

    private readonly List<string> m_shown = new List<string>();

    public UserMessageResult ShowError(string text) => Show(text);
    public UserMessageResult ShowWarning(string text) => Show(text);
    public UserMessageResult ShowShield(string text) => Show(text);
    public UserMessageResult ShowInfo(string text) => Show(text);
    public UserMessageResult ShowQuestion(string text) => Show(text);

    private UserMessageResult Show(string a_text) {
      m_shown.Add(a_text);
      return UserMessageResult.Ok;
    }

    [Fact]
    public void ActionIsPreparedForItsDataAndRefusedWithoutItsRight() {
      var fakes = Fakes.Register();
      ObjectBuilder.RegisterInstance<IMessageManager>(this);
      var right = new VersionId(Guid.NewGuid());
      var data = new ActionsTestData { Right = new ConstantValue<VersionId>(right), RightsUnavailableMessage = new ConstantValue<string>("no right") };
      var helper = new ActionManagerHelper();

      // The sender's ID becomes the context's SenderUniqueId.
      var action = (ActionsTestAction)helper.PrepareAction(data, new WebExecutionContext { Sender = new Button { ID = "run" } });

      Assert.Same(data, action.Data);
      Assert.Equal("run", action.Context.SenderUniqueId);
      Assert.True(helper.IsActionSelectionIndependent(data));
      // The helper supplies three visitors for this data.
      Assert.Equal(3, helper.GetVisitors(data).Count);
      // Without the right, the check fails and shows the data's RightsUnavailableMessage through
      // the registered message manager; once the guid is granted, it passes.
      Assert.False(action.Allowed);
      Assert.Equal(new[] { "no right" }, m_shown);
      fakes.Granted.Add(right.Id);
      Assert.True(action.Allowed);
    }
  }
}
