// The text-mode phone: a stand-in for the Android device the app runs on. It starts the app's
// launcher activity, runs its lifecycle and its one main thread, shows the current page as
// numbered text lines and takes a person's (or a test's) commands. Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public sealed partial class Phone
    {
        public static Phone Current { get; private set; }

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly TextWriter output;
        readonly PhoneSynchronizationContext context;
        readonly List<Activity> activities = new List<Activity>();
        Thread mainThread;
        int pendingOperations;
        DateTime lastActivity = DateTime.UtcNow;
        Page appearedPage;
        bool paused, covered, quit;
        TaskCompletionSource<string> filePick;

        /// <summary>Root signs on a rooted phone; an unrooted phone has none of them.</summary>
        static readonly string[] rootFiles = { "/system/xbin/su", "/system/app/Superuser.apk" };

        public Phone(TextWriter output = null)
        {
            this.output = output ?? TextWriter.Null;
            context = new PhoneSynchronizationContext(this);
            Rooted = Environment.GetEnvironmentVariable("PHONE_ROOTED") == "1";
            Current = this;
        }

        /// <summary>A phone setting: PHONE_ROOTED=1 makes it a rooted phone.</summary>
        public bool Rooted { get; set; }
        public string BuildTags => Rooted ? "test-keys" : "release-keys";
        public bool DeviceFileExists(string path) => Rooted && rootFiles.Contains(path);

        public string PackageName { get; private set; }
        public Version AppVersion { get; private set; }
        public Context AppContext { get; private set; }
        public Xamarin.Forms.Application App { get; private set; }
        public Activity Activity => activities.LastOrDefault();

        /// <summary>What the phone was asked to open outside the app (tel:, mailto:, market:// ...).</summary>
        public List<string> Opened { get; } = new List<string>();
        /// <summary>Exceptions the app left unhandled on the main thread.</summary>
        public List<Exception> Crashes { get; } = new List<Exception>();
        public AlertArguments Alert { get; private set; }
        public ActionSheetArguments ActionSheet { get; private set; }

        internal bool IsMainThread => Thread.CurrentThread == mainThread;

        /// <summary>Boots the app whose assembly holds the launcher activity, and waits until it is idle.</summary>
        public void Start(Assembly app)
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(context);
            // The app's personal folder (SpecialFolder.Personal) is the phone user's home folder.
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            AppVersion = app.GetName().Version;
            PackageName = ReadPackageName(app);
            AppContext = new Android.App.Application();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Alert = args);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => ActionSheet = args);
            var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("The app has no activity with MainLauncher = true.");
            Post(() => Launch(launcher));
            RunUntilIdle();
        }

        static string ReadPackageName(Assembly app)
        {
            var name = app.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("AndroidManifest.xml"));
            if (name == null) return app.GetName().Name;
            using var stream = app.GetManifestResourceStream(name);
            return (string)XDocument.Load(stream).Root.Attribute("package");
        }

        void Launch(Type activityType)
        {
            var previous = Activity;
            if (previous != null && !covered) previous.PerformPause();
            var activity = (Activity)Activator.CreateInstance(activityType);
            activities.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            covered = false;
            if (previous != null)
            {
                previous.PerformStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || previous.IsFinishing)
                {
                    previous.PerformDestroy();
                    activities.Remove(previous);
                }
            }
        }

        /// <summary>Intents for the app's own activities start them; any other intent is shown as what the phone would open.</summary>
        public void StartActivity(Intent intent)
        {
            if (intent.Component != null && typeof(Activity).IsAssignableFrom(intent.Component))
                Post(() => Launch(intent.Component));
            else
                Open(intent.ToString());
        }

        public void Open(string what)
        {
            Opened.Add(what);
            output.WriteLine("(the phone opens " + what + ")");
        }

        /// <summary>Called by FormsAppCompatActivity.LoadApplication.</summary>
        public void ShowApplication(Xamarin.Forms.Application app)
        {
            App = app;
            Xamarin.Forms.Application.Current = app;
        }

        public void MoveTaskToBack(Activity activity)
        {
            output.WriteLine("(the app goes to the background; 'resume' brings it back)");
            Pause();
        }

        public void Quit()
        {
            quit = true;
            queue.Add(() => { });
        }

        // ---- the main thread ----

        internal void Post(Action action)
        {
            lastActivity = DateTime.UtcNow;
            queue.Add(action);
        }

        internal void OperationStarted() => Interlocked.Increment(ref pendingOperations);
        internal void OperationCompleted() => Interlocked.Decrement(ref pendingOperations);

        bool WaitingForUser => Alert != null || ActionSheet != null || filePick != null;

        void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Crashes.Add(ex);
                output.WriteLine("(the app stopped on an unhandled " + ex.GetType().Name + ": " + ex.Message + ")");
            }
            lastActivity = DateTime.UtcNow;
            CheckPageChange();
        }

        /// <summary>Runs posted work until nothing is left and no handler is still busy, except one waiting for the user.</summary>
        public void RunUntilIdle()
        {
            while (!quit)
            {
                if (queue.TryTake(out var action))
                {
                    Execute(action);
                    continue;
                }
                if (Volatile.Read(ref pendingOperations) <= 0 || WaitingForUser)
                {
                    // Work the app handed to the thread pool may still set what the screen shows.
                    bool poolBusy = ThreadPool.PendingWorkItemCount > 0 && DateTime.UtcNow - lastActivity < TimeSpan.FromSeconds(2);
                    if (queue.TryTake(out action, 20)) Execute(action);
                    else if (!poolBusy) return;
                    continue;
                }
                if (queue.TryTake(out action, 50))
                {
                    Execute(action);
                    continue;
                }
                if (DateTime.UtcNow - lastActivity > TimeSpan.FromSeconds(15)) return;
            }
        }

        /// <summary>Sends Disappearing and Appearing when another page comes on screen, as the Android platform does.</summary>
        void CheckPageChange()
        {
            EnablePlatform(App?.MainPage);
            if (covered) return;
            for (int guard = 0; guard < 10; guard++)
            {
                var page = CurrentPage;
                if (page == appearedPage) return;
                var old = appearedPage;
                appearedPage = page;
                ((IPageController)old)?.SendDisappearing();
                if (page != null) LayOut(page);
                ((IPageController)page)?.SendAppearing();
            }
        }

        /// <summary>Marks every element of the app as shown by the platform, as its renderers would; Forms holds page alerts back until then.</summary>
        void EnablePlatform(Element element)
        {
            if (element == null) return;
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                // Scrolling is immediate on the phone: a scroll request finishes as it is made.
                if (visual is ScrollView scroll) ((IScrollViewController)scroll).ScrollToRequested += (s, e) => ((IScrollViewController)scroll).SendScrollFinished();
            }
            foreach (var child in ((IElementController)element).LogicalChildren) EnablePlatform(child);
        }

        static void LayOut(Page page)
        {
            try { page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight)); }
            catch (Exception) { }
        }

        public const double ScreenWidth = 360, ScreenHeight = 640;

        /// <summary>The page the user sees: the top of the navigation stack of the app's main page.</summary>
        public Page CurrentPage
        {
            get
            {
                Page page = App?.MainPage;
                var modal = page?.Navigation.ModalStack.LastOrDefault();
                if (modal != null) page = modal;
                while (true)
                {
                    switch (page)
                    {
                        case NavigationPage nav when nav.CurrentPage != null: page = nav.CurrentPage; continue;
                        case FlyoutPage flyout: page = flyout.IsPresented ? flyout.Flyout : flyout.Detail; continue;
                        case TabbedPage tabs when tabs.CurrentPage != null: page = tabs.CurrentPage; continue;
                    }
                    return page;
                }
            }
        }

        // ---- user actions (the commands call these; tests call them directly) ----

        /// <summary>The Android back button: closes an open alert, else goes back in the app.</summary>
        public void Back()
        {
            Touch(() =>
            {
                if (Alert != null) { Answer(Alert.Cancel); return; }
                if (ActionSheet != null) { Answer(ActionSheet.Cancel ?? ""); return; }
                if (filePick != null) { Answer("Cancel"); return; }
                Activity?.OnBackPressed();
            }, answersDialog: true);
        }

        /// <summary>Answers the open alert or action sheet with one of its buttons, or cancels a file pick.</summary>
        public void Answer(string button)
        {
            Touch(() =>
            {
                if (Alert != null)
                {
                    var alert = Alert;
                    bool accept = Same(button, alert.Accept);
                    if (!accept && !Same(button, alert.Cancel)) throw new PhoneException("The alert has no button " + button + ".");
                    Alert = null;
                    alert.SetResult(accept);
                }
                else if (ActionSheet != null)
                {
                    var sheet = ActionSheet;
                    var choice = new[] { sheet.Cancel, sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).FirstOrDefault(b => Same(button, b))
                        ?? throw new PhoneException("The menu has no button " + button + ".");
                    ActionSheet = null;
                    sheet.SetResult(choice);
                }
                else if (filePick != null && Same(button, "Cancel"))
                {
                    var pick = filePick;
                    filePick = null;
                    pick.SetResult(null);
                    ReturnToApp();
                }
                else throw new PhoneException("Nothing is asking for an answer.");
            }, answersDialog: true);
        }

        /// <summary>Asked by the photo picker: the phone waits for `file PATH` or `answer Cancel`.</summary>
        public Task<string> PickFile()
        {
            LeaveApp(userLeaving: false);
            filePick = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            output.WriteLine("(the phone asks for a picture: 'file PATH', or 'answer Cancel')");
            return filePick.Task;
        }

        public void File(string path)
        {
            Touch(() =>
            {
                if (filePick == null) throw new PhoneException("Nothing is asking for a file.");
                if (!System.IO.File.Exists(path)) throw new PhoneException("No such file: " + path);
                var pick = filePick;
                filePick = null;
                pick.SetResult(Path.GetFullPath(path));
                ReturnToApp();
            }, answersDialog: true);
        }

        /// <summary>The user sends the app to the background (the home button).</summary>
        public void Pause()
        {
            if (covered || Activity == null) return;
            OnMain(() =>
            {
                paused = true;
                LeaveApp(userLeaving: true);
            });
        }

        /// <summary>The user brings the app back.</summary>
        public void Resume()
        {
            if (!paused || Activity == null) return;
            OnMain(() =>
            {
                paused = false;
                ReturnToApp();
            });
        }

        /// <summary>The app's activity leaves the screen, for the home screen or another activity (the picture picker); its page disappears.</summary>
        void LeaveApp(bool userLeaving)
        {
            covered = true;
            if (userLeaving) Activity.PerformUserLeaveHint();
            Activity.PerformPause();
            ((IPageController)appearedPage)?.SendDisappearing();
            appearedPage = null;
        }

        /// <summary>The activity comes back; its page appears again once this work item is done.</summary>
        void ReturnToApp()
        {
            covered = false;
            Activity.PerformResume();
        }

        /// <summary>A touch on the screen: Android tells the activity first, then the view handles it.</summary>
        void Touch(Action action, bool answersDialog = false)
        {
            if (paused) throw new PhoneException("The app is in the background; 'resume' first.");
            if (WaitingForUser && !answersDialog) throw new PhoneException("The phone is waiting for an answer first ('answer BUTTON', 'file PATH' or 'back').");
            OnMain(() =>
            {
                Activity?.OnUserInteraction();
                action();
            });
        }

        void OnMain(Action action)
        {
            if (!IsMainThread) throw new InvalidOperationException("The phone is used from its main thread only.");
            Exception error = null;
            Post(() =>
            {
                try { action(); }
                catch (PhoneException ex) { error = ex; }
            });
            RunUntilIdle();
            if (error != null) throw error;
        }

        static bool Same(string a, string b) => b != null && string.Equals(a?.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        // ---- the terminal ----

        /// <summary>Starts the app and takes commands from input until `quit` or the end of input.</summary>
        public void RunConsole(Assembly app, TextReader input)
        {
            Start(app);
            Print();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    var command = line;
                    var done = new ManualResetEventSlim();
                    Post(() => { commands.Enqueue(command); done.Set(); });
                    done.Wait();
                    if (command.Trim() == "quit") break;
                }
                Post(() => commands.Enqueue("quit"));
            }) { IsBackground = true };
            reader.Start();
            while (!quit)
            {
                var action = queue.Take();
                Execute(action);
                while (commands.Count > 0 && !quit)
                {
                    var command = commands.Dequeue();
                    output.WriteLine("> " + command);
                    try
                    {
                        string answer = Run(command);
                        if (answer != null) output.WriteLine(answer);
                        if (!quit) Print(force: true);
                    }
                    catch (Exception ex)
                    {
                        output.WriteLine("(the phone could not do that: " + ex.GetType().Name + ": " + ex.Message + ")");
                    }
                }
                try
                {
                    if (!quit && queue.Count == 0 && (Volatile.Read(ref pendingOperations) <= 0 || WaitingForUser)) Print();
                }
                catch (Exception ex)
                {
                    output.WriteLine("(the phone could not show the screen: " + ex.Message + ")");
                }
            }
        }

        readonly Queue<string> commands = new Queue<string>();
        string lastPrinted;

        void Print(bool force = false)
        {
            if (output == TextWriter.Null || !IsMainThread) return;
            var text = Screen();
            if (!force && text == lastPrinted) return;
            lastPrinted = text;
            output.WriteLine(text);
        }
    }

    public class PhoneException : Exception
    {
        public PhoneException(string message) : base(message) { }
    }

    /// <summary>The main thread's context: posts go to the phone's queue; async void handlers are counted.</summary>
    sealed class PhoneSynchronizationContext : SynchronizationContext
    {
        readonly Phone phone;
        public PhoneSynchronizationContext(Phone phone) { this.phone = phone; }
        public override void Post(SendOrPostCallback d, object state) => phone.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (phone.IsMainThread) { d(state); return; }
            var done = new ManualResetEventSlim();
            phone.Post(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }
        public override void OperationStarted() => phone.OperationStarted();
        public override void OperationCompleted() => phone.OperationCompleted();
        public override SynchronizationContext CreateCopy() => this;
    }
}
