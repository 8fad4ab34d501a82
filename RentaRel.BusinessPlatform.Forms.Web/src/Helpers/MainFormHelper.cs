/*
 * Finds controls on a WebMainForm by type and exact name and returns either a bound control's
 * current value or a tab control's StartingTab. The form is passed as object and cast, so any
 * other type makes the cast throw.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.Forms.FormulaManager;
using RentaRel.BusinessPlatform.Forms.Web.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Forms.Web.Helpers
{
    public class MainFormHelper : IMainFormHelper
    {
        /// <summary>
        /// Controls are numbered in form order among those of the given type with that name. With
        /// two controls named "Tab1", index 1 returns the second and index 2 throws. No match
        /// throws ControlNotFoundException.
        /// </summary>
        private static TControlType GetControl<TControlType>(WebMainForm mainForm, string controlName, int controlIndex) where TControlType : WebBaseControl
        {
            var controls = mainForm.FormControls.OfType<TControlType>().Where(ctrl => ctrl.Name == controlName).ToList();

            if (!controls.Any())
                throw new ControlNotFoundException(controlName);

            if (controlIndex < 0 || controlIndex >= controls.Count)
                throw new ArgumentOutOfRangeException(nameof(controlIndex), FormsWeb.PodanyIndeksKontrolkiWykraczaPozaZakresKolekcji);

            return controls.ElementAt(controlIndex);
        }

        public object GetControlValue<TDestinationType>(object mainForm, string controlName, int controlIndex)
        {
            var control = GetControl<DataBoundControl>((WebMainForm)mainForm, controlName, controlIndex);
            return control.FieldCurrentValue;
        }

        public int GetCurrentTabIndex(object mainForm, string controlName, int controlIndex = -1)
        {
            var control = GetControl<WebTabControl>((WebMainForm) mainForm, controlName, controlIndex);
            return control.StartingTab; 
        }
    }
}
