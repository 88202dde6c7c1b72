/*
 * A list row for one GpiManager.Event shows a status icon, the event's settings string and title,
 * and a remove button. The constructor builds the row. Pressing remove passes the row to the
 * owning SetsPartGpi through Part.Remove. Show reads the Event fields again each time it runs, so
 * calling it later brings the row up to date with the event.
 */
using static DalriFen.GpiManager;
using EvveVex;
using DrateBex;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace DalriFen
{
    [DesignTimeVisible(false)]
    public class EventItem : ListBoxItem
    {
        SetsPartGpi Part;
        public GpiManager.Event Event;
        Label labelIcon, labelGpi, labelTitle;
        ConfirmRemoveButton buttonClose;

        public EventItem(SetsPartGpi part, GpiManager.Event e)
        {
            // Points the style at the ListBoxItem style resource rather than a style keyed to this
            // subclass, so the row looks like an ordinary list item.
            SetResourceReference(FrameworkElement.StyleProperty, typeof(ListBoxItem));
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            Event = e;
            Part = part;
            StarPanel panel = new StarPanel { Spacing = 4 };
            labelIcon = new Label { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            labelIcon.SetImageWidth(20);
            labelIcon.SetImageHeight(20);
            panel.Add(labelIcon);
            labelGpi = new Label();
            panel.Add(labelGpi);
            labelTitle = new Label { HorizontalAlignment = HorizontalAlignment.Left };
            // The title is the only child added with a star weight, unlike the icon, settings
            // label and button.
            panel.Add(labelTitle, star: 1);
            buttonClose = new ConfirmRemoveButton { Remove = buttonClose_Remove };
            panel.Add(buttonClose);
            Content = panel;
            // Show runs last because it writes into the labels created above.
            Show();
        }

        void buttonClose_Remove()
        {
            Part.Remove(this);
        }

        public void Show()
        {
            // An invalid event gets the error icon whatever its direction. Otherwise the icon is
            // chosen by whether the settings type is an input or an output.
            labelIcon.SetImageContent(Event.Valid == false ? SLOnAirIcons.Icons.Sig1Err
                : Event.Sets.Type.Val.IsInput() ? SLOnAirIcons.Icons.SigIn1
                : SLOnAirIcons.Icons.SigOut1);
            labelGpi.Content = Event.Sets.Str;
            labelTitle.Content = Event.Title;
            this.Trans().ToolTip = Event.ErrorText;
        }
    }
}
