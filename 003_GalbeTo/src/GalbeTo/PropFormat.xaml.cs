/*
 * Edits one file's capture format in a panel. Info holds the applied settings and Work a scratch
 * copy. ShowProps copies Info into Work, fills the plugin list and input labels, looks up the
 * file, then calls ShowParams to fill the editable size, rate, Fcc and audio-mode controls. Most
 * edits only change Work and enable Apply and Cancel, but a plugin change applies at once. Apply
 * copies Work into Info, pushes it to ChannelsView and FilesView, and redraws through ShowProps.
 * The Set flag is raised while code fills controls, so the change handlers ignore those events.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common;
using EvveVex;

namespace GalbeTo
{
/// <summary>
/// Interaction logic for PropFormat.xaml
/// </summary>
public partial class PropFormat: UserControl
{ bool Set;
  /// <summary>
  /// Applied settings; must be assigned before ShowProps, and it is rewritten by Apply.
  /// </summary>
  public FileFormatInfo Info;
  public FileFormatInfo Work;
  /// <summary>
  /// Looked up from Info by GetFile; null disables the panel and skips every file-dependent step.
  /// </summary>
  public ChannelRunInfo.FileRunInfo File;
  public bool FileOk;
  
  /// <summary>
  /// Set starts true, so change events raised while InitializeComponent builds the controls are
  /// ignored until ShowProps clears it.
  /// </summary>
  public PropFormat()
  { Set= true; InitializeComponent();
    Work= new FileFormatInfo();
  }
  
  public bool GetFile()
  { File= ChannelsView.GetFile( Info );
    if( File==null ) return false;
    ShowError();
    return true;
  }

  public void ShowError()
  { var error= ChannelsView.GetError( Info );
    if( !error.IsEmpty() ) textError.ShowText( true,error ); else textError.ShowText( null,null );
  }
  
  public void ShowProps()
  { Work.SetFrom( Info );
    Set= true;
    comboBoxPlugin.Items.Clear(); int i= 0,sel= -1;
    foreach( var pl in FDExtCaptureFace.Plugins )
    { if( pl.Id==Work.Plugin.Val.Id ) sel= i;
      comboBoxPlugin.Items.Add( new ComboBoxItem() { Content=pl.Description,Tag=pl } ); i++;
    }
    // If no listed plugin has the stored plugin's id, the stored description is shown as text
    // instead of a selection. Otherwise the combo is made non-editable and the match selected.
    if( sel<0 ) comboBoxPlugin.ShowText( Work.Plugin.Val.Description,true );
    else
    { comboBoxPlugin.IsEditable= false;
      comboBoxPlugin.SelectedIndex= sel;
    }
    labelWidth.Content= Work.Input.Val.Width.ToIString();
    labelHeight.Content= Work.Input.Val.Height.ToIString();
    labelRate.Content= Work.Input.Val.FrameRate.ToFixed(-2);
    // The panel is enabled only when a file is found. ShowParams still runs and fills the size,
    // rate and params boxes, but skips its file-dependent parts.
    IsEnabled= FileOk= GetFile();
    ShowParams();
    Set= false;
  }
  
  void ShowParams()
  { Set= true;
    var format= Work.Format.Val;
    textBoxWidth.Text= format.Width.ToIString();
    textBoxHeight.Text= format.Height.ToIString();
    textBoxRate.Text= format.FrameRate.ToFixed(-2);
    textBoxParams.Text= Work.ParamsText.Str;
    if( File!=null )
    { if( File.AltFcc.Set )
      { textFcc.Visibility= Visibility.Visible;
        starFcc.Visibility= Visibility.Visible;
        var fcc= Work.Fcc.Val;
        // A stored Fcc of 0 means none chosen, so the file's original Fcc decides the selection.
        if( fcc==0 ) fcc= File.AltFcc.Original;
        comboBoxFcc.Items.Clear(); ComboBoxItem sel= null,o= null;
        foreach( var alt in File.AltFcc.GetAlts() )
        { o= new ComboBoxItem() { Content=alt.Description,Tag=alt.Fcc };
          comboBoxFcc.Items.Add( o );
          if( fcc==alt.Fcc ) sel= o;
        }
        // With no matching alternative, ShowText gets false and the combo falls back to the last
        // item, which is null if the list is empty.
        textBoxFcc.ShowText( fcc.ToFCC(),sel!=null );
        comboBoxFcc.SelectedItem= sel??o;
      }
      else
      { textFcc.Visibility= Visibility.Hidden;
        starFcc.Visibility= Visibility.Hidden;
      }
      if( File.AudioModes>0 )
      { textAudioMode.Visibility= Visibility.Visible;
        starAudioMode.Visibility= Visibility.Visible;
        comboAudioMode.Items.Clear(); int mode= 0;
        // Adds one item per mode index. For example, AudioModes 3 gives items for modes 0, 1 and
        // 2.
        while( mode<File.AudioModes )
        { var item= new ComboBoxItem();
          item.Trans().Text= ItemAudioMode.ModeName(mode++);
          comboAudioMode.Items.Add( item );
        }
        comboAudioMode.SelectedIndex= Work.AudioMode.Val;
      }
      else
      { textAudioMode.Visibility= Visibility.Hidden;
        starAudioMode.Visibility= Visibility.Hidden;
      }
    }
    // The controls now match Work, so nothing is pending.
    buttonFileApply.IsEnabled= false;
    buttonFileCancel.IsEnabled= false;
    Set= false;
  }

  private void comboBoxPlugin_SelectionChanged( object sender,SelectionChangedEventArgs e )
  { if( Set ) return;
    var selected= comboBoxPlugin.SelectedItem as ComboBoxItem;
    if( selected==null ) return;
    var pl= selected.Tag as FDExtCaptureFace.PluginInfo;
    if( pl==null ) return;
    Work.Plugin.Val= pl;
    // The plugin's params come from Work's cache for its id. Fcc resets to 0, so the file's
    // original Fcc is shown again. Without a file only Work changes.
    Work.Params.Val= Work.GetCash( pl.Id );
    Work.Fcc.Val= 0;
    if( File==null ) return;
    GetFormat(); Apply();
  }
  
  void ShowChanges()
  { buttonFileApply.IsEnabled= true;
    buttonFileCancel.IsEnabled= true;
  }
  
  void GetFormat()
  { var format= Work.Format.Val;
    format.Width= textBoxWidth.Text.ToIInt( 0 );
    format.Height= textBoxHeight.Text.ToIInt( 0 );
    format.FrameRate= textBoxRate.Text.ToIDouble( 0 );
    var max= File.Face.Format;
    // A rate within 0.01 of the file's maximum, or above it, snaps to the maximum exactly. For
    // example, with a maximum of 30, an entry of 29.995 becomes 30.
    if( format.FrameRate>max.FrameRate-.01 ) format.FrameRate= max.FrameRate;
    // The mask clears the sign bit and bit 0, giving an even, non-negative value before Limit
    // applies 8 and the file's maximum. For example, 1921 becomes 1920.
    format.Width= (format.Width&0x7fff_fffe).Limit(8,max.Width);
    format.Height= (format.Height&0x7fff_fffe).Limit(8,max.Height);
    // The adjusted values are written back, so the boxes show what will be stored.
    textBoxWidth.Text= format.Width.ToIString(); textBoxHeight.Text= format.Height.ToIString();
    textBoxRate.Text= format.FrameRate.ToFixed(-2);
    Work.Format.Val= format;
  }
  
  void buttonParams_Click( object sender,RoutedEventArgs e )
  { if( File==null ) return;
    // Pending edits are applied first, so the dialog sees the current settings.
    if( buttonFileApply.IsEnabled ) { GetFormat(); Apply(); }
    File.ShowSettingsDialog( SettingsPropView.Info.WindowInfo.CreatedItem );
    // After the dialog, Info's params are cached under its plugin id, Work is reloaded from Info,
    // and Apply pushes the result and redraws.
    Info.SetCash( Info.Plugin.Val.Id,Info.Params.Val );
    Work.SetFrom( Info );
    Apply();
  }
  
  static bool Equal( byte[] a,byte[] b )
  { if( a==null ) return b==null;
    if( b==null ) return false;
    if( a.Length!=b.Length ) return false;
    for( int i= 0; i<a.Length; i++ ) if( a[i]!=b[i] ) return false;
    return true;
  }

  void textBoxWidth_TextChanged( object sender,TextChangedEventArgs e )
  { if( Set ) return;
    // Typed values are not read here; GetFormat reads them when Apply is clicked.
    ShowChanges();
  }

  void comboBoxFcc_SelectionChanged( object sender,SelectionChangedEventArgs e )
  { if( Set ) return;
    uint fcc= 0;
    // No selection or a tag that is not a uint leaves fcc at 0, so the box falls back to Work's
    // current Fcc.
    try { fcc= (uint)(comboBoxFcc.SelectedItem as ComboBoxItem).Tag; }
    catch {}
    if( fcc!=0 )
    { Work.Fcc.Val= fcc;
      textBoxFcc.ShowText( fcc.ToFCC(),true );
    }
    else textBoxFcc.ShowText( Work.Fcc.Str,false );
    ShowChanges();
  }
  
  void Apply()
  { Info.SetFrom( Work );
    ChannelsView.UpdateFile( Info );
    FilesView.UpdateFiles();
    ShowProps();
  }

  void buttonFileApply_Click( object sender,RoutedEventArgs e )
  { GetFormat();
    Apply();
  }

  private void comboAudioMode_SelectionChanged( object sender,SelectionChangedEventArgs e )
  { if( Set ) return;
    Work.AudioMode.Val= comboAudioMode.SelectedIndex;
    ShowChanges();
  }

  private void buttonAudioHelp_Click( object sender,RoutedEventArgs e )
  { tooltipAudioMode.IsOpen= true;
    AppTimer.DoOnce( ()=> { tooltipAudioMode.IsOpen= false; },3 );
  }
  
  private void buttonFileCancel_Click( object sender,RoutedEventArgs e )
  {
    // Discards edits in Work by reloading everything from Info.
    ShowProps();
  }
}
}
