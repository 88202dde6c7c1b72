/*
 * Properties pane of the settings window. It holds several property panels, and Selector shows one
 * of them at a time. Each Show method selects a panel and then fills it, while ShowNone selects
 * none and clears the title. RefreshFile and RefreshChannel redraw only a panel that is visible,
 * and HideChannel clears the pane only when the visible channel panel shows the given item.
 */
using System.Windows;
using System.Windows.Controls;
using EvveVex;

namespace GalbeTo
{
  public partial class SettingsPropView : UserControl
  {
    public static TransString TypeTitle = @"#Properties";
    public static ViewSaveInfo<SettingsPropView> Info = new ViewSaveInfo<SettingsPropView>(null, SettingsWindow.Info) { PositionPane = "Right" };

    public SettingsPropView()
    {
      InitializeComponent();
    }

    public void ShowGeneralExternal()
    {
      Selector.Select(propGeneralExternal);
      propGeneralExternal.ShowProps();
    }

    public void ShowGeneralChannels()
    {
      Selector.Select(propGeneralChannels);
      propGeneralChannels.ShowProps();
    }

    public void ShowGeneralFiles()
    {
      Selector.Select(propGeneralFiles);
      propGeneralFiles.ShowProps();
    }

    public void ShowGeneralPreview()
    {
      Selector.Select(propGeneralPreview);
      propGeneralPreview.ShowProps();
    }

    public void ShowGeneralGpi()
    {
      Selector.Select(propGeneralGpi);
      propGeneralGpi.ShowProps();
      // The GPI panel is filled once now and again through a zero-delay AppTimer.DoOnce call.
      AppTimer.DoOnce(() => { propGeneralGpi.ShowProps(); }, 0);
    }

    public void ShowFile(ContentControl item)
    {
      Selector.Select(propFile);
      propFile.SetItem(item);
    }

    public void ShowChannel(ContentControl item)
    {
      Selector.Select(propChannel);
      propChannel.SetItem(item);
    }

    public void SetTitle(TransString title)
    {
      textTitle.Trans().Text = title;
    }

    public void ShowNone()
    {
      // -1 selects no panel.
      Selector.Select(-1);
      SetTitle(TransString.None);
    }

    public void RefreshFile()
    {
      if (propFile.Visibility == Visibility.Visible)
        propFile.Refresh();
    }

    public void RefreshChannel()
    {
      if (propChannel.Visibility == Visibility.Visible)
        propChannel.Refresh();
    }

    public void HideChannel(ContentControl item)
    {
      // Both conditions are needed: hiding a different channel item leaves the pane as it is.
      if ((propChannel.Visibility == Visibility.Visible) && (propChannel.TreeItem == item))
        ShowNone();
    }

    public void Refresh()
    {
      // Unlike RefreshFile and RefreshChannel, this redraws the file and channel panels even when
      // they are hidden, and it leaves the external and GPI panels untouched.
      propGeneralChannels.ShowProps();
      propGeneralFiles.ShowProps();
      propGeneralPreview.ShowProps();
      propFile.Refresh();
      propChannel.Refresh();
    }
  }
}
