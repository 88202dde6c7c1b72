/*
 * Hosts a CheckBox as a ToolStrip or StatusStrip item; setting Name also names the inner control
 * with a suffix, so "chkAll" gives "chkAll_CheckBox".
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace ZenleLor.Common
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    [DesignerCategory("code")]
    public class ToolStripCheckBox : ToolStripControlHost
    {
        public ToolStripCheckBox()
            : base(new CheckBox())
        { }

        public CheckBox CheckBox
        {
            get { return Control as CheckBox; }
        }
        public new string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                this.CheckBox.Name = value + "_CheckBox";
            }
        }
    }
}
