/*
 * Row control for a GridList, showing one AirItem: channel, wait-state icon, start, length, file
 * icon and name. Update fills every control from the item. The start and length buttons open an
 * SLTrimEditor at the in or out mark, write the new marks back through SetInOut and notify the
 * owning SplitList. The name button swaps in a text box whose lost focus commits the title to the
 * item and the list, unless Escape was pressed first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using EvveVex;
using Common;

namespace DalriFen
{
  /// <summary>
  /// Interaction logic for SplitItem.xaml
  /// </summary>
  public partial class SplitItem : UserControl, GridList.IItemControl
  {
    public SplitList List; // to fire updates

    AirItem Item; // current item
    bool CanInput;
    /// <summary>
    /// Set by the Escape key so that the lost-focus that follows discards the edit; cleared there
    /// once used.
    /// </summary>
    bool Escape;

    static readonly Brush SomeWhite = Make(0xffe0e0e0);
    static readonly Brush SomeGreen = Make(0xffc0ffc0);
    static readonly Brush SomeRed = Make(0xffffc0c0);
    static readonly Brush SomeMoreRed = Make(0xffff8080);
    static readonly Brush SomeYellow = Make(0xffe0e0c0);
    static readonly Brush SomeGrey = Make(0xffa0a0a0);
    static readonly Brush DirtyGreen = Make(0xffd0e0d0);
    private static readonly Brush LightYellow = Make(0xffffffc0);
    private static readonly Brush LightOrange = Make(0xffffffe0);
    private static readonly Brush LightMag = Make(0xffffd0ff);
    private static readonly Brush LightBlue = Make(0xffc0ffff);

    /// <summary>
    /// Builds a solid brush from a packed colour value through AsColor, passed through Freezed
    /// before being kept in a static field shared by all rows.
    /// </summary>
    static Brush Make(uint color)
    {
      return new SolidColorBrush(color.AsColor()).Freezed();
    }

    public SplitItem(SplitList list)
    {
      List = list;
      InitializeComponent();
    }

    public void SetWidths(double[] widths)
    {
      wPanel.Widths = widths;
    }

    /// <summary>
    /// Rows are reused for different items, so each branch sets every property it touches,
    /// including nulls, to clear what the previous item left behind.
    /// </summary>
    public void Update(int index, object item, int mask)
    {
      CanInput = false;

      Item = (AirItem)item;
      // Channel 0 shows an empty button instead of "0".
      buttonCurrent.Content = Item.Channel == 0 ? null : Item.Channel.ToString();
      if (Item.IsWait())
      {
        buttonState.SetImageContent(AirIcons.CmdIcon(Item));
        buttonState.Background = LightMag;
      }
      else
      {
        buttonState.SetImageContent(null);
        buttonState.Background = null;
      }
      // Service items show no start; their length appears only when the item is a summary.
      if (Item.IsService())
      {
        buttonStart.Content = null;
        buttonStart.Background = null;
        buttonLength.Content = Item.IsSummary() ? Item.StrDuration(0) : null;
        buttonLength.Background = null;
        buttonLength.ToolTip = null;
      }
      else
      {
        buttonStart.Content = Timecode.MakeTime(Item.In, 0);
        buttonStart.Background = Brushes.White;
        buttonLength.Content = Timecode.MakeTime(Item.Duration, 0);
        // In the Error state the length turns red and gets the mLesser tooltip; otherwise white
        // with no tooltip.
        buttonLength.Background = Item.State == StateEnum.Error ? Brushes.Red : Brushes.White;
        buttonLength.ToolTip = Item.State == StateEnum.Error ? (string)mLesser : null;
      }
      buttonIcon.SetImageContent(Item.File != null ? Item.File.FileIcon() : null);
      // Hides any name editor left open for the previous item shown in this row.
      textName.Visibility = Visibility.Hidden;
      buttonName.Content = Item.IsSummary() ? null : Item.Name2();
      buttonName.Background = Item.EditName() ? LightYellow : null;
      CanInput = true;
    }


    static TransString mLesser = "#SplitLesser1sec#The duration of the movie part must be more than 1 sec!";

    private void buttonStart_Click(object sender, RoutedEventArgs e)
    {
      if (Item.File == null) return;
      if (!Item.EditInOut()) return;
      // Opens at the In mark; buttonLength_Click differs only in opening at the Out mark.
      var inout = new SLTrimEditor()
      {
        MarkIn = Item.In.TotalSeconds,
        MarkOut = Item.Out.TotalSeconds,
        Position = Item.In.TotalSeconds,
        Start = -1
      };
      if (!inout.ShowWithPosition(Item.File.File)) return;
      // The editor works in seconds as doubles; marks of 12.5 and 40 become TimeSpans of
      // 00:00:12.5 and 00:00:40.
      Item.SetInOut(TimeSpan.FromSeconds(inout.MarkIn), TimeSpan.FromSeconds(inout.MarkOut), false);
      List.OnTrimChanged(Item);
    }

    private void buttonLength_Click(object sender, RoutedEventArgs e)
    {
      if (Item.File == null) return;
      if (!Item.EditInOut()) return;
      var inout = new SLTrimEditor()
      {
        MarkIn = Item.In.TotalSeconds,
        MarkOut = Item.Out.TotalSeconds,
        Position = Item.Out.TotalSeconds,
        Start = -1
      };
      if (!inout.ShowWithPosition(Item.File.File)) return;
      Item.SetInOut(TimeSpan.FromSeconds(inout.MarkIn), TimeSpan.FromSeconds(inout.MarkOut), false);
      List.OnTrimChanged(Item);
    }

    private void buttonName_Click(object sender, RoutedEventArgs e)
    {
      if (Item.EditName())
      {
        textName.Text = Item.Title;
        textName.Visibility = Visibility.Visible;
        textName.Focus();
        textName.SelectAll();
      }
    }

    private void textName_LostFocus(object sender, RoutedEventArgs e)
    {
      // Hidden first so that both the cancel and the commit path end with the button visible
      // again.
      textName.Visibility = Visibility.Hidden;
      if (Escape)
      {
        Escape = false;
        return;
      }
      // The button text is set directly, so the new name shows before the grid calls Update again.
      buttonName.Content = textName.Text;
      Item.Title = textName.Text;
      List.OnNameChanged(Item);
    }

    private void textName_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        e.Handled = true;
        Escape = true;
        textName.Visibility = Visibility.Hidden;
      }
      else if (e.Key == Key.Return)
      {
        e.Handled = true;
        textName.Visibility = Visibility.Hidden;
      }
    }

  }
}
