/*
 * Drives the app through its screens with the Screen and Phone helpers, against the backend held
 * by BackendFixture. After each step it checks what the phone shows and what the backend store,
 * the stored user, Root.Instance and App hold. Each test starts from Phone.Launch or Phone.SignIn,
 * and OpenLogin walks the Account tab to the login form. As an xUnit class fixture, one
 * BackendFixture is shared by every test here. Membership in the "App" collection keeps these
 * tests from running in parallel with the other classes in that collection.
 */
using System;
using System.Linq;
using IPatient.Host;
using IPatient.Services.BO;
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace IPatient.Tests
{
    /// <summary>
    /// The account jobs: login with OTP, resend and call, sign-up and family members, the Account
    /// tab and logout, managing relationships, contact and About Us, and the push token.
    /// </summary>
    [Collection("App")]
    public class AccountTests : IClassFixture<BackendFixture>
    {
        private const string Ali = "03001234567";
        /// <summary>
        /// The text of each family row's edit label; the relationship test finds and taps rows by
        /// it.
        /// </summary>
        private const string EditGlyph = "\uf044";
        private readonly BackendFixture _backend;

        public AccountTests(BackendFixture backend)
        {
            _backend = backend;
        }

        /// <summary>
        /// Only submits the number; each caller decides what counts as the outcome, such as the OTP
        /// screen, the sign-up form or the invalid-number alert.
        /// </summary>
        private void OpenLogin(string mobile)
        {
            Screen.Tab("Account");
            Screen.Tap("Login");
            Screen.Type("Mobile number", mobile);
            Screen.Tap("LOGIN");
        }

        /// <summary>
        /// The backend's own record for a patient ID, so a test can check what the server holds and
        /// not only what the app shows.
        /// </summary>
        private Backend.Patient Patient(long id) => _backend.Store.FindPatient(id);

        /// <summary>
        /// Reads Devices under the store's lock. A token counts only when its device is registered
        /// for the Ali number, so a registration under any other number gives false.
        /// </summary>
        private bool Registered(string token)
        {
            lock (_backend.Store)
            {
                return _backend.Store.Devices.TryGetValue(token, out var device) && device.MobileNo == Ali;
            }
        }

        [Fact]
        public void LoginWithTheSmsOtpStoresTheUserAndRegistersTheDevice()
        {
            Phone.SignIn(_backend, Ali);

            Assert.Equal(new long[] { 1001, 1002, 1003 }, Phone.Stored().Patients.Select(p => p.ID));
            Assert.Equal(new long[] { 1001, 1002, 1003 }, Root.Instance.Currentuser.Patients.Select(p => p.ID));
            Assert.Equal(new[] { "Ali Raza", "Sana Ali", "Ahmed Ali" }, Root.Instance.FamilyMembers.Select(f => f.Name));
            Assert.Equal("True", App.IsLogin);
            // Registration completes after the login returns, so it is polled with WaitFor instead
            // of asserted at once.
            Assert.True(Phone.WaitFor(() => Registered(App.NotificationToken)), "the device was not registered");
            Screen.Tab("Account");
            Phone.Shows("Ali Raza");

            // A family with the self flag set but no member with family ID 0 or relation "0".
            Root.Instance.Currentuser = new Models.Patient.Login { IsSelfAvailble = true, Patients = Root.Instance.Currentuser.Patients.Where(p => p.FamilyRelation != "0").ToList() };
            // After Currentuser is replaced, the Account tab must still show the mobile number.
            Phone.Shows("03001234567");
        }

        [Fact]
        public void LoginOpensFromHomeServicesReportsAndATestsCartButton()
        {
            Phone.Launch(_backend);
            Screen.Tap("Sampling");
            Assert.True(Phone.WaitFor(() => Screen.Current is Login));
            Screen.Back();
            Screen.Tap("Reports");
            Phone.Shows("Please login first to get patients.");
            Screen.Tap("Ok");
            Screen.Tap("Login");
            Assert.True(Phone.WaitFor(() => Screen.Current is Login));
            Screen.Back();
            Screen.Back();
            Screen.Tap("Tests");
            // Waits for the test list to load, so the cart tap below lands on TestView.
            Assert.True(Phone.WaitFor(() => Screen.Current is TestView && Phone.Texts().Contains("Complete Blood Count")));
            // The cart button is found by its glyph text. With nobody signed in it must lead to
            // Login and leave the cart empty.
            Screen.Tap("&#xf217;");
            Assert.True(Phone.WaitFor(() => Screen.Current is Login));
            Assert.Empty(Root.Instance.Cart);
        }

        [Fact]
        public void LoginRefusesAShortNumberAndAWrongOtp()
        {
            Phone.Launch(_backend);
            OpenLogin("0300123456");
            Phone.Shows("Please enter valid number");
            Screen.Tap("Ok");

            OpenLogin(Ali);
            Assert.True(Phone.WaitFor(() => Screen.Current is OTPAuthenticate));
            // A code one above the one the backend sent is always wrong: if the SMS carried 4821,
            // this types 4822 and CONFIRM must be refused.
            Screen.Type("OTP", $"{_backend.Otp(Ali) + 1}");
            Screen.Tap("CONFIRM");
            Phone.Shows("OTP is not correct.");
            Screen.Tap("Ok");

            // A refused code leaves the OTP screen open, with no current user and nothing in the
            // user service.
            Assert.IsType<OTPAuthenticate>(Screen.Current);
            Assert.Null(Root.Instance.Currentuser);
            Assert.Equal(0, ViewModelLocator.Resolve<IUserService>().UserCount().Result);
        }

        [Fact]
        public void ResendAndCallMeSendNewCodesAndOnlyTheLastConfirms()
        {
            Phone.Launch(_backend);
            OpenLogin(Ali);
            Assert.True(Phone.WaitFor(() => Screen.Current is OTPAuthenticate));
            // sms keeps the first code, and sent is the backend's message count, so each resend
            // and call must show up as exactly one more message.
            int sms = _backend.Otp(Ali), sent = _backend.Store.Messages.Count;

            Screen.Tap("Resend OTP");
            // The wait also requires the loading dialog to be gone before the next tap.
            Assert.True(Phone.WaitFor(() => _backend.Store.Messages.Count == sent + 1 && !Acr.UserDialogs.UserDialogs.IsLoading));
            Screen.Tap("Call me");
            Assert.True(Phone.WaitFor(() => _backend.Store.Messages.Count == sent + 2 && !Acr.UserDialogs.UserDialogs.IsLoading));
            Assert.StartsWith($"Call to {Ali}", _backend.Store.Messages.Last());
            // The first SMS code is stale by now and must be refused; only the latest code from
            // the backend confirms.
            Screen.Type("OTP", $"{sms}");
            Screen.Tap("CONFIRM");
            Phone.Shows("OTP is not correct.");
            Screen.Tap("Ok");
            Screen.Type("OTP", $"{_backend.Otp(Ali)}");
            Screen.Tap("CONFIRM");

            // Success means a current user and an empty popup stack, so the OTP popup has closed.
            Assert.True(Phone.WaitFor(() => Root.Instance.Currentuser != null && !PopupNavigation.Instance.PopupStack.Any()));
        }

        [Fact]
        public void AddingAFamilyMemberRegistersItAndJoinsTheFamily()
        {
            Phone.SignIn(_backend, "03217654321");
            Screen.Tab("Account");
            Screen.Tap("Manage Family");
            Assert.True(Phone.WaitFor(() => Screen.Current is ManageFamilyView));
            Screen.Tap("adduser");
            Screen.Type("First Name", "Zara");
            Screen.Type("Last Name", "Khan");
            Screen.Type("F/H Name", "Khalid Khan");
            Screen.Pick("Gender", "Female");
            Screen.Pick("Date of Birth", "2015-03-04");
            Screen.Tap("ADD");
            Phone.Shows("User successfully added.");
            Screen.Tap("Ok");

            var added = _backend.Store.Family("03217654321").Single(p => p.FirstName == "Zara");
            // Female is stored as Sex 2. Only the Date part is compared, so the time of day cannot
            // fail the check.
            Assert.Equal(("Khan", (byte)2, new DateTime(2015, 3, 4)), (added.LastName, added.Sex, added.DateOfBirth.Date));
            Assert.Contains(Root.Instance.Currentuser.Patients, p => p.ID == added.ID);
            Assert.Contains(Phone.Stored().Patients, p => p.ID == added.ID);
            Phone.Shows("Zara Khan");

            Screen.Tap("adduser");
            Screen.Type("First Name", "Bilal");
            Screen.Type("Last Name", "Khan");
            Screen.Type("F/H Name", "Khalid Khan");
            // Gender is left unpicked for Bilal, so the form refuses and nothing reaches the
            // backend until Male is picked.
            Screen.Tap("ADD");
            Phone.Shows("All fields are required");
            Screen.Tap("Ok");
            Assert.DoesNotContain(_backend.Store.Family("03217654321"), p => p.FirstName == "Bilal");
            Screen.Pick("Gender", "Male");
            Screen.Tap("ADD");
            Phone.Shows("User successfully added.");
            // Male is stored as Sex 1.
            Assert.Equal(1, _backend.Store.Family("03217654321").Single(p => p.FirstName == "Bilal").Sex);
        }

        [Fact]
        public void AnUnregisteredNumberIsPromptedToSignUpWithEveryFieldRequired()
        {
            var pushed = new System.Collections.Generic.List<string>();
            // Records each popup pushed: a PromptMessage as its visible texts joined by spaces,
            // any other popup as its type name. This lets the order of Login, the not-registered
            // prompt and Signup be checked.
            EventHandler<Rg.Plugins.Popup.Events.PopupNavigationEventArgs> record = (s, e) => pushed.Add(e.Page is PromptMessage ? string.Join(" ", Phone.Texts(e.Page)) : e.Page.GetType().Name);
            Phone.Launch(_backend);
            // Subscribed only after Launch, so only popups pushed from the login onward are
            // recorded.
            PopupNavigation.Instance.Pushed += record;
            try
            {
                OpenLogin("03009990000");
                Assert.True(Phone.WaitFor(() => Screen.Current is Signup && pushed.LastOrDefault() == "Signup"));
            }
            finally
            {
                // Unsubscribed in finally, so a failed wait does not leave the handler on the
                // shared PopupNavigation.Instance.
                PopupNavigation.Instance.Pushed -= record;
            }
            Assert.Equal(new[] { "Login", "Given number is not registered. Ok", "Signup" }, pushed);
            // The sign-up form shows the number that was entered at login.
            Phone.Shows("03009990000");

            Screen.Type("First Name", "Omar");
            Screen.Tap("ADD");
            Phone.Shows("All fields are required");
            Screen.Tap("Ok");
            Screen.Type("Last Name", "Farooq");
            Screen.Type("F/H Name", "Farooq Ahmad");
            Screen.Pick("Gender", "Male");
            Screen.Tap("ADD");
            Phone.Shows("User successfully added.");

            // A sign-up creates the family's single member with relation "0" and logs nobody in.
            Assert.Equal("0", _backend.Store.Family("03009990000").Single().FamilyRelation);
            Assert.Null(Root.Instance.Currentuser);
        }

        [Fact]
        public void WithTheServerUnreachableALoginFindsNoPatientsAndOffersTheSignUp()
        {
            Phone.Launch(_backend);
            Phone.Unreachable();
            try
            {
                OpenLogin(Ali);
                // With the server unreachable the login finds no patients, and the sign-up form
                // opens as it does for an unregistered number.
                Assert.True(Phone.WaitFor(() => Screen.Current is Signup));
            }
            finally
            {
                // Restored in finally, so later tests that share App reach the fixture's backend
                // again even when the wait fails.
                App.BackendUrl = _backend.Url;
            }
            Assert.Null(Root.Instance.Currentuser);
        }

        [Fact]
        public void LogoutAsksThenRemovesTheDeviceTheStoredUserAndTheCart()
        {
            Phone.SignIn(_backend, Ali);
            Assert.True(Phone.WaitFor(() => Registered(App.NotificationToken)));
            // A cart item is added directly, so the logout can be seen to empty the cart.
            Root.Instance.Cart.Add(new Models.Cart { Family = Root.Instance.FamilyMembers[0], Test = new Models.Tests.Test { ID = 1 } });
            Screen.Tab("Account");
            Phone.Shows("03001234567");

            Screen.Tap("Logout");
            Assert.Equal("Are you sure you want to logout?", FormsPlatform.HeadlessPlatform.Alerts.Last().Message);
            // Before AnswerAlert is set, the confirmation does not log out, so the user is still
            // there after the first tap.
            Assert.NotNull(Root.Instance.Currentuser);
            FormsPlatform.HeadlessPlatform.AnswerAlert = a => true;
            Screen.Tap("Logout");

            // Logout unregisters the device on the backend, so that is polled together with the
            // Login button coming back.
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Login") && !Registered(App.NotificationToken)));
            Assert.Equal(0, ViewModelLocator.Resolve<IUserService>().UserCount().Result);
            Assert.Equal("False", App.IsLogin);
            Assert.Null(Root.Instance.Currentuser);
            Assert.Null(Root.Instance.FamilyMembers);
            Assert.Empty(Root.Instance.Cart);
        }

        [Fact]
        public void ARelationshipChangeIsSentAndStoredButASecondSelfIsRefused()
        {
            Phone.SignIn(_backend, Ali);
            Screen.Tab("Account");
            Screen.Tap("Manage Family");
            Assert.True(Phone.WaitFor(() => Screen.Current is ManageFamilyView && Phone.Texts().Contains("Ahmed Ali")));

            // The second argument chooses among the rows' edit glyphs. The backend check below
            // shows the relation picker opened is the one for patient 1003.
            Screen.Tap(EditGlyph, 1);
            Screen.Pick("Sibling");
            // Sibling is stored as relation "5". It is checked on the server and then in the
            // stored user, and each change arrives asynchronously.
            Assert.True(Phone.WaitFor(() => Patient(1003).FamilyRelation == "5"));
            Assert.True(Phone.WaitFor(() => Phone.Stored().Patients?.Single(p => p.ID == 1003).FamilyRelation == "5"));
            Phone.Shows("Sibling");

            Screen.Tap(EditGlyph, 3);
            Screen.Pick("Self");
            Phone.Shows("you can mark one member of your family as self.");
            // A second Self is refused with a message, and the backend keeps patient 1002's
            // relation "1".
            Assert.Equal("1", Patient(1002).FamilyRelation);

            // The row's relation list is reset, which clears its selection.
            Screen.Tap("Ok");
            // ElementAt(2) is zero-based, so this takes the third edit glyph's row. Putting the
            // list back must not send a relation change, so 1002 stays "1".
            var row = (StackLayout)Screen.Elements(Screen.Current).OfType<Label>().Where(l => l.Text == EditGlyph).ElementAt(2).Parent;
            row.Children.OfType<Picker>().Single().ItemsSource = ((ViewModels.ManageFamilyViewModel)Screen.Current.BindingContext).RelationshipList;
            Assert.Equal("1", Patient(1002).FamilyRelation);
        }

        [Fact]
        public void CallUsSocialLinksAndAboutUsOpenTheDialerTheAppsAndThePage()
        {
            Phone.Launch(_backend);
            Screen.Tab("Account");
            // The dialer and launcher stubs each print one line per open, so the six taps are
            // checked through what is printed while they run.
            var opened = Phone.Printed("Launcher: vnd.youtube", () =>
            {
                foreach (var item in new[] { "Call Us", "Facebook", "Twitter", "Instagram", "LinkedIn", "YouTube" })
                {
                    Screen.Tap(item);
                }
            });
            // Only the Launcher and PhoneDialer lines are compared, in the order of the taps.
            Assert.Equal(new[] { "PhoneDialer: 03001234567", "Launcher: fb://page/100000000000", "Launcher: twitter://user?screen_name=BralefenLab",
                "Launcher: instagram://user?username=bralefenlab", "Launcher: linkedin://profile/company/bralefenlab", "Launcher: vnd.youtube://user/BralefenLab" },
                opened.Where(l => l.StartsWith("Launcher") || l.StartsWith("PhoneDialer")));

            Screen.Tap("About Us");
            Assert.True(Phone.WaitFor(() => Screen.Current is WebControlView));
            var page = Screen.Elements(Screen.Current).OfType<WebView>().Single();
            // About Us must load a URL source with exactly this address.
            Assert.Equal("https://emrapi.example/AboutUs.htm", ((UrlWebViewSource)page.Source).Url);
        }

        [Fact]
        public void ATokenHandedOverBeforeTheStoredUserIsLoadedIsStoredAndRegisteredForIt()
        {
            Phone.SignIn(_backend, Ali);
            // Clearing Currentuser imitates a token arriving before the stored user is loaded.
            Root.Instance.Currentuser = null;

            // Wait blocks until the handover finishes. The token must then become both
            // NotificationToken and DeviceId, and the stored user's registration with it is
            // polled.
            App.RegisterPushnotificationToken("push-at-launch").Wait();

            Assert.Equal(("push-at-launch", "push-at-launch"), (App.NotificationToken, App.DeviceId));
            Assert.True(Phone.WaitFor(() => Registered("push-at-launch")), "the stored user's device was not registered");
        }
    }
}
