/*
 * Lets the user pick a month and a year and exposes the result as a bindable date. Any change to
 * MinimumDate, MaximumDate or SelectedDate calls UpdatePickers. That method rebuilds the year list
 * when it differs and moves both pickers to SelectedDate, with _updating raised so the pickers'
 * own change events are ignored meanwhile. A user's pick builds a new date from both selections
 * and writes it through the two-way SelectedDate, then raises OnDateSelected.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Dinghy.Pages.Partials
{
    /// <summary>
    /// A month picker and a year picker between MinimumDate and MaximumDate. A choice sets
    /// SelectedDate to the first day of the chosen month and raises OnDateSelected.
    /// </summary>
    public class YearMonthSelector : ContentView
    {
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate),
            typeof(DateTime), typeof(YearMonthSelector), new DateTime(2017, 1, 1), propertyChanged: OnRangeChanged);

        /// <summary>
        /// DateTime.Today is evaluated once, when the type's static fields are initialized. An app
        /// that stays running past midnight keeps the earlier day as this default.
        /// </summary>
        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate),
            typeof(DateTime), typeof(YearMonthSelector), DateTime.Today, propertyChanged: OnRangeChanged);

        /// <summary>
        /// Setting SelectedDate from code or a binding also runs UpdatePickers. The _updating flag
        /// keeps that from raising OnDateSelected.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate),
            typeof(DateTime), typeof(YearMonthSelector), DateTime.Today, BindingMode.TwoWay, propertyChanged: OnRangeChanged);

        public event EventHandler<DateChangedEventArgs> OnDateSelected;

        private readonly Picker _monthPicker = new Picker { TextColor = Color.White, HorizontalOptions = LayoutOptions.Center };
        private readonly Picker _yearPicker = new Picker { TextColor = Color.White, HorizontalOptions = LayoutOptions.Center };
        private bool _updating;

        public YearMonthSelector()
        {
            // Month names come from App.LocaleConverter when it is set, else the current culture.
            // They are read once, so a later culture change does not rename them. Item i is month
            // i + 1.
            var culture = App.LocaleConverter ?? CultureInfo.CurrentCulture;
            _monthPicker.ItemsSource = Enumerable.Range(1, 12).Select(culture.DateTimeFormat.GetMonthName).ToList();
            _monthPicker.SelectedIndexChanged += OnPickerChanged;
            _yearPicker.SelectedIndexChanged += OnPickerChanged;
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children = { _monthPicker, _yearPicker }
            };
            UpdatePickers();
        }

        public DateTime MinimumDate
        {
            get => (DateTime)GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        public DateTime MaximumDate
        {
            get => (DateTime)GetValue(MaximumDateProperty);
            set => SetValue(MaximumDateProperty, value);
        }

        public DateTime SelectedDate
        {
            get => (DateTime)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((YearMonthSelector)bindable).UpdatePickers();
        }

        private void UpdatePickers()
        {
            _updating = true;
            // The years run from MinimumDate.Year to MaximumDate.Year inclusive: 2017 to 2020
            // gives 2017, 2018, 2019, 2020. Math.Max keeps one year, the minimum's, when the
            // maximum falls in an earlier year.
            var years = Enumerable.Range(MinimumDate.Year, Math.Max(1, MaximumDate.Year - MinimumDate.Year + 1)).ToList();
            // The list is replaced only when its contents differ, so a change to SelectedDate
            // alone keeps the same ItemsSource instance.
            if (!(_yearPicker.ItemsSource is System.Collections.Generic.List<int> shown) || !shown.SequenceEqual(years))
            {
                _yearPicker.ItemsSource = years;
            }
            // A selected year outside the list gives index -1, which clears the year selection.
            // OnPickerChanged then ignores changes until a year is picked.
            _yearPicker.SelectedIndex = years.IndexOf(SelectedDate.Year);
            _monthPicker.SelectedIndex = SelectedDate.Month - 1;
            _updating = false;
        }

        private void OnPickerChanged(object sender, EventArgs e)
        {
            // This skips changes made inside UpdatePickers and any moment when either picker has
            // no selection.
            if (_updating || _monthPicker.SelectedIndex < 0 || _yearPicker.SelectedIndex < 0)
            {
                return;
            }
            var oldDate = SelectedDate;
            // The result is always the first of the month, so picking March in 2019 gives
            // 2019-03-01 and drops the old day. SelectedItem unboxes to int because the year list
            // holds ints.
            var newDate = new DateTime((int)_yearPicker.SelectedItem, _monthPicker.SelectedIndex + 1, 1);
            // SelectedDate is set before the event so handlers read the new value. The setter
            // reruns UpdatePickers, whose _updating flag stops the pickers' events from
            // re-entering here.
            SelectedDate = newDate;
            OnDateSelected?.Invoke(this, new DateChangedEventArgs(oldDate, newDate));
        }
    }
}
