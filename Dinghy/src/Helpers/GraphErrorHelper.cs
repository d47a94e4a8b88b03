/*
 * Decides what to show when day, month or year consumption data is missing, using the static
 * DataStatus flags rather than the passed Consumption objects. Each Handle method has the same
 * three outcomes: when both periods lack data it returns a full error message naming them, when
 * only the current period lacks data on a picker request it shows an alert and returns a partial
 * error with no message, and otherwise it returns no error. The Consumption values are used only
 * for the dates in the text.
 */
using System;
using Dinghy.Models;
using Dinghy.Resx;
using Xamarin.Forms;

namespace Dinghy.Helpers
{
    public class GraphErrorHelper
    {
        public static ErrorResponse HandleDayData(ContentPage page, Consumption CurrentDay, Consumption PreviousDay, bool isPickerRequest) {
            // Builds text such as "05. March 2024"; the month name follows the current culture.
            string dateCurrentDay = CurrentDay.DateTime.ToString("dd") + ". " + CurrentDay.DateTime.ToString("MMMM") + " " + CurrentDay.DateTime.Year.ToString();
            string datePreviousDay = PreviousDay.DateTime.ToString("dd") + ". " + PreviousDay.DateTime.ToString("MMMM") + " " + PreviousDay.DateTime.Year.ToString();
            if (!DataStatus.ConsumptionCurrentDay && !DataStatus.ConsumptionPreviousDay)
            {
                string errorMessage = AppResources.NoAvailableDataFor + " " + datePreviousDay;

                // Only the day of month is compared, so 5 March and 5 February count as the same
                // day and only the previous date is named.
                if (CurrentDay.DateTime.Day != PreviousDay.DateTime.Day)
                {
                    errorMessage += " " + AppResources.Or + " " + dateCurrentDay;
                }

                return GetErrorResponse(errorMessage, false);
            }
            else if (!DataStatus.ConsumptionCurrentDay && isPickerRequest)
            {
                var missingDataMessage = AppResources.DataFor + " " + dateCurrentDay + " " + AppResources.IsNotAvailable;
                displayMissingDataAlert(page, missingDataMessage);

                // The message was already shown in the alert, so the response carries none and
                // only flags the partial error.
                return GetErrorResponse(null, true);
            }
            
            return GetErrorResponse(null, false);
        }



        public static ErrorResponse HandleMonthData(ContentPage page, Consumption CurrentMonth, Consumption PreviousMonth, bool isPickerRequest)
        {
            if (!DataStatus.ConsumptionCurrentMonth && !DataStatus.ConsumptionPreviousMonth)
            {
                string errorMessage = AppResources.NoAvailableDataFor + " " + PreviousMonth.DateTime.ToString("MMMM");

                // Only the month number is compared, so the same month in different years names
                // just the previous one.
                if (CurrentMonth.DateTime.Month != PreviousMonth.DateTime.Month)
                {
                    errorMessage += " " + AppResources.Or + " " + CurrentMonth.DateTime.ToString("MMMM");
                }

                return GetErrorResponse(errorMessage, false);
            }
            else if (!DataStatus.ConsumptionCurrentMonth & isPickerRequest)
            {
                var missingDataMessage = AppResources.DataFor + " " + CurrentMonth.DateTime.ToString("MMMM") + " " + AppResources.IsNotAvailable;
                displayMissingDataAlert(page, missingDataMessage);

                return GetErrorResponse(null, true);
            }

            return GetErrorResponse(null, false);
        }

        public static ErrorResponse HandleYearData(ContentPage page, Consumption CurrentYear, Consumption PreviousYear, bool isPickerRequest)
        {
            if (!DataStatus.ConsumptionCurrentYear && !DataStatus.ConsumptionPreviousYear)
            {
                string errorMessage = AppResources.NoAvailableDataFor + " " + PreviousYear.DateTime.Year.ToString();

                if (CurrentYear.DateTime.Year != PreviousYear.DateTime.Year)
                {
                    errorMessage += " " + AppResources.Or + " " + CurrentYear.DateTime.Year.ToString();
                }
                return GetErrorResponse(errorMessage, false);
            }
            else if (!DataStatus.ConsumptionCurrentYear && isPickerRequest)
            {
                var missingDataMessage = AppResources.DataFor + " " + CurrentYear.DateTime.Year.ToString() + " " + AppResources.IsNotAvailable;
                displayMissingDataAlert(page, missingDataMessage);

                return GetErrorResponse(null, true);
            }

            return GetErrorResponse(null, false);
        }

        /// <summary>
        /// async void, so the Handle methods return their response without waiting for the alert to
        /// be dismissed.
        /// </summary>
        public static async void displayMissingDataAlert(ContentPage page, string message)
        {
            var title = AppResources.LackOfData;
            var ok = AppResources.Ok.ToUpper();

            await page.DisplayAlert(title, message, ok);
        }

        /// <summary>
        /// A null ErrorMessage means no full error text; IsPartiallyError marks the alert-only
        /// case.
        /// </summary>
        public static ErrorResponse GetErrorResponse(string errorMessage, bool isPartiallyError) {
            return new ErrorResponse() { ErrorMessage = errorMessage, IsPartiallyError = isPartiallyError};
        }

    }
}
