using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Lantario;

namespace Vellenor;

// One colour and one photo for one correspondent. The letter is there first, so nothing moves when the
// colour arrives.
public sealed class AvatarInfo : INotifyPropertyChanged
{
    // Grey until the measured colour arrives.
    static readonly Brush Grey = Frozen(Color.FromRgb(184, 184, 184));
    public Brush Colour { get; private set; } = Grey;
    public string Initials { get; private set; } = "";
    public ImageSource? Photo { get; private set; }

    public event PropertyChangedEventHandler? PropertyChanged;

    public AvatarInfo(string initials) => Initials = initials;

    public void Set(Avatar a, ImageSource? photo)
    {
        // An empty answer from the worker keeps the initials already worked out locally.
        Initials = a.Initials.Length > 0 ? a.Initials : Initials;
        Colour = Avatars.Brush(a.Color);
        Photo = photo;
        // An empty property name tells listeners that every property may have changed.
        PropertyChanged?.Invoke(this, new(""));
    }

    public static Brush Frozen(Color c) { var b = new SolidColorBrush(c); b.Freeze(); return b; }
}

// What everything shares: the measured colour and photo for an address, and one request to vellenor for
// every address a reading has names for.
static class Avatars
{
    static readonly Dictionary<string, AvatarInfo> known = new();
    static readonly Dictionary<string, string> wanted = new();
    static readonly HashSet<string> accounts = new();

    // The address alone, so that one correspondent seen with and without a name shares one measurement.
    public static string Address(string from)
    {
        int a = from.LastIndexOf('<'), b = a >= 0 ? from.IndexOf('>', a) : -1;
        return (a < 0 || b <= a ? from : from[(a + 1)..b]).Trim().ToLowerInvariant();
    }

    // The name when there is one, and the address when there is not, so that two people who never said their
    // names are still told apart by what little there is.
    static string Initials(string from)
    {
        string name = from.Split('<')[0].Trim().Trim('"').Trim();
        if (name.Length == 0) name = Address(from);
        var words = name.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Where(w => char.IsLetterOrDigit(w[0])).ToList();
        if (words.Count == 0)
            return name.Length > 0 ? name[..1].ToUpperInvariant() : "";
        // Only the first and last words count: "Mary Ann Lee" gives "ML", and "Ann" gives "A".
        string r = words.Count > 1 ? $"{words[0][0]}{words[^1][0]}" : $"{words[0][0]}";
        return r.ToUpperInvariant();
    }

    public static AvatarInfo For(string from, IEnumerable<string> emails)
    {
        string a = Address(from);
        // There is one AvatarInfo per address, so every view of a correspondent updates together.
        // Entries are never removed.
        if (known.TryGetValue(a, out var c)) return c;
        c = new AvatarInfo(Initials(from));
        known[a] = c;
        // Later forms of the same address replace earlier ones still waiting to be sent.
        wanted[a] = from;
        // Accounts only accumulate, and all of them go with every request.
        accounts.UnionWith(emails);
        Ask();
        return c;
    }

    static bool asking;
    static async void Ask()
    {
        // Only one request is in flight at a time. Addresses that arrive meanwhile wait in wanted
        // for the next round.
        if (asking) return;
        asking = true;
        // Everything a paint turns up comes back together, not one at a time.
        await Task.Delay(60);
        // Copied and then cleared, so anything added during the awaits below goes to the next
        // round and is not lost.
        var want = wanted.ToDictionary(x => x.Key, x => x.Value);
        wanted.Clear();
        var app = (LantarioApp)Application.Current;
        var got = await app.Ask(() => WorkerApi.AvatarsAsync(app.Lantario,
            new() { Emails = accounts.ToList(), From = want.Values.ToList() }), _ => { });
        if (got != null)
        {
            // Decoding a photo is not cheap, and a row per correspondent is not allowed to slow the paint.
            var images = await Task.Run(() => got.ToDictionary(x => x.Key, x => Image(x.Value.Photo)));
            // Only answers whose key is already in known are applied. Others are ignored.
            foreach (var (key, a) in got)
                if (known.TryGetValue(key, out var i))
                    i.Set(a, images[key]);
        }
        asking = false;
        // Sends whatever piled up while this request was out.
        if (wanted.Count > 0) Ask();
        // The addresses of a round that failed wait for the next one, whatever address starts it,
        // rather than staying grey for good; a later form of one that came meanwhile is kept.
        if (got == null) foreach (var (key, from) in want) wanted.TryAdd(key, from);
    }

