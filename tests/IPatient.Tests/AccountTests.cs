using System;
using System.IO;
using System.Linq;
using IPatient.Host;
using IPatient.Services.BO;
using IPatient.ViewModels;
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
        private const string EditGlyph = "\uf044";
        private readonly BackendFixture _backend;

        public AccountTests(BackendFixture backend)
        {
            _backend = backend;
        }

        private void OpenLogin(string mobile)
        {
            Screen.Tab("Account");
            Screen.Tap("Login");
            Screen.Type("Mobile number", mobile);
            Screen.Tap("LOGIN");
        }

        private bool Shows(string text) => Screen.WaitFor(() => Screen.Texts().Contains(text));

        private Backend.Patient Patient(long id) => _backend.Store.FindPatient(id);

        private Models.Patient.Login Stored() => ViewModelLocator.Resolve<IUserService>().GetUser().Result;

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

            Assert.Equal(new long[] { 1001, 1002, 1003 }, Stored().Patients.Select(p => p.ID));
            Assert.Equal(new long[] { 1001, 1002, 1003 }, Root.Instance.Currentuser.Patients.Select(p => p.ID));
            Assert.Equal(new[] { "Ali Raza", "Sana Ali", "Ahmed Ali" }, Root.Instance.FamilyMembers.Select(f => f.Name));
            Assert.Equal("True", App.IsLogin);
            Assert.True(Screen.WaitFor(() => Registered(App.NotificationToken)), "the device was not registered");
            Screen.Tab("Account");
            Assert.True(Shows("Ali Raza"));
        }

        [Fact]
        public void LoginOpensFromHomeServicesReportsAndATestsCartButton()
        {
            Phone.Launch(_backend);
            Screen.Tap("Sampling");
            Assert.True(Screen.WaitFor(() => Screen.Current is Login));
            Screen.Back();
            Screen.Tap("Reports");
            Assert.True(Shows("Please login first to get patients."));
            Screen.Tap("Ok");
            Screen.Tap("Login");
            Assert.True(Screen.WaitFor(() => Screen.Current is Login));
            Screen.Back();
            Screen.Back();
            Screen.Tap("Tests");
            Assert.True(Screen.WaitFor(() => Screen.Current is TestView && Screen.Texts().Contains("Complete Blood Count")));
            var tests = (TestViewModel)Screen.Current.BindingContext;
            tests.ViewFamilyCommand.Execute(Screen.Find("Complete Blood Count").BindingContext);
            Assert.True(Screen.WaitFor(() => Screen.Current is Login));
        }

        [Fact]
        public void LoginRefusesAShortNumberAndAWrongOtp()
        {
            Phone.Launch(_backend);
            OpenLogin("0300123456");
            Assert.True(Shows("Please enter valid number"));
            Screen.Tap("Ok");

            OpenLogin(Ali);
            Assert.True(Screen.WaitFor(() => Screen.Current is OTPAuthenticate));
            Screen.Type("OTP", $"{_backend.Otp(Ali) + 1}");
            Screen.Tap("CONFIRM");
            Assert.True(Shows("OTP is not correct."));
            Screen.Tap("Ok");

            Assert.IsType<OTPAuthenticate>(Screen.Current);
            Assert.Null(Root.Instance.Currentuser);
            Assert.Equal(0, ViewModelLocator.Resolve<IUserService>().UserCount().Result);
        }

        [Fact]
        public void ResendAndCallMeSendNewCodesAndOnlyTheLastConfirms()
        {
            Phone.Launch(_backend);
            OpenLogin(Ali);
            Assert.True(Screen.WaitFor(() => Screen.Current is OTPAuthenticate));
            int sms = _backend.Otp(Ali), sent = _backend.Store.Messages.Count;

            Screen.Tap("Resend OTP");
            Assert.True(Screen.WaitFor(() => _backend.Store.Messages.Count == sent + 1 && !Acr.UserDialogs.UserDialogs.IsLoading));
            Screen.Tap("Call me");
            Assert.True(Screen.WaitFor(() => _backend.Store.Messages.Count == sent + 2 && !Acr.UserDialogs.UserDialogs.IsLoading));
            Assert.StartsWith($"Call to {Ali}", _backend.Store.Messages.Last());
            Screen.Type("OTP", $"{sms}");
            Screen.Tap("CONFIRM");
            Assert.True(Shows("OTP is not correct."));
            Screen.Tap("Ok");
            Screen.Type("OTP", $"{_backend.Otp(Ali)}");
            Screen.Tap("CONFIRM");

            Assert.True(Screen.WaitFor(() => Root.Instance.Currentuser != null && !PopupNavigation.Instance.PopupStack.Any()));
        }

        [Fact]
        public void AddingAFamilyMemberRegistersItAndJoinsTheFamily()
        {
            Phone.SignIn(_backend, "03217654321");
            Screen.Tab("Account");
            Screen.Tap("Manage Family");
            Assert.True(Screen.WaitFor(() => Screen.Current is ManageFamilyView));
            Screen.Tap("adduser");
            Screen.Type("First Name", "Zara");
            Screen.Type("Last Name", "Khan");
            Screen.Type("F/H Name", "Khalid Khan");
            Screen.Pick("Gender", "Female");
            Screen.Pick("Date of Birth", "2015-03-04");
            Screen.Tap("ADD");
            Assert.True(Shows("User successfully added."));
            Screen.Tap("Ok");

            var added = _backend.Store.Family("03217654321").Single(p => p.FirstName == "Zara");
            Assert.Equal(("Khan", (byte)2, new DateTime(2015, 3, 4)), (added.LastName, added.Sex, added.DateOfBirth.Date));
            Assert.Contains(Root.Instance.Currentuser.Patients, p => p.ID == added.ID);
            Assert.Contains(Stored().Patients, p => p.ID == added.ID);
            Assert.True(Shows("Zara Khan"));

            Screen.Tap("adduser");
            Screen.Type("First Name", "Bilal");
            Screen.Type("Last Name", "Khan");
            Screen.Type("F/H Name", "Khalid Khan");
            Screen.Tap("ADD");
            Assert.True(Shows("All fields are required"));
            Screen.Tap("Ok");
            Assert.DoesNotContain(_backend.Store.Family("03217654321"), p => p.FirstName == "Bilal");
            Screen.Pick("Gender", "Male");
            Screen.Tap("ADD");
            Assert.True(Shows("User successfully added."));
            Assert.Equal(1, _backend.Store.Family("03217654321").Single(p => p.FirstName == "Bilal").Sex);
        }

        [Fact]
        public void AnUnregisteredNumberIsPromptedToSignUpWithEveryFieldRequired()
        {
            var pushed = new System.Collections.Generic.List<string>();
            EventHandler<Rg.Plugins.Popup.Events.PopupNavigationEventArgs> record = (s, e) => pushed.Add(e.Page is PromptMessage ? string.Join(" ", Screen.Texts(e.Page)) : e.Page.GetType().Name);
            Phone.Launch(_backend);
            PopupNavigation.Instance.Pushed += record;
            try
            {
                OpenLogin("03009990000");
                Assert.True(Screen.WaitFor(() => Screen.Current is Signup));
            }
            finally
            {
                PopupNavigation.Instance.Pushed -= record;
            }
            Assert.Equal(new[] { "Login", "Given number is not registered. Ok", "Signup" }, pushed);
            Assert.True(Shows("03009990000"));

            Screen.Type("First Name", "Omar");
            Screen.Tap("ADD");
            Assert.True(Shows("All fields are required"));
            Screen.Tap("Ok");
            Screen.Type("Last Name", "Farooq");
            Screen.Type("F/H Name", "Farooq Ahmad");
            Screen.Pick("Gender", "Male");
            Screen.Tap("ADD");
            Assert.True(Shows("User successfully added."));

            Assert.Equal("0", _backend.Store.Family("03009990000").Single().FamilyRelation);
            Assert.Null(Root.Instance.Currentuser);
        }

        [Fact]
        public void LogoutAsksThenRemovesTheDeviceTheStoredUserAndTheCart()
        {
            Phone.SignIn(_backend, Ali);
            Assert.True(Screen.WaitFor(() => Registered(App.NotificationToken)));
            Root.Instance.Cart.Add(new Models.Cart { Family = Root.Instance.FamilyMembers[0], Test = new Models.Tests.Test { ID = 1 } });
            Screen.Tab("Account");
            Assert.True(Shows("03001234567"));

            Screen.Tap("Logout");
            Assert.Equal("Are you sure you want to logout?", FormsPlatform.HeadlessPlatform.Alerts.Last().Message);
            Assert.NotNull(Root.Instance.Currentuser);
            FormsPlatform.HeadlessPlatform.AnswerAlert = a => true;
            Screen.Tap("Logout");

            Assert.True(Screen.WaitFor(() => Screen.Texts().Contains("Login") && !Registered(App.NotificationToken)));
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
            Assert.True(Screen.WaitFor(() => Screen.Current is ManageFamilyView && Screen.Texts().Contains("Ahmed Ali")));

            Screen.Tap(EditGlyph, 1);
            Screen.Pick("Sibling");
            Assert.True(Screen.WaitFor(() => Patient(1003).FamilyRelation == "5"));
            Assert.True(Screen.WaitFor(() => Stored().Patients?.Single(p => p.ID == 1003).FamilyRelation == "5"));
            Assert.True(Shows("Sibling"));

            Screen.Tap(EditGlyph, 3);
            Screen.Pick("Self");
            Assert.True(Shows("you can mark one member of your family as self."));
            Assert.Equal("1", Patient(1002).FamilyRelation);
        }

        [Fact]
        public void CallUsSocialLinksAndAboutUsOpenTheDialerTheAppsAndThePage()
        {
            Phone.Launch(_backend);
            Screen.Tab("Account");
            var console = Console.Out;
            var opened = new StringWriter();
            Console.SetOut(opened);
            try
            {
                foreach (var item in new[] { "Call Us", "Facebook", "Twitter", "Instagram", "LinkedIn", "YouTube" })
                {
                    Screen.Tap(item);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(new[] { "PhoneDialer: 03001234567", "Launcher: fb://page/100000000000", "Launcher: twitter://user?screen_name=BralefenLab",
                "Launcher: instagram://user?username=bralefenlab", "Launcher: linkedin://profile/company/bralefenlab", "Launcher: vnd.youtube://user/BralefenLab" },
                opened.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Where(l => l.StartsWith("Launcher") || l.StartsWith("PhoneDialer")));

            Screen.Tap("About Us");
            Assert.True(Screen.WaitFor(() => Screen.Current is WebControlView));
            var page = Screen.Elements(Screen.Current).OfType<WebView>().Single();
            Assert.Equal("https://emrapi.example/AboutUs.htm", ((UrlWebViewSource)page.Source).Url);
        }

        [Fact]
        public void AHandedOverTokenIsStoredAndRegisteredForTheSignedInUser()
        {
            Phone.SignIn(_backend, Ali);

            App.RegisterPushnotificationToken("push-renewed").Wait();

            Assert.Equal(("push-renewed", "push-renewed"), (App.NotificationToken, App.DeviceId));
            Assert.True(Screen.WaitFor(() => Registered("push-renewed")));
        }

        [Fact]
        public void ATokenHandedOverBeforeTheStoredUserIsLoadedIsRegisteredForIt()
        {
            Phone.SignIn(_backend, Ali);
            Root.Instance.Currentuser = null;

            App.RegisterPushnotificationToken("push-at-launch").Wait();

            Assert.True(Screen.WaitFor(() => Registered("push-at-launch")), "the stored user's device was not registered");
        }
    }
}
