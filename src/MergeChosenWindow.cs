/*
 * Shows contacts already chosen, read-only, and merges every one of them into a single kept
 * contact with one worker request. The kept contact comes from Merging.Keeps over the whole list,
 * and every other contact is sent as one to fold into it. The undo mark is taken before the
 * request and undo is offered after it, whether or not an error came back. On success the dialog
 * closes with a true result; on failure it shows the error and lets the person press Merge again.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Lantario;

namespace Vellenor;

// The contacts a person has chosen, combined into one with every detail of every one of them. Undo puts them back
internal class MergeChosenWindow : Window
{
    private readonly TextBlock problem = new()
    {
        Foreground = Ui.Caution,
        TextWrapping = TextWrapping.Wrap,
        Visibility = Visibility.Collapsed,
        Margin = new Thickness(0, 0, 0, 6),
    };

    private readonly MainWindow         w;
    private readonly string             email;
    private readonly List<ContactRow>   contacts;
    private readonly Button             merge;

    // The one the others are combined into
    private string Kept => Merging.Keeps(contacts)?.ResourceName ?? "";

    public MergeChosenWindow(MainWindow w, string email, List<ContactRow> contacts)
    {
        this.w        = w;
        this.email    = email;
        this.contacts = contacts;

        Owner  = w;
        Title  = $"Merge {contacts.Count:N0} Contacts";
        Width  = 520;
        Height = 420;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        new DialogUndo(this);

        DockPanel panel = new() { Margin = new Thickness(16) };

        StackPanel head = new();
        head.Children.Add(new TextBlock
        {
            Text         = Title,
            FontSize     = Ui.TitleSize,
            FontWeight   = FontWeights.SemiBold,
            Margin       = new Thickness(0, 0, 0, 8),
        });
        // The name shown is that of the contact whose ResourceName equals Kept; if none matches,
        // the null name interpolates as nothing.
        head.Children.Add(new TextBlock
        {
            Text         = $"These contacts are combined into one named {contacts.FirstOrDefault(c => c.ResourceName == Kept)?.Name}, with every address, number and other detail of them, at {email} and on this computer. Rename it afterwards if you wish. Undo puts them back.",
            TextWrapping = TextWrapping.Wrap,
            Foreground   = Ui.Secondary,
            Margin       = new Thickness(0, 0, 0, 8),
        });
        head.Children.Add(problem);

        DockPanel.SetDock(head, Dock.Top);
        panel.Children.Add(head);

        StackPanel foot = new()
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 10, 0, 0),
        };

        Button cancel = Ui.Button("Cancel", Close);
        // IsCancel lets Escape close the dialog through this button.
        cancel.IsCancel = true;
        foot.Children.Add(cancel);

        merge = Ui.Button("Merge", Merge);
        // IsDefault lets Enter start the merge.
        merge.IsDefault = true;
        // A single contact has nothing to merge
        merge.IsEnabled = contacts.Count > 1;
        foot.Children.Add(merge);

        DockPanel.SetDock(foot, Dock.Bottom);
        panel.Children.Add(foot);

        // Every contact is shown with its details, not to be chosen again
        ListBox list = new() { HorizontalContentAlignment = HorizontalAlignment.Stretch };

        foreach (ContactRow contact in contacts)
        {
            string text = string.Join(", ", new[] { contact.Name, contact.Emails, contact.Phone, contact.Organization }.Where(c => c.Length > 0));

            // Items cannot take keyboard focus, since the list only shows what will be combined.
            list.Items.Add(new ListBoxItem
            {
                Content      = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 2) },
                Focusable    = false,
            });
        }

        panel.Children.Add(list);

        Content = panel;
    }

    // Combines every contact chosen into the one that is being kept, and closes when that succeeds
    private async void Merge()
    {
        string       kept   = Kept;
        // With contacts A, B and C and B kept, others is [A, C], so the request folds A and C into
        // B.
        List<string> others = contacts.Select(c => c.ResourceName).Where(rn => rn != kept).ToList();
        // Stops a second press while the merge runs
        merge.IsEnabled = false;
        Ui.Rename(merge, "Merging…");

        // Where undo goes back to
        long mark = w.UndoMark;

        (Status? _, string? error) = await w.TryAsk(v => WorkerApi.MergeContactGroupsAsync(v, new MergeContactGroupsRequest
        {
            Email  = email,
            Merges = [new ContactMerge { Keep = kept, Others = others }],
        }));

        // Called on both paths, so undo is offered from the mark even when the request reported an
        // error.
        await w.OfferUndo(mark);

        // Setting DialogResult closes a window opened with ShowDialog and makes that call return
        // true.
        if (error is null) DialogResult = true;
        else
        {
            problem.Text       = error;
            problem.Visibility = Visibility.Visible;
            // Restores the label and button so that another press sends the same merge again.
            Ui.Rename(merge, "Merge");
            merge.IsEnabled = true;
        }
    }
}