    public static Brush Brush(string hex)
    {
        // Only strings starting with '#' are parsed. Anything else, or anything unparsable, gets
        // mid grey.
        try { if (hex.StartsWith('#')) return AvatarInfo.Frozen((Color)ColorConverter.ConvertFromString(hex)); }
        catch (FormatException) { }
        return AvatarInfo.Frozen(Color.FromRgb(138, 138, 138));
    }

    // A photo from a data address, decoded at a small width.
    public static ImageSource? Image(string? url)
    {
        int comma = url?.IndexOf(',') ?? -1;
        // A comma with something after it is required. Everything after the first comma is read as
        // base64.
        if (url is null || comma < 0 || comma == url.Length - 1) return null;
        try
        {
            var b = new BitmapImage();
            b.BeginInit();
            b.StreamSource = new MemoryStream(Convert.FromBase64String(url[(comma + 1)..]));
            // Decoded 128 pixels wide, with the height scaled to keep the aspect.
            b.DecodePixelWidth = 128;
            // OnLoad reads the whole stream during EndInit, which lets the bitmap be frozen.
            b.CacheOption = BitmapCacheOption.OnLoad;
            b.EndInit();
            // Frozen because it is made inside Task.Run and then used on the UI thread.
            b.Freeze();
            return b;
        }
        catch (Exception e) when (e is FormatException or NotSupportedException or IOException or ArgumentException) { return null; }
    }
}

// The letter on a colour, and the correspondent's photograph over it when there is one. Nothing about it
// changes between paints until the photo arrives, which may be later.
internal class AvatarView : Grid
{
    public static readonly DependencyProperty InfoProperty = DependencyProperty.Register(
        nameof(Info), typeof(AvatarInfo), typeof(AvatarView),
        new(null, (d, e) => ((AvatarView)d).Changed((AvatarInfo?)e.OldValue, (AvatarInfo?)e.NewValue)));
    public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
        nameof(Size), typeof(double), typeof(AvatarView), new(32.0, (d, _) => ((AvatarView)d).Draw()));
    public AvatarInfo? Info { get => (AvatarInfo?)GetValue(InfoProperty); set => SetValue(InfoProperty, value); }
    public double Size { get => (double)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }

    readonly Ellipse ground = new(), photo = new();
    readonly TextBlock initials = new() { Foreground = Brushes.White, FontWeight = FontWeights.SemiBold,
        HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

    public AvatarView()
    {
        Children.Add(ground);
        Children.Add(initials);
        // Added last, so the photo covers the letter when there is one.
        Children.Add(photo);
        // Clicks pass through to whatever lies beneath.
        IsHitTestVisible = false;
        Loaded += (_, _) => Changed(Info, Info);
        Unloaded += (_, _) => { if (Info != null) Info.PropertyChanged -= Redraw; };
        Draw();
    }

    public AvatarView(AvatarInfo info, double size) : this() { Size = size; Info = info; }

    /// <summary>
    /// The view is hidden from screen readers.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer() => new Hidden(this);

    // Hidden from screen readers, with no children of its own to announce.
    sealed class Hidden : FrameworkElementAutomationPeer
    {
        public Hidden(FrameworkElement owner) : base(owner) { }
        protected override bool IsControlElementCore() => false;
        protected override bool IsContentElementCore() => false;
        protected override List<AutomationPeer>? GetChildrenCore() => null;
    }

    void Changed(AvatarInfo? old, AvatarInfo? now)
    {
        // Unhooked so that a view given a new correspondent is not redrawn by the old one; hooked
        // only while loaded, so that the shared info, which is never let go, does not keep every
        // view that was ever made for it.
        if (old != null) old.PropertyChanged -= Redraw;
        if (now != null && IsLoaded) now.PropertyChanged += Redraw;
        Draw();
    }

    /// <summary>
    /// Dispatcher.Invoke lets the redraw run on the UI thread whichever thread raised the change.
    /// </summary>
    void Redraw(object? sender, PropertyChangedEventArgs? e) => Dispatcher.Invoke(Draw);

    void Draw()
    {
        // Always square.
        Width = Height = Size;
        // The font is 40% of the size, never under 8: size 32 gives 12.8, and size 16 gives 8.
        initials.FontSize = Math.Max(8, Size * 0.4);
        var i = Info;
        // Light grey when no info has been set.
        ground.Fill = i?.Colour ?? Brushes.LightGray;
        initials.Text = i?.Initials ?? "";
        if (i?.Photo is { } p) { photo.Fill = new ImageBrush(p) { Stretch = Stretch.UniformToFill }; photo.Visibility = Visibility.Visible; }
        else photo.Visibility = Visibility.Collapsed;
    }
}
