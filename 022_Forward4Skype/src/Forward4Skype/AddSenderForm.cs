/*
 * Lets the user pick a capture device and give it an NDI sender name and group. Load binds the
 * cached FDCaptureDevices, placeholder first, proposes "Forward4Skype{n}" with the first free n
 * from Index, and validates at once. Ok closes with OK only when a valid device is chosen and the
 * name is non-blank and not in NamesCollection. Errors show through errorProvider1, and NDISender
 * builds the result.
 */
using FDExtSrvd;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using static FDExtSrvd.FDExtObjectsEnumerator;

namespace Forward4Skype
{
    public partial class AddSenderForm : Form
    {
        /// <summary>
        /// Starting number for the proposed name; Load advances it past names that are already
        /// taken.
        /// </summary>
        int Index { get; set; }
        string[] NamesCollection { get; }

       

        private bool ValidateNDIName()
        {
            if (string.IsNullOrWhiteSpace(tbNDIName.Text))
            {
                errorProvider1.SetError(tbNDIName, "NDI Sender name is empty");
                return false;
            }

            // FirstOrDefault returns null when nothing matches, which means the name is free. The
            // comparison is exact and case-sensitive.
            if( string.IsNullOrEmpty(NamesCollection.FirstOrDefault(name => name == tbNDIName.Text) ))
            {
                errorProvider1.SetError(tbNDIName, string.Empty);                
                return true;
            }

            errorProvider1.SetError(tbNDIName, $"NDI Sender name '{tbNDIName.Text}' already exist");            
            return false;
        }

        private bool ValidateInput()
        {
            // The placeholder at index 0 is invalid, so leaving it selected fails here.
            var index = captureBindingSource.Current as FDObjectInfo;

            if ( index == null || index.Valid == false)
            {
                errorProvider1.SetError(cbInputs, "Choose a Forward device");                
                return false;
            }

            errorProvider1.SetError(cbInputs, string.Empty);
            return true;
        }
        public AddSenderForm( int index, string[] namesCollection )
        {
            InitializeComponent();

            Index = index;
            NamesCollection = namesCollection;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // Because of short-circuit evaluation, the name is not validated and its error not
            // updated while the device choice is invalid.
            if (ValidateInput() && ValidateNDIName())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void AddSenderForm_Load(object sender, EventArgs e)
        {
            // A successful enumeration always holds the placeholder, so only the COMException
            // fallback reaches zero here.
            if(FDExtObjectsEnumerator.FDCaptureDevices.Length == 0)
            {
                Close();
                return;
            }

            
            captureBindingSource.DataSource = FDExtObjectsEnumerator.FDCaptureDevices;
            // Selects the placeholder, so the user has to pick a device before Ok succeeds.
            cbInputs.SelectedIndex = 0;

            // Example: Index 1 with names {"Forward4Skype1","Forward4Skype2"} yields
            // "Forward4Skype3" and leaves Index at 3.
            string ndiName = $@"Forward4Skype{Index}";
            while (!string.IsNullOrEmpty(NamesCollection.FirstOrDefault(name => name == ndiName)))
            {
                ndiName = $@"Forward4Skype{++Index}";
            }

            tbNDIName.Text = ndiName;
            
            // Raises Validating on the child controls, so the missing-device error appears before
            // any input.
            ValidateChildren();
        }

        public NDISender NDISender
        {
            get
            {
                var input = captureBindingSource.Current as FDObjectInfo;

                if ( input == null || input.Valid == false)
                {
                    return null;
                }

                // A new NDISender is built on every read from the current selection and text
                // boxes.
                return new NDISender(false) { NdiName = tbNDIName.Text, NdiGroup= tbNDIGroup.Text, Source = input };
            }
        }


        private void tbNDIName_Validating(object sender, CancelEventArgs e)
        {
            ValidateNDIName();
        }

        private void cbInputs_Validating(object sender, CancelEventArgs e)
        {
            ValidateInput();
        }

        private void captureBindingSource_CurrentChanged(object sender, EventArgs e)
        {
            // Revalidates on every selection change, so the device error clears as soon as a valid
            // entry is picked.
            ValidateInput();
        }
    }
}
