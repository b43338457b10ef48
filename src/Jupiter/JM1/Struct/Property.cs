using System.ComponentModel;

namespace Norremex.Jupiter.JM1.Struct
{
	/// <summary>
	/// One of the device's values; bindings follow UIValue through PropertyChanged.
	/// </summary>
	class Property : INotifyPropertyChanged
	{
		float uiValue;

		public event PropertyChangedEventHandler PropertyChanged;

		public float UIValue {
			get {
				return this.uiValue;
			}
			set {
				if(this.uiValue == value)
					return;
				this.uiValue = value;
				PropertyChangedEventHandler handler = this.PropertyChanged;
				if(handler != null)
					handler(this, new PropertyChangedEventArgs("UIValue"));
			}
		}
	}
}
