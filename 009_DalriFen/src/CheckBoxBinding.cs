/*
 * Keeps a CheckBox and a bool Item in step both ways: a click writes the item and then runs the
 * optional action, and item changes update the box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common;
using EvveVex;
namespace DalriFen
{
public class CheckBoxBinding : Binding
  {
  public CheckBox Control;
  public Item<bool> Item;
  public Action Action;
  bool Set;

  public CheckBoxBinding(CheckBox control,Item<bool> item,Action action = null)
    {
    Control = control;
    Item = item;
    Action = action;
    Control.IsChecked = Item.Val;
    Control.Click += Control_Click;
    Item.ChangedList.Add(Item_Changed);
    }

  void Control_Click(object sender,RoutedEventArgs e)
    {
    // Set makes Item_Changed ignore the change this click causes, so the value is not pushed back
    // to the box.
    Set = true;
    Item.Val = Control.IsChecked.IsTrue();
    Set = false;
    if(Action != null) Action();
    }

  void Item_Changed()
    {
    if(Set) return;
    Control.IsChecked = Item.Val;
    }

  public override void Close()
    {
    Control.Click -= Control_Click;
    Item.ChangedList.Remove(this);
    Action = null;
    base.Close();
    }
  }
}
