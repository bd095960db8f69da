using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Vellenor;

/// <summary>What the program was asked to open from outside: a mail link or a contacts file. The
/// main window has already been brought forward, which is all anything else gets.</summary>
internal static class Opening
{
    public static void Open(MainWindow w, IReadOnlyList<string> things)
    {
        foreach (var thing in things)
        {
            if (thing.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            {
                _ = Write(w, thing);
            }
            else if (thing.EndsWith(".vcf", StringComparison.OrdinalIgnoreCase))
            {
                new ContactsFileWindow(w, thing) { Owner = w }.Show();
            }
        }
    }

    /// <summary>A new message from a mail link, spelled out by the worker.</summary>
    static async Task Write(MainWindow w, string link)
    {
        // Written from the account the mail tab shows, else the first ready one; with none there
        // is nowhere to send from.
        if (await w.Ask(v => WorkerApi.ParseMailtoAsync(v, new ParseMailtoRequest { Link = link })) is not { } mailto
            || (w.accountShown ?? w.Ready("mail").FirstOrDefault()) is not { } account)
        {
            return;
        }
        new Compose(w, account, Format.Recast<Answer>(mailto)).Show();
    }
}
