/*
 * Builds a page that edits a ContactEdit and sends it to the worker when saved. The constructor
 * lays out the photo and name header, the extra name fields, the typed lists, addresses, work
 * fields, birthday and notes. Each part that edits c adds a closure to keep instead of writing on
 * every keystroke, so c takes the edited values only when Save runs those closures. Save checks
 * the birthday first, then fills c, recasts it into a SaveContactRequest and awaits
 * MainWindow.TryAsk. On success, Done reloads the ContactsTab and shows the contact, and an undo
 * is then offered; Cancel and Escape go straight to Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Globalization;
using Microsoft.Win32;
using Lantario;
using WpfColor = System.Windows.Media.Color;

namespace Vellenor;

/// <summary>Creates a contact or edits one, on a page of its own.</summary>
class ContactEditor : StackPanel {
    /// <summary>
    /// The window that runs the save request through TryAsk and owns the undo mark passed to
    /// OfferUndo.
    /// </summary>
    readonly MainWindow w;
    /// <summary>
    /// Supplies the account's Email for the avatar and the request, and is reloaded and told which
    /// contact to show in Done.
    /// </summary>
    readonly ContactsTab page;
    readonly ContactEdit c;
    /// <summary>
    /// Closures that copy each control's text back into c, run in the order they were added, only
    /// from Save; the header names come first, then the extra name fields, the typed lists,
    /// addresses, work fields and web addresses.
    /// </summary>
    readonly List<Action> keep = [];
    readonly TextBox notes;
    /// <summary>
    /// Shows either a birthday problem or a save failure; Save clears it once the birthday is
    /// valid.
    /// </summary>
    readonly TextBlock problem = new() {
        Foreground = Ui.Critical,
        TextWrapping = TextWrapping.Wrap,
        Margin = new Thickness(0, 8, 0, 0)
    };

    /// <summary>
    /// Item 0 is a "Day" placeholder, so the selected index equals the day number and 0 means none
    /// chosen.
    /// </summary>
    readonly ComboBox birthDay = new() { Width = Ui.Font(70), Margin = new Thickness(0, 2, 6, 2) };
    readonly ComboBox birthMonth = new() { Width = Ui.Font(120), Margin = new Thickness(0, 2, 6, 2) };
    /// <summary>
    /// MaxLength stops a fifth figure, but BirthdayText still rejects shorter or non-digit years.
    /// </summary>
    readonly TextBox birthYear = new() { MaxLength = 4, Width = Ui.Font(70) };

    public ContactEditor(MainWindow w, ContactsTab page, ContactEdit c, string photo = "", string from = "") {
        this.w = w;
        this.page = page;
        this.c = c;
        Margin = new Thickness(24, 20, 24, 20);

        var header = new DockPanel { Margin = new Thickness(0, 0, 0, 4) };
        var initials = new TextBlock {
            Foreground = Brushes.White,
            FontSize = Ui.Font(26),
            FontWeight = FontWeights.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        FrameworkElement picture;
        // A picture is drawn only for a contact that already has a resource name; a new one gets a
        // faded circle holding the initials. Without a from name, the trimmed given and family
        // names stand in.
        if (c.ResourceName != "")
            picture = Photo(photo,
                from.Length > 0 ? from : (c.Given + " " + c.Family).Trim(),
                page.Email, 72);
        else
            picture = new Grid {
                Width = 72,
                Height = 72,
                Children = { new Ellipse { Fill = Ui.Secondary, Opacity = .5 }, initials }
            };
        picture.Margin = new Thickness(0, 0, 16, 0);
        picture.VerticalAlignment = VerticalAlignment.Center;
        DockPanel.SetDock(picture, Dock.Left);
        header.Children.Add(picture);

        var names = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        TextBox given = new() { Text = c.Given, FontSize = Ui.Font(18), Margin = new Thickness(0, 2, 0, 2) },
            family = new() { Text = c.Family, FontSize = Ui.Font(18), Margin = new Thickness(0, 2, 0, 2) };
        // Takes the first character of each non-blank trimmed name, upper-cased: "ada" and "
        // lovelace" give "AL", and two blank names give an empty circle.
        void Initials() => initials.Text = string.Concat(new[] { given.Text, family.Text }
            .Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => char.ToUpperInvariant(s[0])));
        // Names are trimmed only when Save runs this, not while typing.
        keep.Add(() => c.Given = given.Text.Trim());
        keep.Add(() => c.Family = family.Text.Trim());
        given.TextChanged += (_, _) => Initials();
        family.TextChanged += (_, _) => Initials();
        Initials();
        names.Children.Add(Ui.Prompted(given, "First name"));
        names.Children.Add(Ui.Prompted(family, "Last name"));
        header.Children.Add(names);
        Children.Add(header);

        var more = Ui.Form();
        // Each entry pairs a label and starting value with the setter that writes the trimmed text
        // back into c on save.
        foreach (var (title, value, set) in new[] {
            ("Middle name", c.Middle, (Action<string>)(s => c.Middle = s)),
            ("Prefix", c.Prefix, s => c.Prefix = s),
            ("Suffix", c.Suffix, s => c.Suffix = s),
            ("Nickname", c.Nickname, s => c.Nickname = s)
        }) {
            var box = Ui.Field(value);
            AutomationProperties.SetName(box, title);
            Ui.Row(more, title, box);
            keep.Add(() => set(box.Text.Trim()));
        }
        // The extra name fields start open if any of them already holds text; the button below is
        // then hidden, so exactly one of the two shows.
        bool filled = new[] { c.Middle, c.Prefix, c.Suffix, c.Nickname }.Any(s => s.Length > 0);
        more.Visibility = filled ? Visibility.Visible : Visibility.Collapsed;
        Children.Add(more);
        // Declared as null first because the click handler hides this same button and must capture
        // the variable before it is assigned.
        Button moreButton = null;
        moreButton = Ui.Button("More Name Fields", () => {
            more.Visibility = Visibility.Visible;
            moreButton.Visibility = Visibility.Collapsed;
        }, Glyph.Down);
        moreButton.ToolTip = "Show the middle name, prefix, suffix and nickname";
        moreButton.HorizontalAlignment = HorizontalAlignment.Left;
        moreButton.Background = Brushes.Transparent;
        moreButton.BorderThickness = new Thickness(0);
        moreButton.Visibility = filled ? Visibility.Collapsed : Visibility.Visible;
        Children.Add(moreButton);

        // Each call adds a heading, one row per existing value and an Add button; the strings
        // after the placeholder are the types offered, the first being the default for new rows.
        Typed(c.Emails, v => c.Emails = v, "Email", "Email address", "home", "work", "other");
        Typed(c.Phones, v => c.Phones = v, "Phone", "Phone number", "mobile", "home", "work", "main", "other");
        Addresses();

        Section("Work",
            ("Company", c.Organization, (Action<string>)(s => c.Organization = s)),
            ("Department", c.Department, s => c.Department = s),
            ("Job title", c.Title, s => c.Title = s));

        Children.Add(Ui.Heading("Other"));
        Children.Add(Birthday(c.Birthday));
        Typed(c.Urls, v => c.Urls = v, "Web", "Web address",
            "homePage", "work", "blog", "profile", "other");

        Children.Add(Ui.Heading("Notes"));
        // Notes are copied back untrimmed in Save, unlike every other field.
        notes = new TextBox { Text = c.Notes, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 70 };
        Children.Add(notes);

        Children.Add(problem);
        var actions = new StackPanel {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 8, 0, 0)
        };
        // Cancel discards edits: nothing from keep has run, and Done reloads the page from its
        // source.
        actions.Children.Add(Ui.Button("Cancel", () => Done(c.ResourceName)));
        save = Ui.Button("Save", Save);
        save.ToolTip = "Save the contact (Ctrl+S)";
        // The accent look is applied only if the application defines that style; otherwise Save
        // keeps the default button style.
        if (Application.Current.TryFindResource("AccentButtonStyle") is Style accent) {
            save.Style = accent;
            save.Padding = new Thickness(16, 3, 16, 3);
            save.Margin = new Thickness(3);
        }
        actions.Children.Add(save);
        Children.Add(actions);

        // PreviewKeyDown sees the keys before the focused text box does; Ctrl+S matches only with
        // Control alone, so Ctrl+Shift+S passes through.
        PreviewKeyDown += (_, e) => {
            if (e.Key == Key.S && Keyboard.Modifiers == ModifierKeys.Control) {
                e.Handled = true;
                // Save is disabled while a request is in flight, so holding Ctrl+S cannot start a
                // second save.
                if (save.IsEnabled) Save();
            }
            else if (e.Key == Key.Escape) {
                e.Handled = true;
                Done(c.ResourceName);
            }
        };
    }

    /// <summary>
    /// The contact's picture, or an avatar drawn from the name and address
    /// when no picture can be read.
    /// </summary>
    internal static FrameworkElement Photo(string data, string from, string email, double size) {
        // A value without a comma gets one put in front, so Avatars.Image always receives text
        // containing a comma.
        var image = Avatars.Image(data.Contains(',') ? data : "," + data);
        // When no image can be read, the avatar is built from the display name and the account
        // address.
        if (image == null) return new AvatarView(Avatars.For(from, [email]), size);
        return new Ellipse {
            Width = size,
            Height = size,
            Fill = new ImageBrush(image) { Stretch = Stretch.UniformToFill }
        };
    }

    /// <summary>The day and the month as the form keeps them, and the year apart from them.</summary>
    internal static (int Day, int Month, string Year) BirthdayParts(string birthday) {
        // "1990-05-17" gives year "1990" and rest "05-17"; "--05-17" gives no year and rest
        // "05-17"; a string starting with a single dash keeps the whole string as rest.
        string year = "", rest = birthday;
        if (birthday.StartsWith("--")) rest = birthday[2..];
        else {
            int dash = birthday.IndexOf('-');
            if (dash > 0) {
                year = birthday[..dash];
                rest = birthday[(dash + 1)..];
            }
        }
        // Anything other than exactly two numeric parts yields (0, 0, ""): an empty string splits
        // into one part, and "-05-17" into three. Month and day are not range-checked here;
        // Birthday does that.
        var p = rest.Split('-');
        return p.Length == 2 && int.TryParse(p[0], out int month) && int.TryParse(p[1], out int day)
            ? (day, month, year)
            : (0, 0, "");
    }

    /// <summary>What the three controls say back, as the form keeps it: nothing chosen leaves the birthday out, both day and month make it, a year only if written in four figures.</summary>
    internal static (string Value, string Problem) BirthdayText(int day, int month, string year) {
        year = year.Trim();
        // All three left empty means the birthday is removed, which is not a problem.
        if (day == 0 && month == 0 && year.Length == 0) return ("", "");
        if (day == 0 || month == 0)
            return ("", "Choose both the day and the month of the birthday, or remove it.");
        // A year is optional, but when present must be exactly four digits; "90" or "19a0" stops
        // the save.
        if (year.Length > 0 && (year.Length != 4 || !year.All(char.IsDigit)))
            return ("", "Write the year of the birthday in four figures, such as 1990, or leave it out.");
        // Without a year the text starts with two dashes, the form BirthdayParts reads back: day
        // 7, month 3 and no year give "--03-07"; with "1990" they give "1990-03-07".
        return ($"{(year.Length > 0 ? year : "-")}-{month:00}-{day:00}", "");
    }

    /// <summary>
    /// The invariant MonthNames array has a thirteenth, empty entry, so only the first 12 are
    /// taken.
    /// </summary>
    internal static readonly string[] Months =
        [.. CultureInfo.InvariantCulture.DateTimeFormat.MonthNames.Take(12)];

    UIElement Birthday(string value) {
        var (day, month, year) = BirthdayParts(value);
        birthDay.ItemsSource = new[] { "Day" }.Concat(Enumerable.Range(1, 31).Select(i => i.ToString(CultureInfo.InvariantCulture))).ToList();
        // A day or month outside its list's range falls back to the placeholder at index 0.
        birthDay.SelectedIndex = day is > 0 and <= 31 ? day : 0;
        AutomationProperties.SetName(birthDay, "Day of the birthday");
        birthMonth.ItemsSource = new[] { "Month" }.Concat(Months).ToList();
        birthMonth.SelectedIndex = month is > 0 and <= 12 ? month : 0;
        AutomationProperties.SetName(birthMonth, "Month of the birthday");
        birthYear.Text = year;
        birthYear.ToolTip = "The year may be left out.";

        var row = new StackPanel { Orientation = Orientation.Horizontal };
        row.Children.Add(new TextBlock {
            Text = "Birthday",
            Foreground = Ui.Secondary,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 10, 0)
        });
        row.Children.Add(birthDay);
        row.Children.Add(birthMonth);
        row.Children.Add(Ui.Prompted(birthYear, "Year"));
        // Removing only resets the controls; the birthday leaves c when Save turns the empty
        // controls into "".
        row.Children.Add(RemoveButton(() => {
            birthDay.SelectedIndex = 0;
            birthMonth.SelectedIndex = 0;
            birthYear.Text = "";
        }, "Remove the birthday"));
        return row;
    }

    /// <summary>
    /// Adds a heading and a form of labelled boxes, registering one trimmed write-back per box.
    /// </summary>
    void Section(string title, params (string Name, string Value, Action<string> Set)[] names) {
        Children.Add(Ui.Heading(title));
        var form = Ui.Form();
        foreach (var (name, value, set) in names) {
            var box = Ui.Field(value);
            AutomationProperties.SetName(box, name);
            Ui.Row(form, name, box);
            keep.Add(() => set(box.Text.Trim()));
        }
        Children.Add(form);
    }

    readonly Button save;

    void Typed(List<Typed> values, Action<List<Typed>> set, string title,
        string placeholder, params string[] types) {
        Children.Add(Ui.Heading(title));
        var box = new StackPanel();
        var rows = new List<(ComboBox kind, TextBox value)>();
        void Add(Typed v) {
            // A fresh copy per row, so a type added for one row does not appear in the others.
            var options = types.ToList();
            var current = v?.Type ?? "";
            // A stored type that is not among the offered ones is added to this row's list, so
            // saving keeps it rather than replacing it with the default; a new row has no type and
            // gets the first one.
            if (current.Length > 0 && !options.Contains(current)) options.Add(current);
            var kind = new ComboBox {
                ItemsSource = options,
                SelectedItem = options.Contains(current) ? current : options[0],
                Width = Ui.Font(100),
                Margin = new Thickness(0, 2, 6, 2)
            };
            AutomationProperties.SetName(kind, "Type");
            var value = Ui.Field(v?.Value ?? "");
            DockPanel row = new();
            // The same tuple is both added to rows and removed by the remove button, so only this
            // row is dropped.
            var item = (kind, value);
            var remove = RemoveButton(() => {
                box.Children.Remove(row);
                rows.Remove(item);
            }, "Remove this " + title.ToLowerInvariant());
            DockPanel.SetDock(kind, Dock.Left);
            DockPanel.SetDock(remove, Dock.Right);
            row.Children.Add(kind);
            row.Children.Add(remove);
            row.Children.Add(Ui.Prompted(value, placeholder));
            rows.Add(item);
            box.Children.Add(row);
        }
        foreach (var v in values) Add(v);
        Children.Add(box);
        var add = Ui.Button("Add " + title, () => Add(null));
        add.HorizontalAlignment = HorizontalAlignment.Left;
        Children.Add(add);
        // Reads rows as they stand at save time, so rows added or removed after the page opened
        // count; rows with blank values are dropped and the rest are trimmed.
        keep.Add(() => set(rows
            .Where(r => r.value.Text.Trim() != "")
            .Select(r => new Typed { Value = r.value.Text.Trim(), Type = r.kind.SelectedItem as string ?? "" })
            .ToList()));
    }

    /// <summary>
    /// A removal control that names what it removes. The icon alone tells a
    /// screen reader nothing about the row the user means.
    /// </summary>
    static Button RemoveButton(Action remove, string words = "Remove") {
        var button = Ui.IconButton("\uECC9", words, remove);
        button.Background = Brushes.Transparent;
        button.BorderThickness = new Thickness(0);
        button.VerticalAlignment = VerticalAlignment.Center;
        return button;
    }

    void Addresses() {
        Children.Add(Ui.Heading("Addresses"));
        var box = new StackPanel();
        var rows = new List<(ComboBox kind, Dictionary<string, TextBox> parts)>();
        // Unlike the typed lists, an address type outside these three is not kept: it shows and
        // saves as "home".
        string[] kinds = ["home", "work", "other"];
        void Add(Address a) {
            a ??= new Address();
            var kind = new ComboBox {
                ItemsSource = kinds,
                SelectedItem = kinds.Contains(a.Type) ? a.Type : "home",
                Width = Ui.Font(100),
                Margin = new Thickness(0, 2, 6, 2),
                VerticalAlignment = VerticalAlignment.Center
            };
            var parts = new Dictionary<string, TextBox> {
                ["street"] = Ui.Field(a.Street),
                ["city"] = Ui.Field(a.City),
                ["region"] = Ui.Field(a.Region),
                ["postalCode"] = Ui.Field(a.PostalCode),
                ["country"] = Ui.Field(a.Country)
            };
            var panel = new StackPanel { Margin = new Thickness(0, 2, 0, 8) };
            var item = (kind, parts);
            DockPanel row = new();
            var remove = RemoveButton(() => {
                box.Children.Remove(panel);
                rows.Remove(item);
            }, "Remove this address");
            DockPanel.SetDock(kind, Dock.Left);
            DockPanel.SetDock(remove, Dock.Right);
            row.Children.Add(kind);
            row.Children.Add(remove);
            row.Children.Add(Ui.Prompted(parts["street"], "Street"));
            panel.Children.Add(row);
            Grid cityRow = new();
            foreach (var (key, label, star) in new[] {
                ("city", "City", 1.0), ("region", "State", 1.0),
                ("postalCode", "Postcode", 0.0), ("country", "Country", 1.0)
            }) {
                // City, state and country share the width equally, while the postcode column has a
                // fixed width scaled by Ui.Font.
                cityRow.ColumnDefinitions.Add(new ColumnDefinition {
                    Width = star > 0 ? new GridLength(star, GridUnitType.Star) : new GridLength(Ui.Font(90))
                });
                var boxWithLabel = Ui.Prompted(parts[key], label);
                Grid.SetColumn(boxWithLabel, cityRow.ColumnDefinitions.Count - 1);
                cityRow.Children.Add(boxWithLabel);
            }
            panel.Children.Add(cityRow);
            rows.Add(item);
            box.Children.Add(panel);
        }
        foreach (var a in c.Addresses) Add(a);
        Children.Add(box);
        var add = Ui.Button("Add Address", () => Add(null));
        add.HorizontalAlignment = HorizontalAlignment.Left;
        Children.Add(add);
        // An address is saved only if at least one of its five parts is non-blank; each part is
        // trimmed.
        keep.Add(() => c.Addresses = rows
            .Where(r => r.parts.Values.Any(t => t.Text.Trim() != ""))
            .Select(r => new Address {
                Type = r.kind.SelectedItem as string ?? "home",
                Street = r.parts["street"].Text.Trim(),
                City = r.parts["city"].Text.Trim(),
                Region = r.parts["region"].Text.Trim(),
                PostalCode = r.parts["postalCode"].Text.Trim(),
                Country = r.parts["country"].Text.Trim()
            }).ToList());
    }

    async void Save() {
        // The combo box indexes are passed as the day and month, which works because each list has
        // its placeholder at index 0.
        var (birthday, problem) = BirthdayText(birthDay.SelectedIndex, birthMonth.SelectedIndex, birthYear.Text);
        if (problem.Length > 0) {
            this.problem.Text = problem;
            return;
        }
        this.problem.Text = "";
        c.Birthday = birthday;
        // Runs only after the birthday passed, so a rejected birthday leaves c untouched.
        foreach (var step in keep) step();
        c.Notes = notes.Text;
        // The request is built from the fully updated c, then sent for the page's account.
        SaveContactRequest request = Format.Recast<SaveContactRequest>(c);
        request.Email = page.Email;
        // The undo mark is taken before the request, so OfferUndo receives the point from before
        // this save.
        long mark = w.UndoMark;
        // Disabling Save also blocks the keyboard shortcut until the request ends, whether it
        // succeeded or failed.
        save.IsEnabled = false;
        Ui.SetText(save, "Saving…");
        var (done, failure) = await w.TryAsk(v => WorkerApi.SaveContactAsync(v, request));
        save.IsEnabled = true;
        Ui.SetText(save, "Save");
        // On failure the editor stays open with all edits in place and shows the message.
        if (failure != null) {
            this.problem.Text = failure;
            return;
        }
        // A missing result gives an empty resource name, which makes Done close the editor instead
        // of showing a contact.
        Done(done?.ResourceName ?? "");
        await w.OfferUndo(mark);
    }

    void Done(string rn) {
        // Reloads the list, then shows the named contact, or with an empty name clears the
        // ContentControl that hosts this editor; the editor must sit directly in a ContentControl
        // for that cast to hold.
        page.Load();
        if (rn != "") page.Show(rn);
        else ((ContentControl)Parent).Content = null;
    }
}
