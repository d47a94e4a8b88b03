/*
 * A StackLayout that works as a single-choice picker over five tiles, Zero to Four, painting the
 * chosen tile with a white background and chooser text colour. Both the tap handlers and the
 * SelectedNumber setter first reset the tile recorded in _selectedElement, then paint the new one
 * and record it. That field is the only state deciding which tile looks selected.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dinghy.Models;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HousingElCars : StackLayout
    {
        /// <summary>
        /// Empty means no tile is highlighted, matching the initial XAML colours.
        /// </summary>
        private NumberEnum _selectedElement = NumberEnum.Empty;
        /// <summary>
        /// Backing field for HowManyHeader. Its setter raises no change notification, so a value
        /// set after the bindings have read it does not reach the view by itself.
        /// </summary>
        private string _howManyHeader;

        public HousingElCars()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so bindings declared in the XAML resolve
            // against this control's own properties, such as HowManyHeader.
            this.BindingContext = this;
        }

        public NumberEnum SelectedNumber
        {
            get => _selectedElement;
            // Unlike the tap handlers, the setter has no early return, so setting the current
            // value resets that tile and paints it again. Setting Empty clears the highlight: from
            // Two, the Two tile is reset and no tile is painted.
            set { DeSelectAll(); SetSelectedElement(value); }
        }
        /// <summary>
        /// Returns the same field as the SelectedNumber getter.
        /// </summary>
        public NumberEnum GetSelectedElement() => _selectedElement;
        public string HowManyHeader {
            get => _howManyHeader;
            set => _howManyHeader = value;
        }
        public string GetHeader() => _howManyHeader;

        /// <summary>
        /// Expects the previously selected tile to have been reset already. Calling it without
        /// DeSelectAll first would leave two tiles highlighted and lose track of the old one.
        /// </summary>
        private void SetSelectedElement(NumberEnum num)
        {
            switch (num)
            {
                case NumberEnum.Zero:
                    this.Zero.BackgroundColor = Color.White;
                    this.ZeroLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case NumberEnum.One:
                    this.One.BackgroundColor = Color.White;
                    this.OneLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case NumberEnum.Two:
                    this.Two.BackgroundColor = Color.White;
                    this.TwoLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case NumberEnum.Three:
                    this.Three.BackgroundColor = Color.White;
                    this.ThreeLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case NumberEnum.Four:
                    this.Four.BackgroundColor = Color.White;
                    this.FourLabel.TextColor = DinghyColors.ChooserText;
                    break;
            }
            // The field is updated after painting. For NumberEnum.Empty no case matches, so no tile
            // changes, but the field still becomes Empty.
            _selectedElement = num;
        }

        /// <summary>
        /// This restores only the tile recorded in _selectedElement to the unselected look that the
        /// XAML also sets at start. When nothing is selected (Empty) it does nothing.
        /// </summary>
        private void DeSelectAll()
        {
            switch (_selectedElement)
            {
                case NumberEnum.Zero:
                    this.Zero.BackgroundColor = DinghyColors.TransparentBlue;
                    this.ZeroLabel.TextColor = Color.White;
                    break;
                case NumberEnum.One:
                    this.One.BackgroundColor = DinghyColors.TransparentBlue;
                    this.OneLabel.TextColor = Color.White;
                    break;
                case NumberEnum.Two:
                    this.Two.BackgroundColor = DinghyColors.TransparentBlue;
                    this.TwoLabel.TextColor = Color.White;
                    break;
                case NumberEnum.Three:
                    this.Three.BackgroundColor = DinghyColors.TransparentBlue;
                    this.ThreeLabel.TextColor = Color.White;
                    break;
                case NumberEnum.Four:
                    this.Four.BackgroundColor = DinghyColors.TransparentBlue;
                    this.FourLabel.TextColor = Color.White;
                    break;
            }
        }

        /// <summary>
        /// Tapping the tile that is already selected changes nothing, so a tile cannot be toggled
        /// off by tapping it. Otherwise the old tile is reset before the new one is painted.
        /// </summary>
        private void SelectZero(object sender, EventArgs e)
        {
            if (_selectedElement == NumberEnum.Zero) return;

            DeSelectAll();
            SetSelectedElement(NumberEnum.Zero);
        }

        private void SelectOne(object sender, EventArgs e)
        {
            if (_selectedElement == NumberEnum.One) return;

            DeSelectAll();
            SetSelectedElement(NumberEnum.One);
        }

        private void SelectTwo(object sender, EventArgs e)
        {
            if (_selectedElement == NumberEnum.Two) return;

            DeSelectAll();
            SetSelectedElement(NumberEnum.Two);
        }

        /// <summary>
        /// Same pattern as SelectZero: ignore a repeat tap, reset the recorded tile, then paint
        /// Three.
        /// </summary>
        private void SelectThree(object sender, EventArgs e)
        {
            if (_selectedElement == NumberEnum.Three) return;

            DeSelectAll();
            SetSelectedElement(NumberEnum.Three);
        }

        private void SelectFour(object sender, EventArgs e)
        {
            // Same pattern for Four, the last tile. No handler here selects Empty, so only the
            // SelectedNumber setter can clear the selection.
            if (_selectedElement == NumberEnum.Four) return;

            DeSelectAll();
            SetSelectedElement(NumberEnum.Four);
        }
    }
}
