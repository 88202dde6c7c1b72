/*
 * Holds two small data holders. ComboBoxItem binds an id and caption to a combo box; ToString
 * returns the caption, and the text colour is derived from the background through
 * Service.Contrast, or is gray when the item is disabled. finfo records a file's name, lower-case
 * extension, size and creation time at the moment its name is assigned.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZenleLor.Common
{
    /// <summary>
    /// Item structure for DataBinding with ComboBox
    /// </summary>
    public class ComboBoxItem
    {
        /// <summary>
        /// ID value of item
        /// </summary>
        public int Id;

        /// <summary>
        /// caption of item
        /// </summary>
        public string Value;

        /// <summary>
        /// item's BackColor
        /// </summary>
        public Color BackColor;

        /// <summary>
        /// IsEnabled item's
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// item's ForeColor
        /// </summary>
        public Color ForeColor
        {
            // Computed on every read with no backing field, so changing BackColor or Enabled takes
            // effect immediately.
            get
            {
                if (Enabled) return Service.Contrast(BackColor);
                return SystemColors.GrayText;
            }
        }

        /// <summary>
        /// Defaults: caption "Item", id −1, the system window colour, enabled.
        /// </summary>
        public ComboBoxItem()
        {
            Value = "Item";
            Id = -1;
            BackColor = SystemColors.Window;
            Enabled = true;
        }

        public ComboBoxItem(int Id, String Value, Color BackColor, bool Enabled)
        {
            this.Id = Id;
            this.Value = Value;
            this.BackColor = BackColor;
            this.Enabled = Enabled;
  }

        public override string ToString()
        {
            return Value;
        }
    }

	/// <summary>
	/// Struct for getting rename-info of file
	/// </summary>
	public struct finfo
	{
		string m_name;
		string m_ext;
		long m_size;
		DateTime m_tc;

		/// <summary>
		/// All fields are assigned first because a struct constructor must initialise every field
		/// before using a property setter on itself.
		/// </summary>
		public finfo(string name)
		{
			m_name = "";
			m_ext = "";
			m_size = -1;
            m_tc = DateTime.MinValue;
			FileName = name;
		}

        public string FileName
        {
            // Reads the file system on each assignment; a missing file makes FileInfo.Length
            // throw. The stored size and time are not refreshed later.
            set
            {
                m_name = value;
                m_ext = Service.GetExtension(m_name).ToLower();
                System.IO.FileInfo fi = new System.IO.FileInfo(m_name);
                m_size = fi.Length;
                m_tc = fi.CreationTime;
            }
            get { return m_name; }
        }

        public string FileExtension
        {
            get { return m_ext; }
        }

        public long FileSize
        {
            get { return m_size; }
        }

        public DateTime FileCreationTime
        {
            get { return m_tc; }
        }
	}
}
