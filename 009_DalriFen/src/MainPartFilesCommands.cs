/*
 * Keeps an editable list of custom commands, stored as strings in Settings.Instance.Pages.Custom,
 * and shows it in listCommands next to reserved GPI commands that MakeGpi puts at the front.
 * Select fills the editor fields from the chosen CommandItem. The text and LostFocus handlers
 * write edits back into its AirItem, and CommandItem.Save copies the command into its stored
 * string. CanInput is cleared while code sets field text, so the TextChanged and SelectionChanged
 * handlers ignore those changes. CommandItem is one list row: it draws the icon, title and
 * tooltip, owns the remove button and saves the command string.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Common;
using DrateBex;
using EvveVex;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using SLTitleRunTimeInterfaces;

namespace DalriFen
{
/// <summary>
/// Interaction logic for MainPartFilesCommands.xaml
/// </summary>
public partial class MainPartFilesCommands : UserControl
{
    /// <summary>
    /// False while Select or a LostFocus handler rewrites fields from code; handlers that check it
    /// then return at once.
    /// </summary>
    private bool							CanInput;
    /// <summary>
    /// Persisted command strings; each non-reserved CommandItem holds one of these entries in Sets.
    /// </summary>
    private ItemList<Item>					CommandSets;
    /// <summary>
    /// Mirrors listCommands.Items in the same order; every add, insert and remove here updates both
    /// lists.
    /// </summary>
    private List<CommandItem>				Items;
    /// <summary>
    /// Selected row and its command, set by Select; both are null when nothing is selected.
    /// </summary>
    private CommandItem						Item;
    private AirItem							Command;
    /// <summary>
    /// Set when an ad-mark stop command is added and cleared when one is removed; it disables
    /// buttonAdMarkStop.
    /// </summary>
    private bool							AdStop;

    private static TransString			mStartAds = "#Start ADS";
    private static TransString			mStopAds = "#Stop ADS";

    public MainPartFilesCommands()
    {
        InitializeComponent();

        CommandSets = Settings.Instance.Pages.Custom;
        Items = new List<CommandItem>();
        LoadCustom();
        Select(0);
    }

    private void Add( CommandItem item )
    {
        Items.Add(item);
        listCommands.Items.Add(item);
        if( item.Command.IsAdMark() && item.Command.Cmd == CmdEnum.MarkStop ) AdStop = true;
    }

    private void LoadCustom()
    {
        Items.Clear();
        listCommands.Items.Clear();
	    // i is the bound and j the index. When an entry fails to parse it is dropped from storage
	    // and both go back by one. Example: with 3 entries and the second invalid, j=1 is removed,
	    // j becomes 1 again after j++, now pointing at the former third entry, and i is 2.
	    for( int i=CommandSets.Count,j=0; j<i; j++ )
	    {
            Item item = CommandSets[j];
            AirItem p = new AirItem(CmdEnum.None,0);
            if( p.FromString(item.Str,null) )
            {
                Add(new CommandItem(this,p,item,false));
            }
            else
            {
                CommandSets.RemoveAt(j);
                j--;
                i--;
            }
        }
        buttonAdMarkStop.IsEnabled = !AdStop;
    }

    public void MakeGpi()
    {
	    // Removes leading rows with no Sets (earlier GPI rows) up to the first custom row, so the
	    // GPI commands are not listed twice.
	    int I = Items.Count;
	    for( int i=0; i<I; i++ )
	    {
            if( Items[i].Sets != null )
            {
                break;
            }

            Items.RemoveAt(i);
            listCommands.Items.RemoveAt(i);
            i--;
            I--;
        }

        // Inserting at a rising index keeps the GPI commands in their returned order, ahead of all
        // custom rows.
        I=0;
        foreach( var f in GpiManager.Instance.Commands() )
        {
            CommandItem item = new CommandItem(this,f,null,true);
            Items.Insert( I, item );
            listCommands.Items.Insert( I, item );
            I++;
        }
    }

    private void Select( int index )
    {
        // Blocks the SelectionChanged and TextChanged handlers while the fields below are set from
        // code.
        CanInput = false;

        index = index.Minv(listCommands.Items.Count-1);
        listCommands.SelectedIndex = index;
        // A negative index, for example with an empty list, leaves Item and Command null and
        // clears the editor.
        Item = index < 0 ? null : (CommandItem) listCommands.Items[index];
        if( Item != null ) listCommands.ScrollIntoView(Item);
        Command = Item == null ? null : Item.Command;

        if( Command == null )
        {
            textTitle.IsEnabled = false;
            textCommand.IsEnabled = false;
            textTitle.Text = null;
            textCommand.Text = null;
            panelTGroup.Visibility = Visibility.Collapsed;
            panelAdMark.Visibility = Visibility.Hidden;
            textCommand.Visibility = Visibility.Visible;
        }
        else
        {
            // Rows without Sets are the GPI rows; they show no title or command text.
            bool reserved = Item.Sets == null;
            bool m = Command.IsMark();
            bool d = Command.IsAdMark();
            bool g = Command.IsMessage();
            bool p = Command.IsTObjGroup();

            // The title can be edited only for mark, message or title-object-group commands on
            // stored rows.
            textTitle.IsEnabled = !reserved && ( m || g || p );
            textTitle.Text = reserved ? null : Command.Title;
            panelAdMark.Visibility = d ? Visibility.Visible : Visibility.Collapsed;
            textMarkId.Text = Command.MarkId.ToString();
            // The mark id box is shown only for MarkStart commands.
            textMarkId.Visibility = Command.Cmd==CmdEnum.MarkStart ? Visibility.Visible : Visibility.Hidden;
            textCommand.Visibility = d ? Visibility.Collapsed : Visibility.Visible;
            textCommand.IsEnabled = !Item.Reserved && !p;
            // The field shown depends on the kind of command: the target for groups, Mark for
            // marks, the shout string for messages, otherwise Text. Group targets are chosen
            // through the checkbox popup, because textCommand is disabled for them.
            textCommand.Text = reserved ? null : p ? Command.Target : ( m ? Command.Mark : ( g ? Command.MessageShoutString() : Command.Text ));
            panelTGroup.Visibility = p ? Visibility.Visible : Visibility.Hidden;
            if( p )
            {
                textDuration.Text = Timecode.MakeTime(Command.Duration,0);
                textFade.Text = Timecode.MakeFade(Command.FadeDuration,0);
            }
        }

        CanInput = true;
    }

    public void UpdateTimes()
    {
        foreach( CommandItem j in Items ) j.Show();
        // Reselecting the current index refreshes the editor fields after the rows are redrawn.
        Select(listCommands.SelectedIndex);
    }

    public void Remove( CommandItem item )
    {
        if( item.Command.IsAdMark() && item.Command.Cmd == CmdEnum.MarkStop )
        {
            AdStop = false;
            buttonAdMarkStop.IsEnabled = true;
        }

        // The index is taken before removal, so Select(i) picks the row that slides into the
        // removed one's place.
        int i = Items.IndexOf(item);
        listCommands.Items.Remove(item);
        Items.Remove(item);
        // Reserved rows have no stored string, so nothing is removed from settings for them.
        if( item.Sets != null ) CommandSets.Remove(item.Sets);
        Select(i);
	}

    public void NewItem( string command )
    {
	    AirItem cmd = new AirItem(CmdEnum.None,0);
	    // The command is stored only if it parses. Either way the last row is then selected, which
	    // is the new row on success.
	    if( cmd.FromString(command,null) )
	    {
            Item item = new Item() { Str = command };
            CommandSets.Add(item);
            Add(new CommandItem(this,cmd,item, false));
            buttonAdMarkStop.IsEnabled = !AdStop;
        }
        Select(Items.Count-1);
    }

    public void Refresh()
    {
	    // Reloads the stored commands, puts the GPI rows back in front and selects the first row.
	    LoadCustom();
	    MakeGpi();
	    Select(0);
    }

    private void listCommands_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if( !CanInput ) return;
        Select(listCommands.SelectedIndex);
    }

    // Title
    private void textTitle_TextChanged(object sender, TextChangedEventArgs e)
    {
        if( !CanInput ) return;
        // Edits go into the command as the user types; they are persisted only on LostFocus
        // through Item.Save.
        Command.Title = textTitle.Text.Trim();
        Item.Show();
    }

    private void textTitle_LostFocus(object sender, RoutedEventArgs e)
    {
        Item.Save();
        // Shows the normalized title with CanInput off, so the rewrite is not parsed again by
        // TextChanged.
        CanInput = false;
        textTitle.Text = Command.Title;
        CanInput = true;
    }

    // Command
    private void textCommand_TextChanged(object sender, TextChangedEventArgs e)
    {
        if( !CanInput ) return;
        string t = textCommand.Text.NotNull().Trim();

	    // Uses the same branching as Select, so text goes back into the field it came from.
	    if( Command.IsMark() ) Command.Mark = t;
	    else if( Command.IsMessage() ) Command.FromMessageShoutString(t);
	    else Command.Text = t;
        Item.Show();
    }

    private void textCommand_LostFocus(object sender, RoutedEventArgs e)
    {
        Item.Save();
        CanInput = false;
        textCommand.Text = Command.IsMark() ? Command.Mark : Command.IsMessage() ? Command.MessageShoutString() : Command.Text;
        CanInput = true;
    }

    // Duration
    private void textDuration_LostFocus(object sender, RoutedEventArgs e)
    {
        // Parses the typed time, saves and redraws the row, then writes back the formatted value,
        // which replaces unreadable input.
        Command.Duration = Timecode.ScanTime(textDuration.Text,0);
        Item.Save();
        Item.Show();
        CanInput = false;
        textDuration.Text = Timecode.MakeTime(Command.Duration,0);
        CanInput = true;
    }

    // Fade Duration
    private void textFade_LostFocus(object sender, RoutedEventArgs e)
    {
        Command.FadeDuration = Timecode.ScanFade(textFade.Text,0,10);
        Item.Save();
        Item.Show();
        CanInput = false;
        textFade.Text = Timecode.MakeFade(Command.FadeDuration,0);
        CanInput = true;
    }

    private void buttonExecute_Click(object sender, RoutedEventArgs e)
    {
        if( Command == null ) return;

        // Title-object group commands are sent as player command strings with the target in
        // braces. For example, target "A,B" with TObjGroupOn gives Player.SetTitleObjects {A,B} 1.
        // Off sends 0, and abort uses AbortTitleObjects. All other commands go through
        // ExecuteShoutCommand.
        switch( Command.Cmd )
        {
        case CmdEnum.TObjGroupOn:
            AirCommands.Instance.ButtonCmd(e,SM.New+"Player.SetTitleObjects {"+Command.Target+"} 1");
            break;
        case CmdEnum.TObjGroupOff:
            AirCommands.Instance.ButtonCmd(e,SM.New+"Player.SetTitleObjects {"+Command.Target+"} 0");
            break;
        case CmdEnum.TObjGroupAbort:
            AirCommands.Instance.ButtonCmd(e,SM.New+"Player.AbortTitleObjects {"+Command.Target+"}");
            break;
        default:
            AirPlayer.Instance.ExecuteShoutCommand(Command,true);
            break;
        }
    }

    private void listCommands_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if( Command == null ) return;
        Item.DblClick(e);
    }

    public void CommandList_Add()
    {
	    if( Command == null ) return;
        AirListManager.Instance.SetCustom(Command);
    }

    private void buttonAdMarkStart_Click(object sender, RoutedEventArgs e)
    {
        // Once added, Add sets AdStop only for the stop variant; NewItem then refreshes the stop
        // button.
        NewItem(SM.New+"markstart {"+"SCTE35"+"/0} 0 "+mStartAds);
    }

    private void buttonAdMarkStop_Click(object sender, RoutedEventArgs e)
    {
        NewItem(SM.New+"markstop {"+"SCTE35"+"} 0 "+mStopAds);
    }

    private void buttonMarkStart_Click(object sender, RoutedEventArgs e)
    {
        NewItem("markstart {mark} 0 Start 'mark'");
    }

    private void buttonMarkStop_Click(object sender, RoutedEventArgs e)
    {
        NewItem("markstop {mark} 0 Stop 'mark'");
    }

    private void buttonTGroupOn_Click(object sender, RoutedEventArgs e)
    {
        // Group commands start with an empty target, so the selection popup is opened for the user
        // to choose one.
        NewItem("titleObjGroupOn {} 0.1 [0.1]");
        OpenSelect();
    }

    private void buttonTGroupOff_Click(object sender, RoutedEventArgs e)
    {
        NewItem("titleObjGroupOff {} 0.1 [0.1]");
        OpenSelect();
    }

    private void buttonTGroupAbort_Click(object sender, RoutedEventArgs e)
    {
        NewItem("titleObjGroupAbort {} 0.1 [0.1]");
        OpenSelect();
    }

    private void buttonMessage_Click(object sender, RoutedEventArgs e)
    {
        NewItem("messageshout \"Command name\" machine/queue subject command");
    }

    private void buttonShout_Click(object sender, RoutedEventArgs e)
    {
        NewItem("shout command");
    }

    private void buttonWaitShout_Click(object sender, RoutedEventArgs e)
    {
        NewItem("waitshout command");
    }

    private void buttonTObjSelectOk_Click(object sender, RoutedEventArgs e)
    {
        if( Command == null ) return;
        SM p = SM.New;
        // Joins the names of the checked boxes with commas into the new target.
        foreach( CheckBox j in checklistTObjects.List )
        {
            if( j.IsChecked == true ) p = p.Sep(",").Add(j.Content);
        }
        Command.Target = p;
        Item.Show();
        Item.Save();
        menuTObjSelect.IsOpen = false;
    }

    private void buttonTObjSelectCancel_Click(object sender, RoutedEventArgs e)
    {
        menuTObjSelect.IsOpen = false;
    }

    private void menuTObjSelect_Opened(object sender, RoutedEventArgs e)
    {
        if( Command == null ) return;
        List<string> list = SLTMTitleFace.Instance.GetTObjList(false);
        // Each name in the list is ticked if it appears in the command's current comma-separated
        // target.
        string[] tobjs = Command.Target.CommaSplit();
        checklistTObjects.CheckCount = list.Count;
        for( int i=0; i<list.Count; i++ )
        {
            checklistTObjects.List[i].Content = list[i];
            checklistTObjects.List[i].IsChecked = tobjs.Contains(list[i]);
        }
    }

    private void textMarkId_LostFocus(object sender, RoutedEventArgs e)
    {
        Command.MarkId = textMarkId.Text.ToIInt(0);
        Item.Save();
        Item.Show();
        CanInput = false;
        textMarkId.Text = Command.MarkId.ToString();
        CanInput = true;
    }

    private void OpenSelect()
    {
        // Runs through the dispatcher so the click happens after the current handler, once NewItem
        // has selected the new row.
        AppDispatcher.BeginInvoke(new Action(()=>buttonTObjSelect.PerformClick()),System.Windows.Threading.DispatcherPriority.Normal);
    }
}

[DesignTimeVisible(false)]
public class CommandItem : ListBoxItem
{
    private MainPartFilesCommands                       Part;
    public AirItem                                      Command;
    public Item                                         Sets;
    public bool                                         Reserved;

    private Label                                       labelIcon;
    private Label                                       labelTitle;
    private Label                                       labelCommand;
    private ConfirmRemoveButton                         buttonClose;

    public CommandItem( MainPartFilesCommands part, AirItem cmd, Item sets, bool reserved )
    {
        // Takes the default ListBoxItem style from resources.
        this.SetResourceReference( ListBoxItem.StyleProperty, typeof(ListBoxItem) );

        // The chained assignment sets both BorderThickness and Padding to zero.
        BorderThickness =
        Padding = new Thickness(0);
        HorizontalContentAlignment = HorizontalAlignment.Stretch;

        Command = cmd;
        Part = part;
        Sets = sets;
        Reserved = reserved;

        StarPanel panel = new StarPanel();
        panel.Spacing = 4;
        panel.ClipToBounds = true;
        
        labelIcon = new Label();
        labelIcon.BorderThickness =
        labelIcon.Padding = new Thickness(0);
        Rich.SetImageWidth( labelIcon, 20 );
        Rich.SetImageHeight( labelIcon, 20 );
        panel.Add( labelIcon, double.NaN, double.NaN );

        labelTitle = new Label();
        panel.Add( labelTitle, double.NaN, double.NaN );

        labelCommand = new Label();
        labelCommand.HorizontalAlignment = HorizontalAlignment.Left;
        panel.Add( labelCommand, 1, double.NaN );

        // Reserved rows get no remove button, so buttonClose stays null; DblClick checks for that.
        if( reserved ) this.Content = panel; else
        {
            StarPanel p = new StarPanel();
            p.Spacing = 4;
            p.Add( panel, 1, double.NaN );

            buttonClose = new ConfirmRemoveButton() { Remove = buttonClose_Remove };
            p.Add( buttonClose, double.NaN, double.NaN );

            this.Content = p;
        }

        Show();
	}

    private void buttonClose_Remove()
    {
        Part.Remove(this);
    }

    public void Show()
    {
        Rich.SetImageContent( labelIcon, AirIcons.CmdIcon(Command) );
        SM p = SM.New;
        // Title-object group rows put the duration and fade in front of the name.
        if( Command.IsTObjGroup() ) p = p+Command.DurationFadeString()+' ';
        labelTitle.Content = p+Command.Name3();
        ToolTip = Command.FileHint();
    }

    public void Save()
    {
        // Reserved rows have no stored string, so Save does nothing for them.
        if( Sets == null ) return;
        Sets.Str = Command.ItemString(null,false);
    }

    public void DblClick( MouseButtonEventArgs e )
    {
        // Ignores double-clicks outside this row or on its remove button; other double-clicks pass
        // the command to SetCustom, as CommandList_Add does.
        if( !MouseHelper.MouseIn(this,e) ) return;
        if( buttonClose != null && MouseHelper.MouseIn(buttonClose,e) ) return;
        AirListManager.Instance.SetCustom(Command);
    }
}
}
