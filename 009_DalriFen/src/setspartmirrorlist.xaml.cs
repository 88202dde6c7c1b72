/*
 * One row in the mirror server list: an icon, the machine's title filling the middle, and a
 * confirm-remove button, laid out in a StarPanel. Show re-reads the wrapped SendItem and switches
 * to the bad-computer icon with ErrorText as tooltip whenever an error text is set. Removing takes
 * the row out of its parent ListBox, then asks MirrorFace to drop the machine.
 */
using System.Windows; // for dependencyproperty
using System.Windows.Controls; // for listboxitem
using EvveVex; // handlebutton
using SLOnAirIcons; // icons

namespace DalriFen
{

  [System.ComponentModel.DesignTimeVisible(false)]
  public class MirrorItem : ListBoxItem
  {
    Label labelIcon;
    Label labelName;
    ConfirmRemoveButton buttonClose;

    MirrorFace.SendItem Item;

    public MirrorItem(MirrorFace.SendItem item)
    {
      // styling
      SetResourceReference(StyleProperty, typeof(ListBoxItem));
      HorizontalContentAlignment = HorizontalAlignment.Stretch;
      // store
      Item = item;
      // inside panel
      var panel = new StarPanel();
      panel.Spacing = 4;
      // add content
      labelIcon = new Label();
      labelIcon.BorderThickness = new Thickness();
      labelIcon.Padding = new Thickness();
      labelIcon.SetImageWidth(20);
      labelIcon.SetImageHeight(20);
      panel.Add(labelIcon, double.NaN, double.NaN);
      labelName = new Label();
      panel.Add(labelName, 1, double.NaN);
      // button close
      buttonClose = new ConfirmRemoveButton();
      buttonClose.Remove = buttonClose_Remove;
      panel.Add(buttonClose, double.NaN, double.NaN);

      this.Content = panel;

      Show();
    }

    void buttonClose_Remove()
    {
      (this.Parent as ListBox).Items.Remove(this);
      MirrorFace.Instance.RemoveMachine(Item);
    }

    public void Show()
    {
      labelIcon.SetImageContent(Item.ErrorText == null ? SLOnAirIcons.Icons.Comp : SLOnAirIcons.Icons.CompBad);
      labelName.Content = Item.TitleStr();
      this.Trans().ToolTip = Item.ErrorText;
    }

  }

}
