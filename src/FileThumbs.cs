namespace Vellenor;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantario;

/// <summary>
/// The files' thumbnails, kept for the session. A tile on screen asks for its own at once; the
/// rows about to scroll in are asked for together, ahead of them.
/// </summary>
internal sealed class FileThumbs
{
    public static readonly FileThumbs Shared = new();

    // Null is a file without a thumbnail, so it is not asked for again.
    private readonly Dictionary<string, ImageSource?> known = new();
    // The files asked for and not yet answered, with the tiles waiting for each.
    private readonly Dictionary<string, Action<ImageSource?>?> coming = new();
    private readonly List<FileRow> ahead = [];
    private bool asking;

    private static string Key(FileRow f) => Key(f.Account, f.Message, f.Index);
    private static string Key(string account, string message, long index) => account + "\n" + message + "\n" + index;

    /// <summary>Hands the file's thumbnail to show, now if it is known and otherwise when it
    /// arrives; null when the file has none.</summary>
    public void Want(FileRow f, Action<ImageSource?> show)
    {
        var key = Key(f);
        if (known.TryGetValue(key, out var image)) { show(image); return; }
        // One already on its way is waited for, not asked for twice.
        if (coming.TryGetValue(key, out var waiting)) { coming[key] = waiting + show; return; }
        coming[key] = show;
        One(f, key);
    }

    private async void One(FileRow f, string key)
    {
        var app = (LantarioApp)Application.Current;
        var got = await app.Ask(() => WorkerApi.FileThumbnailAsync(app.Lantario,
            new FileThumbnailRequest { Account = f.Account, Message = f.Message, Index = f.Index }), _ => { });
        // Decoding is not cheap, and a tile is not allowed to slow the scroll.
        var image = got == null ? null : await Task.Run(() => Image(got.Thumb));
        Arrived(key, got == null, image);
    }

    /// <summary>The listing starts again: what was to be fetched ahead of the old one is dropped.</summary>
    public void Again() => ahead.Clear();

    /// <summary>Fetches these files' thumbnails in the background, together.</summary>
    public void Ahead(List<FileRow> files)
    {
        ahead.AddRange(files);
        Ask();
    }

    private async void Ask()
    {
        // One request at a time; files that come meanwhile wait for the next round.
        if (asking) return;
        asking = true;
        // The rows a scroll shows come together, not one at a time.
        await Task.Delay(60);
        while (ahead.Count > 0)
        {
            var files = ahead.Where(f => !known.ContainsKey(Key(f)) && !coming.ContainsKey(Key(f)))
                .DistinctBy(Key).ToList();
            ahead.Clear();
            if (files.Count == 0) break;
            foreach (var f in files) coming[Key(f)] = null;
            var app = (LantarioApp)Application.Current;
            var got = await app.Ask(() => WorkerApi.FileThumbnailsAsync(app.Lantario, new FileThumbnailsRequest
            {
                Files = files.Select(f => new FileRef { Account = f.Account, Message = f.Message, Index = f.Index }).ToList()
            }), _ => { });
            Dictionary<string, ImageSource?> images = got == null ? new() : await Task.Run(() =>
                got.ToDictionary(t => Key(t.Account, t.Message, t.Index), t => Image(t.Thumb)));
            // A file the answer leaves out has no thumbnail, unless the whole request failed.
            foreach (var f in files)
                Arrived(Key(f), got == null, images.GetValueOrDefault(Key(f)));
        }
        asking = false;
    }

    private void Arrived(string key, bool failed, ImageSource? image)
    {
        // A failure is not remembered, so the file is asked for again when next shown.
        if (!failed) known[key] = image;
        coming.Remove(key, out var waiting);
        waiting?.Invoke(image);
    }

    /// <summary>A thumbnail from a data address or bare base64, or null when it cannot be read.</summary>
    private static ImageSource? Image(string thumb)
    {
        if (thumb.Length == 0) return null;
        try
        {
            var b = new BitmapImage();
            b.BeginInit();
            b.StreamSource = new MemoryStream(Convert.FromBase64String(thumb[(thumb.IndexOf(',') + 1)..]));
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
