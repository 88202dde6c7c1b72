/*
 * Runs an input callback for an editable ComboBox when a list entry is selected, or when typed
 * text that matches no entry loses focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EvveVex;
using Common;
namespace DalriFen
{
/// <summary>
/// ComboBox Editable helper
/// </summary>
public class ComboHelper
  {
  public ComboBox Box;
  public Action Input;
  public bool Changed;

  public ComboHelper(ComboBox box,Action input = null)
    {
    Box = box;
    Input = input;
    Box.AddHandler(TextBoxBase.TextChangedEvent,new TextChangedEventHandler(Box_TextChanged) );
    Box.SelectionChanged += Box_SelectionChanged;
    Box.LostFocus += Box_LostFocus;
    }

  void DoInput()
    {
    Changed = false;
    if(Input != null) Input();
    }

  void Box_LostFocus(object sender,RoutedEventArgs e)
    {
    if(Changed) DoInput();
    }

  void Box_SelectionChanged(object sender,SelectionChangedEventArgs e)
    {
    if(Box.SelectedIndex < 0) return;
    DoInput();
    }

  void Box_TextChanged(object sender,TextChangedEventArgs e)
    {
    // Typed text matching no entry leaves SelectedIndex at -1 and marks input pending until focus
    // is lost; text matching an entry clears the flag.
    Changed = Box.SelectedIndex < 0;
    }
  }
}
