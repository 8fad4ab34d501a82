/*
 * A single validation result, a status plus text, that notifies bindings when either one changes.
 * Error and Warning build preset instances. Setters raise PropertyChanged only when the new value
 * differs, so assigning the same value raises no event.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
    public class ValidationMessage : INotifyPropertyChanged
    {
        public ValidationMessage() { }

        /// <summary>
        /// Sets the values through the property setters, but no handler can be attached yet, so
        /// construction raises nothing observable.
        /// </summary>
        public ValidationMessage(ValidationStatus status, string message)
        {
            Status = status;
            Message = message;
        }
        private ValidationStatus status;
	    public ValidationStatus Status {
	    	get { return status;}
	    	set {
	    		if (status== value) { return;}
	    		status= value;
	    		RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Status)));
	    	}
	    }
        private string message;
	    public string Message {
	    	get { return message;}
	    	set {
	    		// Ordinal, case-sensitive comparison, so changing only the case of the text still
	    		// raises PropertyChanged.
	    		if (string.Equals(message, value)) { return;}
	    		message = value;
	    		RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Message)));
	    	}
	    }

        public static ValidationMessage Error(string message)
        {
            return new ValidationMessage(ValidationStatus.Error,message);
        }

        public static ValidationMessage Warning(string message)
        {
            return new ValidationMessage(ValidationStatus.Warning, message);
        }

	    #region INotifyPropertyChanged
	    /// <summary>This member is not required if the fody extension "PropertyChanged.Fody" is installed http://www.nuget.org/packages/PropertyChanged.Fody</summary>

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Please use PropertyChanged.Fody rather than RaisePropertyChanged because the former weaves property setter when the latter have to added to each setter.</summary>
		[NotifyPropertyChangedInvocator]
		protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs) => PropertyChanged?.Invoke(this, eventArgs);
	    #endregion
    }
}
