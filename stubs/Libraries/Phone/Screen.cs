// The text-mode phone's screen: the current page as numbered lines, and the commands on them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    public sealed partial class Phone
    {
        /// <summary>One numbered line of the screen.</summary>
        public sealed class Item
        {
            public int Number { get; internal set; }
            public Element Element { get; internal set; }
            public string Text { get; internal set; }
            internal string[] Keys = Array.Empty<string>();
            internal ListView List;
            internal Cell Cell;
            internal int Row = -1;
            public override string ToString() => Number.ToString().PadLeft(3) + "  " + Text;
        }

        List<Item> items = new List<Item>();
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly ConditionalWeakTable<ImageSource, string> loadedImages = new ConditionalWeakTable<ImageSource, string>();

        /// <summary>The numbered elements of the current screen.</summary>
        public IReadOnlyList<Item> Items { get { Screen(); return items; } }

        /// <summary>The current page as text: its title, one numbered line per visible element, then an open alert.</summary>
        public string Screen()
        {
            items = new List<Item>();
            var sb = new StringBuilder();
            var page = CurrentPage;
            if (page == null) return "(the app shows nothing)";
            // A page that hides the navigation bar shows no title of its own.
            sb.AppendLine(NavigationPage.GetHasNavigationBar(page) && !string.IsNullOrEmpty(page.Title) ? "== " + page.Title + " ==" : "==========");
            Walk(page, null);
            foreach (var item in items) sb.AppendLine(item.ToString());
            if (Alert != null)
                sb.AppendLine(Box(Alert.Title, Alert.Message, new[] { Alert.Accept, Alert.Cancel }));
            if (ActionSheet != null)
                sb.AppendLine(Box(ActionSheet.Title, null, (ActionSheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { ActionSheet.Destruction, ActionSheet.Cancel })));
            if (filePick != null)
                sb.AppendLine("(waiting for a picture: 'file PATH', or 'answer Cancel')");
            if (paused) sb.AppendLine("(the app is in the background)");
            return sb.ToString().TrimEnd();
        }

        static string Box(string title, string message, IEnumerable<string> buttons)
        {
            var sb = new StringBuilder("+-- " + title + " --");
            if (!string.IsNullOrEmpty(message))
                foreach (var line in message.Replace("\r", "").Split('\n')) sb.Append("\n| " + line);
            sb.Append("\n+-- " + string.Join(" ", buttons.Where(b => b != null).Select(b => "[" + b + "]")));
            return sb.ToString();
        }

        Item Add(Element element, string text, params string[] keys)
        {
            var item = new Item { Number = items.Count + 1, Element = element, Text = text, Keys = keys };
            items.Add(item);
            return item;
        }

        static bool IsTappable(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        void Walk(Element e, List<string> collect)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            if (e is VisualElement shown) EnsureRenderer(shown);
            switch (e)
            {
                case Page page:
                    foreach (var child in Children(page)) Walk(child, collect);
                    return;
                case ListView list:
                    WalkList(list, collect);
                    return;
                case Layout layout:
                    if (IsTappable(layout))
                    {
                        var group = Add(layout, null);
                        var texts = new List<string>();
                        foreach (var child in Children(layout)) Walk(child, texts);
                        group.Text = "(tap) " + string.Join(" ", texts);
                        group.Keys = new[] { string.Join(" ", texts) };
                        collect?.AddRange(texts);
                    }
                    else foreach (var child in Children(layout)) Walk(child, collect);
                    return;
            }
            var (text, key) = Describe(e);
            if (text == null) return;
            bool tappable = IsTappable(e);
            if (collect != null && !tappable && (e is Label || e is Image))
            {
                if (e is Label) collect.Add(text);
                return;
            }
            Add(e, text + (tappable ? " (tap)" : ""), key);
            if (e is Label) collect?.Add(text);
        }

        static IEnumerable<Element> Children(Element e)
        {
            var children = ((IElementController)e).LogicalChildren;
            if (e is Grid)
                return children.OrderBy(c => c is BindableObject b ? Grid.GetRow(b) : 0).ThenBy(c => c is BindableObject b ? Grid.GetColumn(b) : 0).ToList();
            return children.ToList();
        }

        void WalkList(ListView list, List<string> collect)
        {
            var rows = list.TemplatedItems;
            for (int i = 0; i < rows.Count; i++)
            {
                var cell = rows[i];
                var row = Add(list, null);
                row.List = list;
                row.Cell = cell;
                row.Row = i;
                var texts = new List<string>();
                switch (cell)
                {
                    case ViewCell viewCell when viewCell.View != null: Walk(viewCell.View, texts); break;
                    case TextCell textCell: texts.Add(textCell.Text); if (!string.IsNullOrEmpty(textCell.Detail)) texts.Add(textCell.Detail); break;
                }
                row.Text = "> " + string.Join(" ", texts.Where(t => !string.IsNullOrEmpty(t)));
                row.Keys = new[] { string.Join(" ", texts) };
                collect?.AddRange(texts);
            }
        }

        (string text, string key) Describe(Element e)
        {
            switch (e)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (string.IsNullOrEmpty(text)) return (null, null);
                    return ((label.FontAttributes & FontAttributes.Bold) != 0 ? "*" + Flat(text) + "*" : Flat(text), text);
                case Button button:
                    return ("<" + button.Text + ">" + (button.IsEnabled ? "" : " (disabled)"), button.Text);
                case Entry entry:
                    return ("[" + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + "]", entry.Placeholder ?? entry.Text);
                case Editor editor:
                    return ("[" + editor.Placeholder + ": " + Flat(editor.Text) + "]", editor.Placeholder ?? editor.Text);
                case SearchBar search:
                    return ("[" + search.Placeholder + ": " + search.Text + "]", search.Placeholder);
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    return ("[" + (picker.Title ?? "pick") + ": " + selected + " v]", picker.Title ?? selected);
                case DatePicker date:
                    return ("[date " + date.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "]", null);
                case TimePicker time:
                    return ("[time " + time.Time.ToString(@"hh\:mm") + "]", null);
                case Switch toggle:
                    return (toggle.IsToggled ? "[on]" : "[off]", null);
                case CheckBox check:
                    return (check.IsChecked ? "[x]" : "[ ]", null);
                case Image image when image.Source != null:
                    var name = ImageName(image.Source);
                    return ("[image " + name + "]", name);
                case ImageButton imageButton when imageButton.Source != null:
                    var buttonName = ImageName(imageButton.Source);
                    return ("<image " + buttonName + ">", buttonName);
                case WebView web when web.Source != null:
                    return ("[web " + WebSource(web.Source) + "]", null);
                case ActivityIndicator busy when busy.IsRunning:
                    return ("(busy)", null);
                case ProgressBar progress:
                    return ("[progress " + (int)(progress.Progress * 100) + "%]", null);
                case View view when view.GetType().GetMethod("ToString", System.Type.EmptyTypes).DeclaringType != typeof(object):
                    return (view.ToString(), null);
            }
            return (null, null);
        }

        static string Flat(string text) => text?.Replace("\r", "").Replace("\n", " / ");

        string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case StreamImageSource stream:
                    if (!loadedImages.TryGetValue(stream, out var loaded))
                    {
                        try
                        {
                            // Off the main thread: the source's own awaits would otherwise wait for it.
                            using var s = System.Threading.Tasks.Task.Run(() => ((IStreamImageSource)stream).GetStreamAsync(CancellationToken.None)).GetAwaiter().GetResult();
                            var ms = new MemoryStream();
                            s?.CopyTo(ms);
                            loaded = ms.Length > 0 ? "(" + ms.Length + " bytes)" : "(empty)";
                        }
                        catch (Exception) { loaded = "(not loaded)"; }
                        loadedImages.AddOrUpdate(stream, loaded);
                    }
                    return loaded;
            }
            return source.ToString();
        }

        static string WebSource(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url:
                    var path = url.Url?.StartsWith("file://") == true ? new Uri(url.Url).LocalPath : url.Url;
                    if (path != null && Path.IsPathRooted(path) && System.IO.File.Exists(path))
                        return "file " + path + " (" + new FileInfo(path).Length + " bytes)";
                    return url.Url;
                case HtmlWebViewSource html: return "html (" + html.Html?.Length + " characters)";
            }
            return source.ToString();
        }

        /// <summary>Creates the exported renderer of a view once, with its native control, as Android's platform does.</summary>
        void EnsureRenderer(VisualElement element)
        {
            if (renderers.TryGetValue(element, out _)) return;
            var type = Xamarin.Forms.Internals.Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return;
            // Android's platform builds renderers with a Context argument, but this calls the
            // parameterless constructor instead, so a renderer that declares only the Context one
            // makes Activator throw here.
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
            renderers.AddOrUpdate(element, renderer);
            renderer.SetElement(element);
        }

        // ---- finding and acting on elements ----

        Item Find(string target)
        {
            var list = Items;
            target = target?.Trim().Trim('"') ?? "";
            if (int.TryParse(target, out int n))
                return n >= 1 && n <= list.Count ? list[n - 1] : throw new PhoneException("There is no element " + n + " on the screen.");
            bool Match(Item i, Func<string, bool> test) => i.Keys.Any(k => k != null && (test(k.Trim()) || test(Flat(k).Trim())));
            return list.FirstOrDefault(i => Match(i, k => string.Equals(k, target, StringComparison.OrdinalIgnoreCase)))
                ?? list.FirstOrDefault(i => Match(i, k => k.StartsWith(target, StringComparison.OrdinalIgnoreCase)))
                ?? list.FirstOrDefault(i => Match(i, k => k.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0))
                ?? throw new PhoneException("Nothing on the screen reads \"" + target + "\".");
        }

        /// <summary>Taps an element: a button clicks, a tappable view or list row reacts, else the tap goes to the nearest tappable parent.</summary>
        public string Tap(string target)
        {
            var item = Find(target);
            if (item.Element is Picker picker)
                return "Choices: " + string.Join(", ", picker.Items.Select((s, i) => i + " " + s)) + " (pick " + item.Number + " ...)";
            Touch(() => TapItem(item));
            return null;
        }

        void TapItem(Item item)
        {
            if (item.List != null)
            {
                item.List.NotifyRowTapped(item.Row, item.Cell);
                return;
            }
            for (Element e = item.Element; e != null; e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled) return;
                if (e is IButtonController button && (e is Button || e is ImageButton))
                {
                    button.SendClicked();
                    return;
                }
                if (e is View view && IsTappable(view))
                {
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                    return;
                }
                if (e is Cell cell && cell.Parent is ListView list)
                {
                    var row = items.FirstOrDefault(i => i.Cell == cell);
                    if (row != null) list.NotifyRowTapped(row.Row, cell);
                    return;
                }
            }
            throw new PhoneException("Nothing happens when that is tapped.");
        }

        public void Type(string target, string text)
        {
            var item = Find(target);
            Touch(() =>
            {
                switch (item.Element)
                {
                    // The whole text is set at once, so TextChanged fires a single time here. On
                    // Android, typing updates the text per keystroke and raises the event for each
                    // change.
                    case InputView input when !input.IsReadOnly && input.IsEnabled: input.Text = text; break;
                    case SearchBar search: search.Text = text; break;
                    default: throw new PhoneException("That is not a text field one can type in.");
                }
            });
        }

        public void Pick(string target, string choice)
        {
            var item = Find(target);
            if (!(item.Element is Picker picker)) throw new PhoneException("That is not a picker.");
            int index = int.TryParse(choice, out int n) ? n : picker.Items.ToList().FindIndex(s => string.Equals(s?.Trim(), choice.Trim(), StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= picker.Items.Count) throw new PhoneException("The picker has no choice " + choice + ".");
            Touch(() => { if (picker.IsEnabled) picker.SelectedIndex = index; });
        }

        public void Date(string target, string date)
        {
            var item = Find(target);
            if (!(item.Element is DatePicker picker)) throw new PhoneException("That is not a date picker.");
            if (!DateTime.TryParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
                throw new PhoneException("Dates are written dd/MM/yyyy.");
            Touch(() => { if (picker.IsEnabled) picker.Date = value; });
        }

        public void Check(string target)
        {
            var item = Find(target);
            Touch(() =>
            {
                switch (item.Element)
                {
                    case Switch toggle when toggle.IsEnabled: toggle.IsToggled = !toggle.IsToggled; break;
                    case CheckBox box when box.IsEnabled: box.IsChecked = !box.IsChecked; break;
                    case Switch _: case CheckBox _: break;
                    default: throw new PhoneException("That is not a switch or a check box.");
                }
            });
        }

        /// <summary>The element's native control as its renderer left it.</summary>
        public string Show(string target)
        {
            var item = Find(target);
            if (item.Element is VisualElement ve && renderers.TryGetValue(ve, out var renderer) && renderer.View != null)
                return renderer.GetType().Name + " -> " + renderer.View.Describe();
            return item.Element.GetType().Name + " has no native renderer of the app's.";
        }

        /// <summary>Runs one command line as typed at the phone; returns what the phone answers, if anything.</summary>
        public string Run(string line)
        {
            var (command, rest) = Split(line?.Trim() ?? "");
            try
            {
                switch (command.ToLowerInvariant())
                {
                    case "": return null;
                    case "tap": return Tap(rest);
                    case "type": { var (n, text) = Split(rest); Type(n, text); return null; }
                    case "pick": { var (n, choice) = Split(rest); Pick(n, choice); return null; }
                    case "date": { var (n, date) = Split(rest); Date(n, date); return null; }
                    case "check": Check(rest); return null;
                    case "show": return Show(rest);
                    case "back": Back(); return null;
                    case "answer": Answer(rest); return null;
                    case "file": File(rest); return null;
                    case "pause": Pause(); return null;
                    case "resume": Resume(); return null;
                    case "quit": Quit(); return null;
                    case "screen": return null;
                    default:
                        return "Commands: tap N, type N text, pick N index-or-text, date N dd/MM/yyyy, check N, show N, back, answer BUTTON, file PATH, pause, resume, quit. N is a number on the screen, or its text in quotes.";
                }
            }
            catch (PhoneException ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Splits off the first word, or a "quoted phrase".</summary>
        static (string head, string rest) Split(string s)
        {
            s = s.TrimStart();
            if (s.StartsWith("\""))
            {
                int end = s.IndexOf('"', 1);
                if (end > 0) return (s.Substring(1, end - 1), s.Substring(end + 1).Trim());
            }
            int space = s.IndexOf(' ');
            return space < 0 ? (s, "") : (s.Substring(0, space), s.Substring(space + 1).Trim());
        }
    }
}
