/*
 * Runs a two-step sign-in page: the user enters a phone number, email or household id, which is
 * sent to register a token, and then enters the received token to be verified. SubmitCode stores
 * the accepted input in _mobileEmailEntry, and SubmitToken later reuses it, so the first step must
 * succeed before the second. _responseTimer starts in SubmitCode and stops in SubmitToken to time
 * the whole login. Failed responses from either step go through HandleError, which picks a message
 * based on CurrentStep.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dinghy.Common;
using Dinghy.Models;
using Dinghy.Resx;
using Dinghy.Helpers;

namespace Dinghy.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserVerificationPage : BaseContentPage
	{
		public enum Step
		{
			MOBILEEMAILSTEP,
			TOKENSTEP
		}

		private string _mobileEmailEntry;
		private Stopwatch _responseTimer;

		Step _currentStep;
		/// <summary>
		/// Setting the step also drives ShowMobileEmailEntry, so moving to TOKENSTEP hides the
		/// first entry.
		/// </summary>
		public Step CurrentStep
		{
			get { return _currentStep; }
			set 
			{
				_currentStep = value;
				OnPropertyChanged("CurrentStep");
				ShowMobileEmailEntry = (value == Step.MOBILEEMAILSTEP);
			}
		}

		bool _showMobileEmailEntry;
		public bool ShowMobileEmailEntry
		{
			get { return _showMobileEmailEntry; }
			set 
			{
				_showMobileEmailEntry = value;
				// The field is assigned first so that the recomputed IsCodeEntryEnabled sees the
				// new value.
				IsCodeEntryEnabled = false;
				OnPropertyChanged("ShowMobileEmailEntry");
			}
		}

		bool _isRequesting;
		public bool IsRequesting
		{
			get { return _isRequesting; }
			set 
			{
				_isRequesting = value;
				// Same recompute as in ShowMobileEmailEntry; the value written here is ignored by
				// the setter.
				IsCodeEntryEnabled = false;
				OnPropertyChanged("IsRequesting");
			}
		}

		bool _isCodeEntryEnabled;
		public bool IsCodeEntryEnabled
		{
			get { return _isCodeEntryEnabled; }
			set 
			{
				// The incoming value is discarded and the flag is derived instead. For example,
				// IsRequesting false and ShowMobileEmailEntry true gives true, and either
				// condition failing gives false.
				_isCodeEntryEnabled = (!IsRequesting && ShowMobileEmailEntry);
				OnPropertyChanged("IsCodeEntryEnabled");
			}
		}

		readonly string _invalidEmailOrPhoneNumberString = AppResources.ResourceManager.GetString("InvalidEmailOrPhoneNumber");
		readonly string _validEmailOrPhoneNumberString = AppResources.ResourceManager.GetString("ValidEmailOrPhoneNumber");

		private DockProvider _dockProvider;
		private MarketUserProvider marketUserProvider;

		public UserVerificationPage()
		{
			_responseTimer = new Stopwatch();
			marketUserProvider = new MarketUserProvider();
			_dockProvider = new DockProvider();

			InitializeComponent();
			BindingContext = this;

			NavigationPage.SetHasNavigationBar(this, false);

			// Set after BindingContext so the bindings receive the initial visibility and enabled
			// state.
			CurrentStep = Step.MOBILEEMAILSTEP;
		}

        protected override void OnAppearing()
        {
			GASCall.Track_App_Page(Title);
        }

		public void StopAnalyticsTimer()
		{
			_responseTimer.Stop();
			Int64 time = _responseTimer.ElapsedMilliseconds;
			GASCall.Track_User_Timing("Server call", time, "Log in request");
		}

		/// <summary>
		/// Wired as an event handler. IsRequesting stays true on the success path and is cleared
		/// later by HandleMobileEmailEntry.
		/// </summary>
		public async void SubmitCode(object sender, EventArgs eventArgs)
		{
			_responseTimer.Start();
			IsRequesting = true;

			try
			{
				// A null entry becomes "", which GetValidMobileEmailEntry rejects.
				var input = GetValidMobileEmailEntry(UserCode.Text ?? "");

				if (!string.IsNullOrEmpty(input))
				{
					_mobileEmailEntry = input;
					HandleMobileEmailEntry();
					// HandleMobileEmailEntry is async void and is not awaited, so this returns
					// while the request is still running.
					return;
				}
				else
				{
					ResponseLabel.Text = "Vennligst skriv inn gyldig epost eller telefonnummer";
					IsRequesting = false;
				}
			}
			catch (Exception eX)
			{
				await DisplayAlert("Exception:", eX.ToString(), "Dismiss");
			}
		}

		/// <summary>
		/// A household id is returned unchanged, while phone numbers and emails are passed through
		/// their normalizers. Anything else yields "", which the caller treats as invalid.
		/// </summary>
		private string GetValidMobileEmailEntry(string entry)
		{
			string valid = "";

			if (InputValidation.IsValidHouseholdId(entry))
			{
				return entry;
			}
			else if (InputValidation.IsValidNorwegianPhoneNumber(entry))
			{
				valid = InputValidation.GetValidPhoneNumber(entry);
			}
			else if (InputValidation.IsValidEmailAddress(entry))
			{
				valid = InputValidation.GetValidEmailAddress(entry);
			}
			else
			{
				return "";
			}

			return valid;
		}


		private async void HandleMobileEmailEntry()
		{
			ResponseLabel.Text = string.Empty;

			try
			{
				Response<object> validateMobileEmailResponse = await marketUserProvider.ValidateMobileEmailAndRegisterToken(_mobileEmailEntry);

				if (validateMobileEmailResponse.HttpStatusCode == HttpStatusCode.OK)
				{
					// Switching to the token step hides the email and phone entry through the
					// CurrentStep setter.
					CurrentStep = Step.TOKENSTEP;
				}
				else
				{
					HandleError(validateMobileEmailResponse, "uv-8732");
				}
			}
			catch (HttpRequestException)
			{
				SomethingWentWrong("do-8702");
				IsRequesting = false;
				GASCall.Track_App_Exception("Kunne ikke logge inn, fikk ikke kontakt med MarketUser.", true);
				// Returns early because IsRequesting was already cleared above.
				return;
			}
			catch (Exception eX)
			{
				await DisplayAlert("Exception:", eX.ToString(), "Dismiss");
			}

			IsRequesting = false;
		}

		public async void SubmitToken(object sender, EventArgs eventArgs)
		{
			IsRequesting = true;
			ResponseLabel.Text = string.Empty;

			try
			{
				string code = Token.Text;
            
				// Verifies the token against the entry stored in step one.
				Response<object> loginResponse = await marketUserProvider.VerifyToken(_mobileEmailEntry, code);

				if (loginResponse.HttpStatusCode == HttpStatusCode.OK)
				{
					LoginHelper.RedirectToLoginOrMainPage();
				}
				else
				{
					HandleError(loginResponse, "uv-9701");
				}
			}
			catch(Exception eX)
			{
				await DisplayAlert("Exception:", eX.ToString(), "Dismiss");
			}

			IsRequesting = false;
			// Stops the timer started in SubmitCode, whether or not verification succeeded.
			StopAnalyticsTimer();
		}

		private void HandleError(Response<object> response, string code)
		{
			if (response.HttpStatusCode == HttpStatusCode.Forbidden)
			{
				// The same 403 status gets a different message depending on which step sent the
				// request.
				ResponseLabel.Text = (CurrentStep == Step.MOBILEEMAILSTEP) ? "403: There are no users registered with that mobile / email" : "403: The verification code is not correct";
			}
			else if (response.HttpStatusCode == HttpStatusCode.NoContent)
			{
				// A NoContent response replaces the whole main page instead of showing a message.
				Application.Current.MainPage = new SignInPage();
			}
			else if (response.CustomStatusCode == "409")
			{
				ResponseLabel.Text = "No subscription found for the given phone number or email. Contact customer support if the problem persists";
			}
			else 
			{
				SomethingWentWrong("500");
			}
		}

		private void SomethingWentWrong(string code)
		{
			ResponseLabel.Text = string.Format("Noe gikk galt. Vennligst prøv igjen senere. (Feilkode: {0})", code);
		}
	}
}
