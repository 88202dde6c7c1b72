/*
 * Shows one RpmList entry as a list row: an icon for its checked and connected status, its name,
 * and a tooltip with its state. A remove button is added only when Server.Str is non-null.
 * Removing it takes the row out of its ListBox, drops the entry from RpmManager, and refreshes the
 * air list and file views.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Common;
using CommonWPF;
using EvveVex;
using DrateBex;
using SLOnAirIcons;

namespace DalriFen
{
	[System.ComponentModel.DesignTimeVisible(false)]
	public class RpmItem: ListBoxItem
	{
		private RpmList Rpm;
		private Label labelIcon;
		private Label labelName;
		private ConfirmRemoveButton buttonClose;

		public RpmItem(RpmList rpm):base()
		{
			SetResourceReference(StyleProperty,typeof(ListBoxItem)); //Убираем выделение списка
			HorizontalContentAlignment= System.Windows.HorizontalAlignment.Stretch;

			Rpm = rpm;

			StarPanel starPanel = new StarPanel(){ Spacing=4d };

			labelIcon = new Label(){ BorderThickness=new Thickness(), Padding = new Thickness() };
			labelIcon.SetImageWidth(20);
			labelIcon.SetImageHeight(20);
			starPanel.Add(labelIcon);

			labelName = new Label();
			starPanel.Add(labelName,1.0);
		
			// Without a server string buttonClose stays null, so the row cannot be removed.
			if (Rpm.Sets.Server.Str!=null)
			{
				buttonClose = new ConfirmRemoveButton(){Remove=buttonClose_Remove};
				starPanel.Add(buttonClose);
			}

			Content = starPanel;

			Show();
		}

		private void buttonClose_Remove()
		{
			((ListBox)Parent).Items.Remove(this);

			RpmManager.Instance.Remove(Rpm);
			AirListManager.Instance.CheckState(false);
			MainPartFiles.Instance.RefreshAll(true,false);
		}

		public void Show()
		{
			// Unchecked shows CompAsk; checked but not connected shows CompBad; checked and
			// connected shows Comp.
			labelIcon.SetImageContent(!Rpm.Checked ? Icons.CompAsk : (!Rpm.Connected ? Icons.CompBad : Icons.Comp));
			labelName.Content = Rpm.Sets.Name;
			this.Trans().ToolTip = Rpm.State;
    }
	}
}
