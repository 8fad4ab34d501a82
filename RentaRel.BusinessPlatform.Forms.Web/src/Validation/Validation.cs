/*
 * Validates web form controls and records the results as error entries keyed by client control ID.
 * TryValidateControl is the entry point. It wraps ValidateControl, which runs the obligatory check
 * and then, for an IValidableControl, its formula validations, appending every resulting error to
 * the context's LValidationErrors. Failing checks set IsIncorect on the control. Formula failures
 * also flag the controls that the validation names. Inside a recurring list, only controls under
 * the same branch of that list are flagged. ControlError and ControlInfo use value equality so
 * that ControlErrorList can skip duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using Lang = RentaRel.BusinessPlatform.Forms.Web.Resources.Lang.FormsWeb;

namespace RentaRel.BusinessPlatform.Forms.Web.Validation
{
  /// <summary>
  /// Serializable error record; CallingControl is excluded from serialization, so only ID, message
  /// and flags survive a round trip.
  /// </summary>
  [Serializable]
  public class ControlError : IEquatable<ControlError>
  {
    public readonly bool IsFailing;
    public readonly string ControlID;
    public readonly string ValidationError;
    public bool Displayed;
    [ NonSerialized ]
    public readonly WebBaseControl CallingControl;

    private ControlError()
    {
      
    }
    public ControlError(string a_strControlID, string a_strValidationError, bool a_bIsFailing = true)
    {
      ControlID = a_strControlID;
      ValidationError = a_strValidationError;
      IsFailing = a_bIsFailing;
    }
 
    public ControlError(WebBaseControl a_callingControl, string a_strValidationError, bool a_bIsFailing = true)
    {
      CallingControl = a_callingControl;
      // The message is a format string whose {0} receives the control's associated label, or an
      // empty value when the control is not a DataBoundControl.
      ValidationError = string.Format(a_strValidationError, (a_callingControl as DataBoundControl)?.GetAssociatedLabel());
      IsFailing = a_bIsFailing;
      ControlID = a_callingControl.ValidClientId;
    }

    public bool Equals(ControlError other)
    {
      if (other == null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // Displayed takes part in equality, so the same message once shown and once not shown counts
      // as two distinct errors.
      return IsFailing.Equals(other.IsFailing) && ControlID.Equals(other.ControlID) && ValidationError.Equals(other.ValidationError) && Displayed.Equals(other.Displayed);
    }

    public override int GetHashCode()
    {
      // XOR of the same fields Equals compares keeps equal errors on equal hash codes.
      return IsFailing.GetHashCode() ^ ControlID.GetHashCode() ^ (ValidationError?.GetHashCode() ?? 0) ^ Displayed.GetHashCode();
    }
  }

  [Serializable]
  public class ControlInfo : IEquatable<ControlInfo>
  {
    public readonly string ControlID;
    public readonly string InfoMessage;
    public bool Displayed = false;

    private ControlInfo()
    {
      
    }

    /// <summary>
    /// Info not tied to a control leaves ControlID null, which the null-tolerant Equals and
    /// GetHashCode handle.
    /// </summary>
    public ControlInfo(string a_infoMessage)
    {
      InfoMessage = a_infoMessage;
    }
    
    public ControlInfo(string a_infoMessage, string a_controlId)
    {
      InfoMessage = a_infoMessage;
      ControlID = a_controlId;
    }

    public bool Equals(ControlInfo other)
    {
      return other != null && string.Equals(ControlID, other.ControlID) && string.Equals(InfoMessage, other.InfoMessage) && Displayed.Equals(other.Displayed);
    }

    public override int GetHashCode()
    {
      return (ControlID?.GetHashCode() ?? 0) ^ (InfoMessage?.GetHashCode() ?? 0) ^ Displayed.GetHashCode();
    }
  }

  public class ControlErrorList : List<ControlError>
  {
    public void AddIfNotExist( ControlError error )
    {
      if( !this.Any(x => x.Equals(error)) )
        Add(error);
    }
    public void AddIfNotExist( IEnumerable<ControlError> errors )
    {
      // Only items not already in the list are added, using ControlError value equality.
      AddRange(errors.Where(x => !this.Any(y => y.Equals(x))));
    }
    
    /// <summary>
    /// IsFailing splits entries into blocking errors and non-failing ones.
    /// </summary>
    public int FailingErrorsCount => this.Count(errIter => @errIter.IsFailing);
    public int DisplaingErrorsCount => this.Count(errIter => errIter.Displayed);
    public int NotFailingErrorsCount => this.Count(errIter => !errIter.IsFailing);
  }
  public static class ValidationExtensions
  {
    /// <summary>
    /// Adds an error whenever the control is obligatory and the optional condition returns true. No
    /// value is inspected here, so the caller's condition decides when the check applies.
    /// </summary>
    public static List<ControlError> ValidateObligatory( DataBoundControl a_ctlDataControl, RequiedValidationType a_rvtValidation, Func<bool> a_additionalConditionMethod = null )
    {
      var errors = new List<ControlError>();
      // The Zaawansowane and Formula modes skip this check entirely.
      if( a_rvtValidation != RequiedValidationType.Zaawansowane && a_rvtValidation != RequiedValidationType.Formula && a_ctlDataControl.ComputedIsObligatory)
      {
        if (a_additionalConditionMethod == null || a_additionalConditionMethod())
        {
          var valMessage = a_ctlDataControl.IsObligatoryValidationMessage.GetValueOrDefault<string>(a_mainControl:a_ctlDataControl);
          if (string.IsNullOrWhiteSpace(valMessage))
          {
            // A blank configured message falls back to the localized default, which still gets the
            // label through the ControlError format.
            valMessage = Localization.FieldValue0CanNotBeEmpty;
          }

          errors.Add(new ControlError(a_ctlDataControl, valMessage));
          a_ctlDataControl.IsIncorect = true;
        }
      }

      return errors;
    }
    /// <summary>
    /// Runs formula validations filtered by mode. A validation passes when its Condition evaluates
    /// true. A failing one adds an error whose IsFailing comes from its IsObligatory value.
    /// </summary>
    public static List<ControlError> ValidateWithAdditionalFunctions(this WebBaseControl a_callingControl, List<IFormulaValidation> a_validations, RequiedValidationType a_rvtValidation,
                                                                      List<Guid> a_lstRequiredValidations, bool a_useInitialStructure )
    {
      var lstErrors = new List<ControlError>();
      if ( a_validations == null || a_validations.Count == 0 )
        return lstErrors;

      // These modes run no formula validations and return an empty list.
      if ( a_rvtValidation == RequiedValidationType.Inteligentna || a_rvtValidation == RequiedValidationType.Zaawansowane || a_rvtValidation == RequiedValidationType.Formula)
        return lstErrors;

      List<IFormulaValidation> validationsToProcess;

      // Obietnicowa keeps only validations whose Id is in the required list, and Reszta keeps only
      // the others. For example, with ids A and B and required list [A], Obietnicowa runs A and
      // Reszta runs B.
      switch ( a_rvtValidation )
      {
        case RequiedValidationType.Obietnicowa:
          validationsToProcess = a_validations.FindAll(a=> a_lstRequiredValidations.Contains(a.Id));
          break;
        case RequiedValidationType.Reszta:
          validationsToProcess = a_validations.FindAll(a=> !a_lstRequiredValidations.Contains(a.Id));
          break;
        default:
          validationsToProcess = a_validations;
          break;
      }
      
      // The filtered list is copied before iterating. When a_useInitialStructure is set, each
      // validation's PreActionValidator is evaluated instead.
      foreach (IFormulaValidation singleValidation in new List<IFormulaValidation>(validationsToProcess).Select(v => a_useInitialStructure ? v.PreActionValidator : v))
      {
        // A validation without a condition is reported to the user and logged, then skipped
        // without flagging anything.
        if ( singleValidation.Condition.IsNullOrEmptyOrDefault() )
        {
          var sb = new System.Text.StringBuilder();
          sb.AppendFormat(Lang.NiepoprawnieUtworzonaWalidacjaDynamiczna0NieZostalaWykonana, singleValidation.Name);
          sb.Append(Lang.BledyWalidacjiFormuly);
          var logMessage = sb.ToString();
          var presenter = Framework.ObjectBuilder.GetInstance<IFormMessagePresenter>();
          presenter.ShowError(string.Format(Lang.NiepoprawnieUtworzonaWalidacjaDynamiczna0NieZostalaWykonana, singleValidation.Name));
          Framework.Log.Logger.LogError($"{logMessage}");

          
          continue;
        }

        if(singleValidation.Condition.GetValue(a_callingControl))
          continue;

        var msg = singleValidation.TextToDisplay.GetValue( a_callingControl );
        // A failing validation with no message produces no error and leaves the controls
        // unflagged.
        if (msg == null) continue;
        lstErrors.Add( new ControlError(a_callingControl, msg, singleValidation.IsObligatory.GetValue(a_callingControl)) );
        a_callingControl.IsIncorect = true;

        SelectInvalidControls(a_callingControl, singleValidation);
      }
      return lstErrors;
    }

    /// <summary>
    /// Each name is prefixed with the caller's ExtraName and matched against FullName, so one name
    /// may flag several controls.
    /// </summary>
    private static void SelectInvalidControls( WebBaseControl a_callingControl, IFormulaValidation singleValidation )
    {
      var realControls = singleValidation.Controls.Select(controlName =>
      {
        return a_callingControl.Form.FormControls.FindAll(a => a.FullName == a_callingControl.ExtraName + controlName);
      }).SelectMany(controls => controls);

      foreach ( WebBaseControl control in realControls )
		{
        // When both controls share a recurring list, the target is flagged only if it sits under
        // the same branch of it. Otherwise it is flagged unconditionally.
        if (AreInTheSameList(a_callingControl, control, out var listContainer1, out var listContainer2))
        {
          if (listContainer1 == listContainer2)
          {
            control.IsIncorect = true;
          }
        }
        else
        {
          control.IsIncorect = true;
        }
      }
    }

    /// <summary>
    /// True only when both controls have a recurring-list ancestor and it is the same instance.
    /// </summary>
    public static bool AreInTheSameList(this WebBaseControl aCallingControl, WebBaseControl control, out WebBaseContainer a_listContainer1, out WebBaseContainer a_listContainer2 )
    {
      var list = GetList(aCallingControl, out a_listContainer1);
      var list2 = GetList(control, out a_listContainer2);

      return list != null && list2 != null && list == list2;
    }

    /// <summary>
    /// Walks up the parents to the nearest IRecurringListControl. The out container becomes the
    /// ancestor directly beneath that list, or the list itself when it is the immediate parent. If
    /// no list exists, the result is null and the container is the topmost parent.
    /// </summary>
    private static IRecurringListControl GetList( WebBaseControl aCallingControl, out WebBaseContainer a_container )
    {
      IRecurringListControl list = null;

      var container = aCallingControl.ParentContainer;
      a_container = aCallingControl.ParentContainer;

      while ( container != null )
      {
        if (container is IRecurringListControl goodYieldList)
        {
          list = goodYieldList;
          break;
        }
        else
        {
          a_container = container;
        }

        container = container.ParentContainer;
      }
      return list;
    }

    public static bool ValidateControl(DataBoundControl a_callingControl, ControlValidationCtx a_validationCtx, Func<bool> a_additionalConditionMethod = null)
    {
      var errors = new List<ControlError>();

      // The control is stored under "CurrentControl" in its Configuration before any check is
      // evaluated.
      a_callingControl.Configuration.SetData("CurrentControl", a_callingControl);
      errors.AddRange(ValidationExtensions.ValidateObligatory(a_callingControl, a_validationCtx.RvtValidation, a_additionalConditionMethod));
      if (a_callingControl is IValidableControl valControl)
      {
        errors.AddRange(ValidationExtensions.ValidateWithAdditionalFunctions(a_callingControl, new List<IFormulaValidation>(valControl.AddValidations), a_validationCtx.RvtValidation, a_validationCtx.LstRequiredValidations, a_validationCtx.UseInitialStructure));
      }

      a_validationCtx.LValidationErrors.AddRange(errors);
      // Errors reach the context only here, after both checks finish. The result is true only when
      // neither check produced an error.
      return errors.Count == 0;
    }

    public static bool TryValidateControl(this DataBoundControl a_callingControl, ControlValidationCtx a_validationCtx, Func<bool> a_additionalConditionMethod = null)
    {
      bool isValid;
      try
      {
        isValid = ValidateControl(a_callingControl, a_validationCtx, a_additionalConditionMethod);
      }
      catch (FieldValidationException ex)
      {
        // The exception becomes an error entry only if no earlier check already flagged the
        // control, so the control does not get a second entry. Its IsFailing follows
        // ComputedIsObligatory.
        if (!a_callingControl.IsIncorect)
        {
          a_validationCtx.LValidationErrors.Add(new ControlError(a_callingControl, ex.Message, a_callingControl.ComputedIsObligatory));
          a_callingControl.IsIncorect = true;
        }
        isValid = false;
      }
      catch (Exception ex)
      {
        // Any other failure is rethrown as FormControlException carrying the control and the
        // original exception.
        throw new FormControlException(Lang.BladWalidacjiKontrolki, a_callingControl, ex);
      }

      return isValid;
    }
  }
}
