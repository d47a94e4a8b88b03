/*
 * Works as a single-choice picker of five cells, each a view with a label, for the values One to
 * Five. One field records the chosen value. Choosing repaints the old cell TransparentBlue with
 * white text, then paints the new cell white with ChooserText text. The event handlers and the
 * SelectedNumber setter both call DeSelectAll before SetSelectedElement, because DeSelectAll reads
 * the field before SetSelectedElement overwrites it.
 */
using System;
using Dinghy.Common;
using Dinghy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HousingResidents : StackLayout
	{
		/// <summary>
		/// Empty means no cell is highlighted, matching the XAML's starting colours.
		/// </summary>
		NumberEnum _selectedElement = NumberEnum.Empty;

		public HousingResidents ()
		{
			InitializeComponent ();
            // XAML bindings on this layout resolve against the control's own properties.
            BindingContext = this;
		}

	    /// <summary>
	    /// Unlike the handlers, the setter does not skip an unchanged value; setting Three while
	    /// Three is chosen paints it unselected and then selected again, so it ends as before.
	    /// </summary>
	    public NumberEnum SelectedNumber {
            
	        get => _selectedElement;
            // The setter clears the old cell before painting the new one, as the tap handlers do.
            set { DeSelectAll(); SetSelectedElement(value); }
	    }

		/// <summary>
		/// Returns the same value as the SelectedNumber getter.
		/// </summary>
		public NumberEnum GetSelectedElement ()
		{ 
			return _selectedElement;
		}

		void SetSelectedElement (NumberEnum num)
		{
			switch (num) {

			case NumberEnum.One: {
					One.BackgroundColor = Color.White;
					OneLabel.TextColor = DinghyColors.ChooserText;
					break;
				}

			case NumberEnum.Two:
				{
					Two.BackgroundColor = Color.White;
					TwoLabel.TextColor = DinghyColors.ChooserText;
					break;
				}

			case NumberEnum.Three:
				{
					Three.BackgroundColor = Color.White;
					ThreeLabel.TextColor = DinghyColors.ChooserText;
					break;
				}

			case NumberEnum.Four:
				{
					Four.BackgroundColor = Color.White;
					FourLabel.TextColor = DinghyColors.ChooserText;
					break;
				}

			case NumberEnum.Five:
				{
					Five.BackgroundColor = Color.White;
					FiveLabel.TextColor = DinghyColors.ChooserText;
					break;
				}
			}

			// Stored even for Empty or an unlisted value, which highlights nothing; the field stays
			// the one record of which cell is painted.
			_selectedElement = num;
		}

		void DeSelectAll ()
		{ 
			// Resets only the cell the field names, so the other cells must already be in their
			// unselected colours; when the field is Empty, nothing changes.
			switch (_selectedElement) {

			case NumberEnum.One:
				{
					One.BackgroundColor = DinghyColors.TransparentBlue;
                    OneLabel.TextColor = Color.White;
					break;
				}
			case NumberEnum.Two:
				{
					Two.BackgroundColor = DinghyColors.TransparentBlue;
					TwoLabel.TextColor = Color.White;
					break;
				}

			case NumberEnum.Three:
				{
					Three.BackgroundColor = DinghyColors.TransparentBlue;
					ThreeLabel.TextColor = Color.White;
					break;
				}

			case NumberEnum.Four:
				{
					Four.BackgroundColor = DinghyColors.TransparentBlue;
					FourLabel.TextColor = Color.White;
					break;
				}

			case NumberEnum.Five:
				{
					Five.BackgroundColor = DinghyColors.TransparentBlue;
					FiveLabel.TextColor = Color.White;
					break;
				}
			}
		}

		void SelectOne (object sender, EventArgs e)
		{
			// Returns early so that tapping the chosen cell again does no repainting.
			if (_selectedElement == NumberEnum.One)
				return;

			DeSelectAll ();
			SetSelectedElement (NumberEnum.One);
		}

		void SelectTwo (object sender, EventArgs e)
		{
			if (_selectedElement == NumberEnum.Two)
				return;

			DeSelectAll ();
			SetSelectedElement (NumberEnum.Two);
		}

		void SelectThree (object sender, EventArgs e)
		{
			if (_selectedElement == NumberEnum.Three)
				return;

			DeSelectAll ();
			SetSelectedElement (NumberEnum.Three);
		}

		void SelectFour (object sender, EventArgs e)
		{
			if (_selectedElement == NumberEnum.Four)
				return;

			DeSelectAll ();
			SetSelectedElement (NumberEnum.Four);
		}

		void SelectFive (object sender, EventArgs e)
		{
			if (_selectedElement == NumberEnum.Five)
				return;

			DeSelectAll ();
			SetSelectedElement (NumberEnum.Five);
		}
	}
}
