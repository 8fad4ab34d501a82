using System;
using System.ComponentModel;
using JetBrains.Annotations;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
    /// <summary>
    /// One labelled value shown in a row's detail area; Order is nullable so a row can carry no
    /// explicit position.
    /// </summary>
    public  class RowDetailsItemViewModel : INotifyPropertyChanged
    {
        private string header;
	    public string Header {
	    	get { return header;}
	    	set {
	    		// Setting an equal string raises no PropertyChanged, so rebinding the same text
	    		// does not refresh the view.
	    		if (string.Equals(header, value)) { return;}
	    		header = value;
	    		RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Header)));
	    	}
	    }
        private string value;
	    public string Value {
	    	get { return value;}
	    	set {
	    		// The field shares its name with the setter's implicit value, so this.value is
	    		// needed to reach the field.
	    		if (string.Equals(this.value, value)) { return;}
	    		this.value = value;
	    		RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Value)));
	    	}
	    }
        private int? order;
	    public int? Order {
	    	get { return order;}
	    	set {
	    		// Static object.Equals compares the boxed nullable ints, so two nulls count as
	    		// equal and raise nothing.
	    		if (Equals(order, value)) { return;}
	    		order = value;
	    		RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Order)));
	    	}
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
