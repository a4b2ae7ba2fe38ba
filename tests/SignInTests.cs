/*
 * These tests drive the sign-in scene from end to end against a LocalServer that each test owns.
 * Start builds a fresh scene holding the API object, the sign-in windows, three topic buttons and
 * the menu, then returns the topic-button component. Tests fill input fields, call SignInManager
 * methods and poll with Wait until the server's replies change the shown text, animator states or
 * stored data. Passing restart keeps the persistent data folder, so the credentials and statuses
 * written by one run are visible to the next Start. The tests check auto sign-in and the local
 * status fallback this way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.ApplicationUtils;
using WelmeLin.InteractiveObjects;
using WelmeLin.Objectives;
using WelmeLin.Platforms;
using WelmeLin.Sequences;
using WelmeLin.Stubs;
using WelmeLin.UI;
using WelmeLin.UserProfile;
using WelmeLin.WelmeLin;
using Xunit;
using static WelmeLin.Tests.SceneHelper;

namespace WelmeLin.Tests
{
    /// <summary>Sign-in, enrolments, topic selection and the menu, against the local service stand-in.</summary>
    public class SignInTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own server, because xUnit makes a new class instance per test, and
        /// Dispose shuts that server down when the test ends.
        /// </summary>
        private readonly LocalServer _server = new LocalServer();
        /// <summary>
        /// The singleton is read on every use, so calls made after a later Start reach the manager
        /// of the scene that is current then.
        /// </summary>
        private SignInManager SignIn => SignInManager.Instance;
        /// <summary>
        /// Returns the text of the named UI Text object. The tests use it to read the error reason
        /// and the error type.
        /// </summary>
        private static string Shown(string name) => Host.Find(name).GetComponent<Text>().text;

        public void Dispose() { _server.Dispose(); }

        /// <summary>The sign-in scene (restarting the app keeps the data folder): the APICalls object, the sign-in
        /// windows, the topic buttons and the menu.</summary>
        private ToggleInteractiveTopicButtons Start(Platform platform, bool restart = false, string baseUrl = null)
        {
            // The path is saved before New(platform). On restart it is put back, so the new scene
            // reads the files the previous scene wrote.
            var data = Application.persistentDataPath;
            New(platform);
            if (restart)
                Application.persistentDataPath = data;
            // This is assigned inside the Load callback and stays null until Host.Load runs it.
            ToggleInteractiveTopicButtons buttons = null;
            Host.Load(() =>
            {
                Obj("_Persistent Player").AddComponent<PlatformManager>();
                var managers = Obj("Managers");
                managers.AddComponent<PauseManager>();
                managers.AddComponent<SceneManager>();
                // The Fade image is the one whose alpha the topic test samples while a scene
                // change fades out and back in.
                managers.Add<FadeManager>("_image", Add<Image>("Fade", managers));
                var api = Obj("API");
                // Every API object these tests build carries this tag, next to an
                // AuthenticationManager and an APICalls aimed at the server.
                api.tag = "APICalls";
                // The tests expect a Completed status to give the padlock its Completed state, and
                // a Started status to give it the Unlocked state.
                api.Add<AuthenticationManager>("skillStatus_Completed", "Completed", "skillStatus_Enrolled", "Enrolled", "skillStatus_Started", "Started");
                // A test can pass baseUrl to point the requests at an address that fails. This
                // exercises the no-connection error.
                api.Add<APICalls>("_baseUrl", baseUrl ?? _server.BaseUrl);
                var ui = Obj("Sign In");
                InputField Field(string name) => Add<InputField>(name, ui);
                Animator Window(string name) => Add<Animator>(name, ui);
                GameObject Part(string name) => Obj(name, ui);
                // Each pair is a SignInManager field name followed by the object created for it.
                // The created objects keep these names, so the tests can find them again with
                // Host.Find.
                var signIn = ui.Add<SignInManager>("_emailInputField", Field("Email"), "_passwordInputField", Field("Password"),
                    "_SignUpEmailInputField", Field("Sign Up Email"), "_SignUpPasswordInputField", Field("Sign Up Password"),
                    "_SignUpFirstName", Field("First Name"), "_SignUpLastName", Field("Last Name"),
                    "signInWindow", Window("Sign In Window"), "signUpWindow", Window("Sign Up Window"), "tsAndCsWindow", Window("Terms Window"),
                    "ErrorWindow", Part("Error Window"), "ErrorReason", Add<Text>("Error Reason", ui), "typeOfError", Add<Text>("Error Type", ui),
                    "signinFailedAnimator", Window("Failed"), "arrow", Part("Arrow"), "loadingCircle", Part("Loading"),
                    "arrow_SignUp", Part("Arrow Sign Up"), "loadingCircle_SignUp", Part("Loading Sign Up"),
                    "signUpButton", Add<Button>("Sign Up", ui), "signInButton", Add<Button>("Sign In", ui),
                    "goToSignUpButton", Add<Button>("Go To Sign Up", ui), "goToSignInButton", Add<Button>("Go To Sign In", ui),
                    "autoSignInScreen", Part("Auto Sign In"));
                // The auto sign-in screen starts hidden. When a restart test finds it active,
                // AutoSignInManager has switched it on.
                Host.Find("Auto Sign In").SetActive(false);
                ui.Add<AutoSignInManager>("signInManager", signIn);

                // The order fixes the indexes the tests use: 0 is fa_drsabcd, 1 is fa_cpr and 2 is
                // fa_defib. So _topicButtons[1] is the CPR button.
                var topics = new List<ToggleInteractiveTopicButtons.TopicButton>();
                foreach (var id in new[] { "fa_drsabcd", "fa_cpr", "fa_defib" })
                {
                    var button = Obj(id);
                    var proxy = button.AddComponent<InteractiveButtonProxy>();
                    var padlock = Add<Animator>("Padlock", button);
                    // The tests read the padlock's CurrentState ("Locked", "Unlocked" or
                    // "Completed") and the Purchase child's active flag to see how each button was
                    // set.
                    topics.Add(new ToggleInteractiveTopicButtons.TopicButton
                    {
                        TopicId = id, ButtonProxy = proxy, PadLock = padlock,
                        PurchaseButton = Obj("Purchase", button), LockedBackground = Obj("Locked", button), UnlockedBackground = Obj("Unlocked", button),
                    });
                }
                var window = Obj("Topic Selection");
                // The window starts inactive. The enrolment test expects InternalPlay to show it.
                window.SetActive(false);
                // The component sits on a root-level Sequence's object. The tests call
                // InternalPlay on it directly instead of playing the sequence.
                var sequence = Add<Sequence>("Topics", null);
                buttons = sequence.gameObject.Add<ToggleInteractiveTopicButtons>("_topicButtons", topics, "topicSelectionWindow", window);

                var menu = Obj("Menu");
                Button MenuButton(string name) => Add<Button>(name, menu);
                // The feedback value has no scheme. The menu test expects it to be opened with
                // "mailto:" in front.
                menu.Add<Menu>("_myAccountUrl", "https://account.invalid/me", "_helpUrl", "https://help.invalid", "_FeedbackUrl", "feedback@invalid",
                    "_menuPanel", Obj("Menu Panel", menu), "_menuButton", MenuButton("Menu Button"), "_closeMenuButton", MenuButton("Close Menu"),
                    "_myAccountButton", MenuButton("My Account"), "_topicSelectionButton", MenuButton("Topic Selection Button"),
                    "_helpButton", MenuButton("Help"), "_feedbackButton", MenuButton("Feedback"), "_signOutButton", MenuButton("Sign Out"));
            });
            // One frame is run before returning, so each test starts from a scene that has already
            // updated once.
            Host.Frame();
            return buttons;
        }

        /// <summary>
        /// Sets the text of each named InputField in the order given.
        /// </summary>
        private void Fill(params (string field, string text)[] fields)
        {
            foreach (var (field, text) in fields)
                Host.Find(field).GetComponent<InputField>().text = text;
        }

        private void SignUp(string email, string password)
        {
            // Only the email and password vary between calls. GetToken then sends the sign-up
            // request built from these four fields.
            Fill(("Sign Up Email", email), ("Sign Up Password", password), ("First Name", "Ada"), ("Last Name", "Lovelace"));
            SignIn.GetToken();
        }

        /// <summary>
        /// No signed-in flag is read here. A completed sign-in is recognised by the terms window's
        /// animator reaching "SlideOut".
        /// </summary>
        private static bool SignedIn() => Host.Find("Terms Window").GetComponent<Animator>().CurrentState == "SlideOut";

        /// <summary>
        /// Runs up to 10 seconds of real time against the condition, then evaluates it once more. A
        /// timeout therefore returns false and fails the assert.
        /// </summary>
        private static bool Wait(Func<bool> condition)
        {
            Host.RunRealTime(10f, condition);
            return condition();
        }

        [Fact]
        public void NewUserSignsUpAndIsSignedIn()
        {
            Start(Platform.Mobile);
            SignInObjective objective = null;
            // The objective sits under its own ObjectivesManager, with ShowTooltip set to false.
            Host.Load(() => objective = Add<SignInObjective>("Sign in", Obj("Objectives").Add<ObjectivesManager>().gameObject, "ShowTooltip", false));
            // The objective begins before the sign-up, so the completion it reports comes from
            // this sign-up.
            objective.Begin();
            SignUp("ada@example.invalid", "engine");
            Assert.True(Wait(() => objective.IsComplete));
            Assert.True(_server.HasAccount("ada@example.invalid"));
            Assert.Equal("SlideOut", Host.Find("Sign Up Window").GetComponent<Animator>().CurrentState);
            Assert.Equal(1, PlayerPrefs.GetInt("HasLoggedInBefore"));
            // Read returns the credentials stored in the data folder, and after a sign-up the user
            // field holds the email.
            Assert.Equal("ada@example.invalid", AuthenticationManager.Read().user);
            Assert.False(Host.Find("Error Window").activeSelf);
        }

        [Fact]
        public void SignInFailuresSayWhy()
        {
            Start(Platform.Mobile);
            SignUp("ada@example.invalid", "engine");
            Assert.True(Wait(SignedIn));

            // Empty fields are rejected without a request. The error is already shown on the next
            // line, with no Wait.
            Fill(("Email", ""), ("Password", ""));
            SignIn.AttemptSignIn();
            Assert.Equal(SignIn.usernameOrPassword_Error, Shown("Error Reason"));
            Assert.True(Host.Find("Error Window").activeSelf);

            // The reason text is cleared so that the Wait below only passes on the server's reply
            // to the wrong password, not on the previous message.
            Host.Find("Error Reason").GetComponent<Text>().text = "";
            Fill(("Email", "ada@example.invalid"), ("Password", "wrong"));
            SignIn.AttemptSignIn();
            Assert.True(Wait(() => Shown("Error Reason") != ""));
            Assert.Equal(SignIn.usernameOrPassword_Error, Shown("Error Reason"));
            // After the failed attempt the sign-in button can be pressed again.
            Assert.True(SignIn.signInButton.interactable);

            // A second sign-up with an email that already has an account reports that the account
            // exists, and marks the error as a sign-up error.
            SignUp("ada@example.invalid", "again");
            Assert.True(Wait(() => Shown("Error Reason") == SignIn.accountAlreadyExists_Error));
            Assert.Equal(SignIn.typeOfError_SignUp, Shown("Error Type"));

            // With reachability set to NotReachable, the no-connection error appears straight
            // away.
            Application.internetReachability = NetworkReachability.NotReachable;
            SignIn.AttemptSignIn();
            Assert.Equal(SignIn.noConnection_Error, Shown("Error Reason"));

            // This fresh scene points at a base URL that the test expects to end in the same
            // no-connection error. The test waits because the result only appears later.
            Start(Platform.Mobile, baseUrl: "http://127.0.0.1:9");
            Fill(("Email", "ada@example.invalid"), ("Password", "engine"));
            SignIn.AttemptSignIn();
            Assert.True(Wait(() => Shown("Error Reason") != ""));
            Assert.Equal(SignIn.noConnection_Error, Shown("Error Reason"));
        }

        [Fact]
        public void TopicsUnlockFromEnrolmentsAndASelectedTopicLoadsItsScene()
        {
            var buttons = Start(Platform.Mobile);
            SignUp("ada@example.invalid", "engine");
            Assert.True(Wait(SignedIn));
            // Before any enrolment the CPR button (index 1) cannot be pressed and shows "Locked".
            buttons.InternalPlay();
            Assert.False(buttons._topicButtons[1].ButtonProxy.CanPress);
            Assert.Equal("Locked", buttons._topicButtons[1].PadLock.CurrentState);

            // The enrolment is added after sign-up, so a new sign-in is needed to fetch it. The
            // list growing to one entry shows that it arrived.
            _server.Enrol("ada@example.invalid", "CPR");
            SignIn.AttemptSignIn();
            Assert.True(Wait(() => Host.Find("API").GetComponent<APICalls>().enrolmentIDNamesToUpdate.Count == 1));
            buttons.InternalPlay();
            Assert.True(Host.Find("Topic Selection").activeSelf);
            Assert.True(buttons._topicButtons[1].ButtonProxy.CanPress);
            Assert.Equal("Unlocked", buttons._topicButtons[1].PadLock.CurrentState);
            Assert.False(buttons._topicButtons[1].PurchaseButton.activeSelf);
            Assert.Equal("Locked", buttons._topicButtons[2].PadLock.CurrentState);

            // A second user with no enrolments empties the list, and CPR locks again. The buttons
            // follow the user who is signed in now.
            SignUp("bea@example.invalid", "second");
            Assert.True(Wait(() => Host.Find("API").GetComponent<APICalls>().enrolmentIDNamesToUpdate.Count == 0));
            buttons.InternalPlay();
            Assert.False(buttons._topicButtons[1].ButtonProxy.CanPress);
            Assert.Equal("Locked", buttons._topicButtons[1].PadLock.CurrentState);

            Sequence finish = null;
            // Playing Finish makes UpdateProgress record fa_drsabcd as finished for the current
            // user. After the restart that shows as a Completed padlock at index 0 and a stored
            // drsabcd_status of "Completed".
            Host.Load(() => (finish = Add<Sequence>("Finish", null)).gameObject.Add<UpdateProgress>("updatingofTopics",
                Obj("Progress").Add<UpdatingOfTopics>("_baseUrl", _server.BaseUrl, "_topicId", "fa_drsabcd")));
            finish.Play();
            Host.Frame();
            buttons = Start(Platform.Mobile, restart: true);
            var signedIn = false;
            // The handler is attached after Start returns. The restart's automatic sign-in is
            // still pending then, so the Wait can catch the event.
            SignIn.OnSignedIn += () => signedIn = true;
            Assert.True(Wait(() => signedIn));
            buttons.InternalPlay();
            Assert.Equal("Completed", buttons._topicButtons[0].PadLock.CurrentState);
            Assert.Equal("Completed", AuthenticationManager.Read().drsabcd_status);
            Assert.Equal("Locked", buttons._topicButtons[1].PadLock.CurrentState);

            UnityEngine.SceneManagement.SceneManager.Register("CPR", () => Obj("CPR Room"));
            Topic cpr = null;
            Sequence selected = null;
            Host.Load(() =>
            {
                // The topic loads the scene registered as "CPR" above. Selecting it plays the
                // Selected sequence and then waits _loadDelay before loading.
                cpr = Add<Topic>("CPR Topic", null, "_topicName", "CPR", "_sceneName", "CPR");
                selected = Add<Sequence>("Selected", null);
                Add<WaitDuration>("Pause", selected.gameObject, "_seconds", 0.5f);
                Obj("Topics").Add<TopicsManager>("_onSelectTopicSequence", selected, "_allTopics", new List<Topic> { cpr }, "_loadDelay", 0.5f);
            });
            var loaded = 0;
            SceneManager.Instance.SceneLoadedEvent += () => loaded++;
            // Timeline: the 0.5 s pause ends by 0.6 s, so Selected is complete. At 1.1 s the fade
            // is partway, with alpha between 0.2 and 0.9, and nothing has loaded. By 1.7 s the CPR
            // scene has loaded once and replaced the sign-in scene. By 2.8 s the fade is back to
            // 0.
            cpr.SelectTopic(null);
            Host.Run(0.6f);
            Assert.True(selected.IsComplete);
            Host.Run(0.5f);
            Assert.InRange(Host.Find("Fade").GetComponent<Image>().color.a, 0.2f, 0.9f);
            Assert.Equal(0, loaded);
            Host.Run(0.6f);
            Assert.Equal(1, loaded);
            Assert.NotNull(Host.Find("CPR Room"));
            Assert.Null(Host.Find("Sign In"));
            Host.Run(1.1f);
            Assert.Equal(0f, Host.Find("Fade").GetComponent<Image>().color.a, 2);
        }

        [Fact]
        public void StatusesDecideTheButtonsWithTheLocalStatusAsFallback()
        {
            var buttons = Start(Platform.Mobile);
            SignUp("ada@example.invalid", "engine");
            // These enrolments are added after sign-up but before the Wait. A Completed status
            // gives the Completed padlock, and a Started status gives Unlocked.
            _server.Enrol("ada@example.invalid", "CPR", "Completed");
            _server.Enrol("ada@example.invalid", "Defib", "Started");
            Assert.True(Wait(SignedIn));
            buttons.InternalPlay();
            Assert.Equal("Completed", buttons._topicButtons[1].PadLock.CurrentState);
            Assert.Equal("Unlocked", buttons._topicButtons[2].PadLock.CurrentState);

            // There is no Wait after the restart, so InternalPlay runs before any sign-in
            // completes. The same states must therefore come from the statuses stored by the
            // previous run.
            buttons = Start(Platform.Mobile, restart: true);
            buttons.InternalPlay();
            Assert.Equal("Completed", buttons._topicButtons[1].PadLock.CurrentState);
            Assert.Equal("Unlocked", buttons._topicButtons[2].PadLock.CurrentState);

            // On VR every topic is unlocked, whatever the enrolments are.
            buttons = Start(Platform.VR);
            buttons.InternalPlay();
            Assert.All(buttons._topicButtons, b => Assert.Equal("Unlocked", b.PadLock.CurrentState));
        }

        [Fact]
        public void FinishedTopicIsRecordedOnTheServiceAndLocally()
        {
            Start(Platform.Mobile);
            // The enrolments exist before the account is created, and the account's sign-up picks
            // them up.
            _server.Enrol("ada@example.invalid", "CPR");
            _server.Enrol("ada@example.invalid", "Defib");
            SignUp("ada@example.invalid", "engine");
            Assert.True(Wait(SignedIn));
            Sequence finish = null, skipped = null;
            // The CPR scene builds its own API object and two finishing sequences. finish and
            // skipped are only assigned when Open runs this factory.
            UnityEngine.SceneManagement.SceneManager.Register("CPR", () =>
            {
                var api = Obj("API");
                api.tag = "APICalls";
                api.Add<AuthenticationManager>("skillStatus_Completed", "Completed");
                api.Add<APICalls>("_baseUrl", _server.BaseUrl);
                var progress = Obj("Progress").Add<UpdatingOfTopics>("_baseUrl", _server.BaseUrl, "_topicId", "fa_cpr");
                finish = Add<Sequence>("Finish", null);
                finish.gameObject.Add<UpdateProgress>("updatingofTopics", progress);
                skipped = Add<Sequence>("Skipped", null);
                skipped.gameObject.Add<UpdateProgress>("updatingofTopics", Obj("Defib Progress").Add<UpdatingOfTopics>("_baseUrl", _server.BaseUrl, "_topicId", "fa_defib"));
            });
            // Opening the scene replaces the sign-in scene at once, as the next assert shows.
            UnityEngine.SceneManagement.SceneManager.Open("CPR");
            Assert.Null(Host.Find("Sign In"));
            finish.Play();
            // Playing Finish sets CPR to "Completed" on the server and also in the stored
            // cpr_status.
            Assert.True(Wait(() => _server.EnrolmentStatus("ada@example.invalid", "CPR") == "Completed"));
            Assert.Equal("Completed", AuthenticationManager.Read().cpr_status);
            Assert.True(finish.IsComplete);

            // Skipping a sequence also records its topic as completed, here Defib.
            skipped.Skip();
            Assert.True(Wait(() => _server.EnrolmentStatus("ada@example.invalid", "Defib") == "Completed"));
        }

        [Fact]
        public void MenuPausesLinksAndSignsOutForGood()
        {
            Start(Platform.Mobile);
            SignUp("ada@example.invalid", "engine");
            Assert.True(Wait(SignedIn));
            UnityEngine.SceneManagement.SceneManager.Register("logout", () => Obj("Logged Out"));
            UnityEngine.SceneManagement.SceneManager.Register("topicselection", () => Obj("Topic Room"));

            // Opening the menu pauses time (timeScale 0), and closing it restores 1.
            Host.Click(Host.Find("Menu Button"));
            Assert.True(Host.Find("Menu Panel").activeSelf);
            Assert.Equal(0f, Time.timeScale);
            foreach (var link in new[] { "My Account", "Help", "Feedback" })
                Host.Click(Host.Find(link));
            // Only the last three opened URLs are compared, in click order, because the list may
            // already hold earlier entries.
            Assert.Equal(new[] { "https://account.invalid/me", "https://help.invalid", "mailto:feedback@invalid" }, Application.OpenedUrls.GetRange(Application.OpenedUrls.Count - 3, 3));
            Host.Click(Host.Find("Close Menu"));
            Assert.Equal(1f, Time.timeScale);

            Host.Click(Host.Find("Menu Button"));
            // Sign out restores normal time, then loads the "logout" scene within 0.1 s and clears
            // the stored user.
            Host.Click(Host.Find("Sign Out"));
            Assert.Equal(1f, Time.timeScale);
            Host.Run(0.1f);
            Assert.NotNull(Host.Find("Logged Out"));
            Assert.Equal("", AuthenticationManager.Read().user);

            // After a restart that follows a sign-out, the auto sign-in screen stays hidden and no
            // sign-in completes within one second of real time.
            Start(Platform.Mobile, restart: true);
            Host.RunRealTime(1f);
            Assert.False(Host.Find("Auto Sign In").activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt("LoggedOut"));
            Assert.False(SignedIn());

            // On VR, no object named "Menu" can be found after Start.
            Start(Platform.VR);
            Assert.Null(Host.Find("Menu"));
        }

        [Fact]
        public void StartingAgainSignsInWithTheStoredCredentials()
        {
            Start(Platform.Mobile);
            SignUp("ada@example.invalid", "engine");
            Assert.True(Wait(SignedIn));
            var data = Application.persistentDataPath;
            Start(Platform.Mobile, restart: true);
            var signedIn = false;
            SignIn.OnSignedIn += () => signedIn = true;
            // The stored credentials make the auto sign-in screen active right after Start, and
            // the sign-in event follows.
            Assert.True(Host.Find("Auto Sign In").activeSelf);
            Assert.True(Wait(() => signedIn));
        }
    }
}
