using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using Lantario;

namespace Vellenor;

/// <summary>
/// Saving messages as PDFs. The worker hands over rendered pages a few at a time; they are
/// printed here through the web view and the worker is told which were written and which
/// failed. While one batch is written the next is already asked for; a state other than
/// "saving" ends the loop.
/// </summary>
static class PdfSaveDriver
{
    static bool running;
    static LantarioPdfWriter? writer;

    /// <summary>The paper used when the policy says the system's: A4 in metric regions, US Letter elsewhere.</summary>
    public static string SystemPaper => System.Globalization.RegionInfo.CurrentRegion.IsMetric ? "A4" : "US Letter";

    /// <summary>Starts the saving loop when a save is beginning and none is running.</summary>
    public static void Update(MainWindow w)
    {
        var s = w.Status.PdfSave;
        // A running flag keeps a second loop from starting when the status is updated again during
        // a save.
        if (s.State != "saving" || s.Plain || running || !LantarioWeb.HasWebView)
        {
            return;
        }
        running = true;
        // The flag is cleared on the UI context whether the loop ends normally or by a fault.
        _ = Draw(w).ContinueWith(_ => running = false, TaskScheduler.FromCurrentSynchronizationContext());
    }

    static async Task<PDFPages?> Next(MainWindow w) =>
        (await w.TryAsk<PDFPages>(v => WorkerApi.PdfSaveNextAsync(v, new PdfSaveNextRequest { Count = 4 }))).value;

    static async Task Draw(MainWindow w)
    {
        writer ??= new LantarioPdfWriter("vellenor");
        Task<PDFPages?>? ahead = null;
        while (w.Status.PdfSave.State == "saving")
        {
            // A batch already asked for during the last write is used in place of a new request.
            var pages = await (ahead ?? Next(w));
            ahead = null;
            // A null result means the request failed; the loop ends and a later Update can start
            // it again.
            if (pages is null)
            {
                return;
            }
            if (pages.Pages.Count == 0)
            {
                // An empty batch means no pages are ready yet, so the worker is asked again after
                // a second.
                await Task.Delay(1000);
                continue;
            }
            ahead = Next(w);
            await Write(w, pages.Pages); // the next batch renders while this one is written
        }
        if (ahead is not null && await ahead is { Pages: { } tail } && tail.Count > 0)
        {
            await Write(w, tail); // a cancel came after the next batch was asked for: those pages are still written
        }
    }

    static async Task Write(MainWindow w, List<PDFPage> pages)
    {
        var pdf = writer ?? (writer = new LantarioPdfWriter("vellenor"));
        var done = new List<string>();
        var failed = new List<PDFFailure>();
        foreach (var page in pages)
        {
            pdf.Remote = page.Remote;
            pdf.Paper = page.Paper;
            // A margin of zero or below falls back to 12.7.
            pdf.Margin = page.Margin > 0 ? page.Margin : 12.7;
            string error;
            try
            {
                error = await pdf.Write(page.Html, page.Path);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException)
            {
                error = e.Message;
            }
            // An empty error string counts as written; anything else, including a caught exception
            // message, is reported as failed for that page id.
            if (error.Length == 0)
            {
                done.Add(page.Id);
            }
            else
            {
                failed.Add(new PDFFailure { Id = page.Id, Error = error });
            }
        }
        await w.TryAsk(v => WorkerApi.PdfSaveDoneAsync(v, new PdfSaveDoneRequest { Ids = done, Failed = failed }));
    }
}
