/*
 * Provides a picker row that binds to itself: the constructor makes the control its own
 * BindingContext, so the XAML reads TypePicker, DataSource and LabelText from it. Each
 * OnPropertyChanged call also re-measures the layout. Tapping the label focuses the picker
 * element. A new Index resets the label and raises OnIndexChange with a PickerIndexChange.
 * ClearAndUpdateSource swaps the list and label and reapplies the underline effect.
 */
using System;
using System.Collections.Generic;
using Dinghy.Events;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UnderlinePicker : StackLayout
    {
        private string _typePicker;
        public string TypePicker 
        {
			get { return _typePicker; }
			set
			{
                _typePicker = value;
                OnPropertyChanged();
			}
        }

        // -1, as the picker starts with nothing chosen, so picking the first item is a change.
        private int _index = -1;
		public int Index
		{
			get { return _index; }
			set
            {
                // Setting the same index returns early, so no reset or event happens for a repeat
                // value.
                if (_index == value) return;
                _index = value;
                LabelText = Resx.AppResources.Choose.ToUpper();
                OnIndexChange?.Invoke(this, new PickerIndexChange(value));
            }
		}

        public event EventHandler OnIndexChange;

        private List<string> _dataSource;
		public List<string> DataSource 
        { 
            get { return _dataSource; } 
            set
            {
                _dataSource = value;
                OnPropertyChanged();
            }
        }

        private string _labelText;
		public string LabelText {
			get {
				return _labelText;
			}
			set
			{
                _labelText = value;
                OnPropertyChanged();
			}
		}

        public UnderlinePicker(List<string>dataSource)
        {
            TypePicker = Resx.AppResources.Choose.ToUpper();
            
            InitializeComponent();
            // Set after InitializeComponent so the bindings that XAML declares resolve against
            // this control's properties.
            BindingContext = this;
            LabelText = Resx.AppResources.Choose.ToUpper();

            DataSource = dataSource;

            PickerLabel.Effects.Add(Effect.Resolve("Effects.UnderlineEffect"));
            // On iOS the selection is committed only when the user finishes picking, not on each
            // scroll step.
            PickerElement.On<iOS>().SetUpdateMode(UpdateMode.WhenFinished);
        }

        public void ClearAndUpdateSource(List<string> dataSource, string initialLabelText)
        {
            PickerElement.Items.Clear();
            InvalidateMeasure();

            DataSource = dataSource;
            LabelText = initialLabelText;

            // Clearing first keeps repeated calls from stacking a second underline effect on the
            // label.
            PickerLabel.Effects.Clear();
            PickerLabel.Effects.Add(Effect.Resolve("Effects.UnderlineEffect"));
            PickerElement.On<iOS>().SetUpdateMode(UpdateMode.WhenFinished);
        }

        void OnLabelClicked(object sender, EventArgs e)
        {
            // Focus is posted to the main thread because it drives native UI.
            Device.BeginInvokeOnMainThread(() =>
            {
                PickerElement.Focus();
            });
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Re-measures so the layout follows a changed label or list size.
            InvalidateMeasure();
        }

    }
}
