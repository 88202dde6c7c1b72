/*
 * Builds a printable HTML report of what aired in a chosen period, from inside a host application.
 * The plugin reads the channel selected on the host form and opens a modal form with it. The form
 * fills its channel list from the channels table and restores period type, date and channel from a
 * per-user registry key. The generate button reads report settings from that same key and saves
 * the current choices back. It then turns the period into a date range, queries the air log,
 * merges split airings, sorts by name and renders rows into a web browser control, which save,
 * print and copy act on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Data.SqlClient;

using Microsoft.Win32;

using ZenleLor.Common;

namespace ZenleLor.Plugin
{
    public class RepRAO : IPlugin
    {
        private String NameRu = "Отчёт в РАО";
        private String NameEn = "Report to RAO";
        private String DescriptionRu = "Отчёт об авторских правах в РАО";
        private String DescriptionEn = "Report about copyrights into RAO";

        /// <summary>
        /// Name and Description return the Russian texts only when the current culture's LCID is
        /// 1049; every other culture gets the English pair.
        /// </summary>
        public string Name { get { return System.Globalization.CultureInfo.CurrentCulture.LCID != 1049 ? NameEn : NameRu; } }
        public string Description { get { return System.Globalization.CultureInfo.CurrentCulture.LCID != 1049 ? DescriptionEn : DescriptionRu; } }
        public FDPrg Product { get { return FDPrg.ZenleLor; } }
        public FDPrgCategory Category { get { return FDPrgCategory.Report; } }

        /// <summary>
        /// Expects win to be a Form holding a tool strip named toolStrip2 with an item named Chnl.
        /// The cast to Form sits outside the try, so any other window type throws here. Returns 0
        /// whenever the form closes normally.
        /// </summary>
        public int Execute(System.Windows.Forms.IWin32Window win, string ConnectionString)
        {
            System.Windows.Forms.Control[] ctrls = ((System.Windows.Forms.Form)win).Controls.Find("toolStrip2", true);
            int Chnl = 1;

            try
            {
                // A missing tool strip, a missing item or a non-int selected value all throw
                // inside the try. The message is shown and Chnl keeps its default of 1.
                Chnl = (int)(((ToolStripCmbBox)(ctrls[0] as System.Windows.Forms.ToolStrip).Items["Chnl"]).SelectedValue);
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(win, ex.Message);
            }
            // Chnl is passed to the form, which selects it when the registry holds no saved
            // channel.
            using (ZenleLor.Plugins.RepRAOFrm frm = new ZenleLor.Plugins.RepRAOFrm(Chnl, ConnectionString))
            {
                frm.ShowDialog();
            }

            return 0;
        }
    }
}

namespace ZenleLor.Plugins
{
    public class RepRAOFrm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Entry for the channel list. It keeps the id for matching and for the registry, while
        /// ToString supplies the text the combo box displays.
        /// </summary>
        class ChItem
        {
            public int ID;
            public String Name;
            public override string ToString() { return Name; }
            public ChItem(int id, String name) { ID = id; Name = name; }
        }
        /// <summary>
        /// Connection string kept for the settings dialog and the report query, which both run
        /// after the constructor has returned.
        /// </summary>
        string cs = "";

        /// <summary>
        /// The order matters here. Controls must exist before they are set, and defaults are set
        /// first. The channel list must be filled before the saved channel can be matched against
        /// it, and the registry values then overwrite the defaults.
        /// </summary>
        public RepRAOFrm(int channel, String ConnectionString)
        {

            InitializeComponent();

            cs = ConnectionString;

            toolStripComboBox1.SelectedIndex = 0;

            // Fallback date only; the registry read below replaces it with the saved date or with
            // today.
            DateTime dt = DateTime.Now.Date.AddMonths(-1);
            toolStripDateTimePicker1.Value = dt.AddDays(dt.Day - 1);

            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // Every row of channels becomes one ChItem. An empty table leaves the combo
                    // box with no items and no selection.
                    command.CommandText = string.Format("SELECT id, name FROM channels");
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        toolStripComboBox2.Items.Clear();
                        while (reader.Read())
                        {
                            toolStripComboBox2.Items.Add(new ChItem((int)reader["id"], reader["name"].ToString()));
                        }
                    }
                }
                connection.Close();
            }

            // The source selector is forced to its second entry and then disabled and hidden, so
            // the user cannot change it. No code in this form reads it afterwards.
            toolStripComboBox3.SelectedIndex = 1;
            toolStripComboBox3.Enabled = false;
            toolStripComboBox3.Visible = false;

            string sfx = "";
            // CreateSubKey opens the key or creates it empty, so on a first run every GetValue
            // below falls back to its default. sfx is empty, which makes the key path fixed.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(string.Format(@"SOFTWARE\PrivaDor-NSK\ZenleLor{0}\RepRAO", sfx)))
            {
                // Stored as an integer index into the period list. The default of 0 selects the
                // month period.
                toolStripComboBox1.SelectedIndex = (int)regKey.GetValue("Period", 0);
                toolStripDateTimePicker1.Value = ReadDate(regKey);
                // A saved channel wins; without one, the host's channel is used. If neither id is
                // in the list, the loop selects nothing.
                int chv = (int)regKey.GetValue("Channel", channel);
                foreach (var item in toolStripComboBox2.Items)
                {
                    if (((ChItem)item).ID == chv) { toolStripComboBox2.SelectedItem = item; break; }
                }
                regKey.Close();
            }
        }
        // The date is saved and read back in the invariant culture: a language switch changes the
        // current culture between runs.
        public static DateTime ReadDate(RegistryKey regKey)
        {
            // With no saved value, today's date is formatted invariantly and parsed back, which
            // gives today at midnight.
            return DateTime.Parse(regKey.GetValue("Date", DateTime.Now.Date.ToString(CultureInfo.InvariantCulture)).ToString(), CultureInfo.InvariantCulture);
        }
        public static void WriteDate(RegistryKey regKey, DateTime date)
        {
            // Stored as a string value, which is the form ReadDate parses.
            regKey.SetValue("Date", date.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
        }
        /// <summary>
        /// Opens the settings dialog modally over this form, passing the saved connection string.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            SetRAO frm = new SetRAO(cs);
            frm.ShowDialog(this);
        }
        /// <summary>
        /// Produces the report in stages. First it reads the settings and saves the toolbar choices
        /// to the registry, then it derives the date range. Next it queries and merges the airings,
        /// and finally it renders HTML into webBrowser1.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            string types = "";
            string sfx = "";
            int stud = -1;
            int cntr = -1;
            int rezh = -1;
            int cmpz = -1;

            DataTable dtv = new DataTable();

            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(string.Format(@"SOFTWARE\PrivaDor-NSK\ZenleLor{0}\RepRAO", sfx)))
            {
                // Types holds base64 text of packed 4-byte integers. Each one is decoded with
                // BitConverter in machine byte order and appended to a comma list. Example: 8
                // bytes holding 3 and 7 give "3, 7". With no decoded id, types stays empty and no
                // report is built.
                var bb = Convert.FromBase64String(regKey.GetValue("Types", "").ToString());
                int ii = 0;
                for (int i = 0; i < bb.Length; i += 4)
                {
                    int id = BitConverter.ToInt32(bb, ii);
                    ii += 4;
                    types = string.Format("{0}{1}{2}", types, string.IsNullOrEmpty(types) ? "" : ", ", id);
                }
                // -1 marks each of the four parameter ids as unset.
                stud = (int)regKey.GetValue("Stud", -1);
                cntr = (int)regKey.GetValue("Cntr", -1);
                rezh = (int)regKey.GetValue("Rezh", -1);
                cmpz = (int)regKey.GetValue("Cmpz", -1);
                // Period, date and channel are saved before the settings check, so they are
                // remembered even when no report is produced.
                regKey.SetValue("Period", toolStripComboBox1.SelectedIndex);
                WriteDate(regKey, toolStripDateTimePicker1.Value);
                // With no channel selected (an empty channels table, or the saved one not in it) the
                // saved channel stays as it was.
                if (toolStripComboBox2.SelectedItem != null)
                    regKey.SetValue("Channel", ((ChItem)toolStripComboBox2.SelectedItem).ID);
                regKey.Close();
            }
            // The report needs at least one type id and all four parameter ids. Otherwise the
            // settings dialog opens and the method returns without touching the browser.
            if (string.IsNullOrEmpty(types) || stud == -1 || cntr == -1 || rezh == -1 || cmpz == -1)
            {
                SetRAO frm = new SetRAO(cs);
                frm.ShowDialog(this);
                return;
            }
            // Placeholders only; every switch branch overwrites both.
            DateTime dtf = DateTime.Now;
            DateTime dtt = DateTime.Now;
            // Turns the period index and the picked date into an inclusive first and last day,
            // always within one calendar year.
            switch (toolStripComboBox1.SelectedIndex)
            {
                case 0:
                    dtf = new DateTime(toolStripDateTimePicker1.Value.Year, toolStripDateTimePicker1.Value.Month, 1);
                    dtt = dtf.AddMonths(1).AddDays(-1);
                    break;
                case 1:
                    // Quarter from the month: May gives 5/3 = 1, plus 1 for the nonzero remainder,
                    // which is quarter 2, so dtf is April 1 and dtt is June 30. March gives 3/3 =
                    // 1 with no remainder, which is quarter 1.
                    int qq = toolStripDateTimePicker1.Value.Month / 3 + (toolStripDateTimePicker1.Value.Month % 3 == 0 ? 0 : 1);
                    dtf = new DateTime(toolStripDateTimePicker1.Value.Year, 1 + 3 * (qq - 1), 1);
                    dtt = dtf.AddMonths(3).AddDays(-1);
                    break;
                case 2:
                    // Half-year: August gives (8 - 1)/6 + 1 = 2, so dtf is July 1 and dtt is
                    // December 31.
                    qq = (toolStripDateTimePicker1.Value.Month - 1) / 6 + 1;
                    dtf = new DateTime(toolStripDateTimePicker1.Value.Year, 1 + 6 * (qq - 1), 1);
                    dtt = dtf.AddMonths(6).AddDays(-1);
                    break;
                // Index 3, the year, and any other index fall through to here.
                default:
                    dtf = new DateTime(toolStripDateTimePicker1.Value.Year, 1, 1);
                    dtt = new DateTime(toolStripDateTimePicker1.Value.Year, 12, 31);
                    break;
            }
            // The page is assembled as one string, starting with the head and its styles. The wb
            // and wbb classes are the borderless cells used in the footer, and mp is the
            // borderless signature table.
            string htm = "";
            htm += "<html><head><title>Отчет в РАО и ВОИС</title><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\"/>\n";
            htm += "<STYLE type=\"text/css\">\n";
            htm += "table{\n";
            htm += "	border-collapse:collapse;\n";
            htm += "	border:solid windowtext .5pt;\n";
            htm += "	cellspaceing:0;\n";
            htm += "	padding:5.4pt\n";
            htm += "}\n";
            htm += "table.mp{\n";
            htm += "	border-collapse:collapse;\n";
            htm += "	border:solid windowtext 0pt;\n";
            htm += "	cellspaceing:0;\n";
            htm += "	padding:5.4pt\n";
            htm += "}\n";
            htm += "tr{\n";
            htm += "	border-collapse:collapse;\n";
            htm += "	border:solid windowtext 1.0pt;\n";
            htm += "	cellspaceing:0\n";
            htm += "}\n";
            htm += "td{\n";
            htm += "	border-collapse:collapse;\n";
            htm += "	border:solid windowtext 1.0pt;\n";
            htm += "	cellspaceing:0;\n";
            htm += "	padding:1pt\n";
            htm += "}\n";
            htm += "td.wb{\n";
            htm += "	border-collapse:collapse;\n";
            htm += "	border:solid windowtext 0pt;\n";
            htm += "	cellspaceing:0;\n";
            htm += "	padding:1pt\n";
            htm += "}\n";
            htm += "td.wbb{\n";
            htm += "	border-collapse:collapse;\n";
            htm += "	border:solid windowtext 0pt;\n";
            htm += "	cellspaceing:0;\n";
            htm += "	padding:1pt;\n";
            htm += "	font-weight:bold\n";
            htm += "}\n";
            htm += "th{\n";
            htm += "	border-collapse:collapse;\n";
            htm += "	border:solid windowtext 1.0pt;\n";
            htm += "	cellspaceing:0;\n";
            htm += "	padding:5.4pt;\n";
            htm += "	text-align:center;\n";
            htm += "	font-weight:bold\n";
            htm += "}\n";
            htm += "h1{\n";
            htm += "	text-align:center;\n";
            htm += "	font-weight:bold\n";
            htm += "}\n";
            htm += "h2{\n";
            htm += "	text-align:center;\n";
            htm += "	font-weight:bold\n";
            htm += "}\n";
            htm += "</style></head><body>";

            // GetPeriodName has text for every range the switch can produce, because both ends
            // always share a year.
            htm += "<h1>ОТЧЕТ</h1><h2>об использовании аудиовизуальных произведений, содержащих музыкальные произведения (с текстом и без текста)<br>" + GetPeriodName(dtf, dtt) + " </h2>";
            // Nine header columns. Each data row and the blank separator row below carry nine
            // cells to match. Tags are left unclosed, and the browser closes them implicitly.
            htm += "<table width=\"100%\"><tr><th>Наименование аудиовизуального произведения (номер и название серии)<th>Дата и время выхода (число, часы минуты)<th>Год создания<th>Жанр (тип)<th>Киностудия (производитель)<th>Страна создания<th>Режиссёр<th>Композитор оригинальной музыки<th>Длитеьность";
            using (SqlConnection connection = new SqlConnection(cs))
            {
                connection.Open();
                using (SqlCommand command = connection.CreateCommand())
                {
                    // types is spliced into the IN list as text, not as a parameter; it is only
                    // built from Int32 values decoded from the registry, and an empty list never
                    // gets here because of the check above. A clip with no params row for a role
                    // shows '&nbsp;' in that column.
                    command.CommandText = "SELECT l.clipid, l.recdt, ISNULL(l.realduration, 0) realduration, a.name, a.type, a.duration, a.year, a.stud, a.cntr, a.rezh, a.cmpz  FROM onair_log l RIGHT JOIN (SELECT c.[id], c.name name, ISNULL(t.name, '&nbsp') type, c.[duration], c.year, ISNULL(p.stud, '&nbsp;') stud, ISNULL(p.cntr, '&nbsp;') cntr, ISNULL(p.rezh, '&nbsp;') rezh, ISNULL(p.cmpz, '&nbsp;') cmpz FROM clip c LEFT JOIN (SELECT s.rolid, STRING_AGG(s.stud, ', ') stud, STRING_AGG(s.cntr, ', ') cntr, STRING_AGG(s.rezh, ', ') rezh, STRING_AGG(s.cmpz, ', ') cmpz FROM (SELECT p.rolid, p.value stud, NULL cntr, NULL rezh, NULL cmpz FROM params p WHERE p.idprm=@stud UNION SELECT p.rolid, NULL stud, p.value cntr, NULL rezh, NULL cmpz FROM params p WHERE p.idprm=@cntr UNION SELECT p.rolid, NULL stud, NULL cntr, p.value rezh, NULL cmpz FROM params p WHERE p.idprm=@rezh UNION SELECT p.rolid, NULL stud, NULL cntr, NULL rezh, p.value cmpz FROM params p WHERE p.idprm=@cmpz) s GROUP BY s.rolid) p ON p.rolid = c.id LEFT JOIN stype t ON t.id = c.type WHERE c.type IN (" + types + ")) a ON l.clipid = a.id WHERE l.recdt >= @dtf AND l.recdt < @dtt ORDER BY l.recdt";
                    // @dtf is the first day at midnight, and @dtt is the day after the last day,
                    // used as an exclusive bound. For a dtt of June 30, rows with recdt before
                    // July 1 are kept, so the whole last day counts. The WHERE on l.recdt also
                    // drops clips with no log row in range. The four ids pick which params rows
                    // fill the studio, country, director and composer columns.
                    command.Parameters.Clear();
                    command.Parameters.Add("@dtf", System.Data.SqlDbType.DateTime);
                    command.Parameters.Add("@dtt", System.Data.SqlDbType.DateTime);
                    command.Parameters.Add("@stud", System.Data.SqlDbType.Int);
                    command.Parameters.Add("@cntr", System.Data.SqlDbType.Int);
                    command.Parameters.Add("@rezh", System.Data.SqlDbType.Int);
                    command.Parameters.Add("@cmpz", System.Data.SqlDbType.Int);
                    command.Parameters["@dtf"].Value = dtf.Date;
                    command.Parameters["@dtt"].Value = dtt.AddDays(1).Date;
                    command.Parameters["@stud"].Value = stud;
                    command.Parameters["@cntr"].Value = cntr;
                    command.Parameters["@rezh"].Value = rezh;
                    command.Parameters["@cmpz"].Value = cmpz;

                    dtv.Clear();
                    // Load builds dtv's columns from the reader's schema, so the code below refers
                    // to them by the query's aliases.
                    dtv.Load(command.ExecuteReader());
                }
                connection.Close();
            }
            // Copy followed by Rows.Clear yields an empty table with dtv's schema, which receives
            // the merged rows.
            DataTable dtr = dtv.Copy();
            dtr.Rows.Clear();
            DataRow olddr = null;
            foreach (DataRow ddr in dtv.Rows)
            {
                // The first row is held as the pending row rather than added, so later parts can
                // still be merged into it.
                if(olddr == null)
                {
                    olddr = dtr.NewRow();
                    foreach (DataColumn col in dtr.Columns)
                    {
                        olddr[col.ColumnName] = ddr[col.ColumnName];
                    }
                    continue;
                }

                // Consecutive rows with the same name are treated as one split airing while the
                // accumulated realduration is still shorter than the clip duration; the next row's
                // realduration is added and its own recdt is dropped. Merging depends on dtv
                // arriving in air order, which the query's ORDER BY gives.
                if (olddr["name"].Equals(ddr["name"]) && (long)olddr["duration"] > (long)olddr["realduration"])
                {
                    olddr["realduration"] = (long)olddr["realduration"] + (long)ddr["realduration"];
                    continue;
                }

                // A different name, or a pending row already at full length, closes the pending
                // row and starts a new one from the current row. Example: with a duration of
                // 3600000, parts of 1800000 and 1800000 merge into one row of 3600000. A third
                // part with the same name then starts its own row.
                dtr.Rows.Add(olddr);
                olddr = dtr.NewRow();
                foreach (DataColumn col in dtr.Columns)
                {
                    olddr[col.ColumnName] = ddr[col.ColumnName];
                }
            }
            // Flushes the last pending row. An empty result adds nothing, and the table shows only
            // its header.
            if (olddr!=null) dtr.Rows.Add(olddr);

            // The empty filter keeps every row, and the rows are sorted ascending by name.
            DataRow[] drr2 = dtr.Select("","name");
            string name2 = "";
            foreach (DataRow ddr in drr2)
            {
                // A blank row separates groups with different names. name2 starts empty, so no
                // blank row comes before the first group.
                if (!string.IsNullOrEmpty(name2) && !name2.Equals(ddr["name"]))
                {
                    htm += "<tr><td>&nbsp;<td>&nbsp;<td>&nbsp;<td>&nbsp;<td>&nbsp;<td>&nbsp;<td>&nbsp;<td>&nbsp;<td>&nbsp;\n";
                }
                name2 = (string)ddr["name"];
                // The slash in the date format is replaced by the current culture's date
                // separator. The duration column shows realduration, including any merged parts.
                htm += string.Format("<tr><td>{0}<td>{1:dd/MM/yyyy HH:mm}<td>{2}<td>{3}<td>{4}<td>{5}<td>{6}<td>{7}<td>{8}\n", ddr["name"], ddr["recdt"], ddr["year"], ddr["type"], ddr["stud"], ddr["cntr"], ddr["rezh"], ddr["cmpz"], Span2String((long)ddr["realduration"]));
            }
            // Footer: the fill-in rules for the report, followed by lines for signature, position
            // and date.
            htm += "</table><br><br><table>";
            htm += "<tr><td class=\"wbb\">Правила заполнения отчёта:\n";
            htm += "<tr><td class=\"wb\">* отчет заполняется для используемых художественных фильмов, телефильмов, сериалов, мультфильмов, документальных фильмов, фильмов-спектаклей, телеспектаклей;<br/>";
            htm += "* отчет по аудиовизуальным произведениям (в т.ч. сериалам) заполняется построчно с указанием сведений по каждой серии;<br/>";
            htm += "* отчет составляется на бумажном носителе (рукописное заполнение не допускается) и в электронном виде;<br/>";
            htm += "* форма отчета не подлежит корректировке, дополнение и удаление граф не допускается, все графы формы обязательны к заполнению;<br/>";
            htm += "* данные по анонсам предоставляются отдельным отчетом по форме Приложения №1;<br/>";
            htm += "* информация в отчете указывается в строгом соответствии с наименованием граф;<br/>";
            htm += "* отчет сортируется в алфавитном порядке по названию аудиовизуального произведения;<br/>";
            htm += "* отчет заполняется на русском языке с использованием кириллицы, использование латинских букв при написании российских произведений и авторов не допускается;<br/>";
            htm += "* для произведений на национальном языке народов стран СНГ и РФ при указании данных на языке оригинала в скобках в обязательном порядке указывается перевод на русский язык;<br/>";
            htm += "* для произведений иностранных авторов название произведения указывается на языке оригинала, данные об авторах указываются латинскими буквами (не допускается использование кириллицы, транслитерации и перевод на русский язык) и без сокращений;<br/>";
            htm += "* отчет составляется с использованием шрифта размером не менее 12 пунктов;<br/>";
            htm += "* подробная информация по музыкальным произведениям, использованным в фильме (музыкальная справка), предоставляется отдельным документом, согласно Приложению №6 к договору, и является обязательной в случае, если аудиовизуальное произведение создано Пользователем или по его заказу, а также в случае осуществления Пользователем премьерного показа;<br/>";
            htm += "* все страницы отчета должны быть пронумерованы и заверены печатью и подписью Пользователя.</tr></table><br/><br/>";
            htm += "<table class=\"mp\" width=\"100%\"><tr><td class=\"wb\" align=\"left\" width=\"33%\">М.П. ____________________________________________<br/>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;(подпись)\n";
            htm += "<td class=\"wb\" align=\"center\" width=\"*\">____________________________________________<br/>(должность, ФИО руководителя)\n";
            htm += "<td class=\"wb\" align=\"right\" width=\"33%\">Дата ____________________________________\n";
            htm += "</table></body></html>";
            // Setting DocumentText loads the page into the browser, which the save, print and copy
            // buttons then act on.
            webBrowser1.DocumentText = htm;
        }
        /// <summary>
        /// Names the range for the heading: a whole year, a half, a quarter or a single full month,
        /// and otherwise an explicit date range. Example: January 1 to March 31 gives the
        /// first-quarter text. A range spanning two years returns an empty string.
        /// </summary>
        public string GetPeriodName(DateTime from, DateTime to)
        {
            string retversion = "";
            if (from.Year == to.Year)
            {
                if (from.Day == 1 && from.Month == 1 && to.Day ==31 && to.Month == 12)
                {
                    retversion = $"за {from:yyyy} год";
                }
                else if (from.Day == 1 && from.Month == 1 && to.Day == 30 && to.Month == 6)
                {
                    retversion = $"за I полугодие {from:yyyy} года";
                }
                else if (from.Day == 1 && from.Month == 7 && to.Day == 31 && to.Month == 12)
                {
                    retversion = $"за II полугодие {from:yyyy} года";
                }
                else if (from.Day == 1 && from.Month == 1 && to.Day == 31 && to.Month == 3)
                {
                    retversion = $"за I квартал {from:yyyy} года";
                }
                else if (from.Day == 1 && from.Month == 4 && to.Day == 30 && to.Month == 6)
                {
                    retversion = $"за II квартал {from:yyyy} года";
                }
                else if (from.Day == 1 && from.Month == 7 && to.Day == 30 && to.Month == 9)
                {
                    retversion = $"за III квартал {from:yyyy} года";
                }
                else if (from.Day == 1 && from.Month == 10 && to.Day == 31 && to.Month == 12)
                {
                    retversion = $"за IV квартал {from:yyyy} года";
                }
                else
                {
                    // Example: February 1 to February 29 in 2024 matches DaysInMonth, so the month
                    // name is formatted in the current culture.
                    if(from.Month == to.Month && from.Day == 1 && to.Day == DateTime.DaysInMonth(to.Year, to.Month))
                    {
                        retversion = $"за {from:MMMM yyyy} года";
                    }
                    else
                    {
                        retversion = $"c {from:dd.MM.yyyy} по {to:dd.MM.yyyy}";
                    }
                }
            }
            return retversion;
        }
        /// <summary>
        /// Treats the value as milliseconds: 5400000 gives 01:30:00. A value outside the Int32
        /// range makes Convert.ToInt32 throw an OverflowException.
        /// </summary>
        private string Span2String(long ms)
        {
            return (new TimeSpan(0, 0, 0, 0, Convert.ToInt32(ms)).ToString("hh\\:mm\\:ss"));
        }

        private void сохранитьToolStripButton_Click(object sender, EventArgs e)
        {
            // Both buttons act on whatever page webBrowser1 currently holds.
            webBrowser1.ShowSaveAsDialog();
        }

        private void печатьToolStripButton_Click(object sender, EventArgs e)
        {
            webBrowser1.ShowPrintDialog();
        }

        /// <summary>
        /// Document and Body are null until a page has loaded, so the guard makes the button do
        /// nothing before the first report. Only the body's inner HTML is passed, so the style
        /// block in the head is left out.
        /// </summary>
        private void копироватьToolStripButton_Click(object sender, EventArgs e)
        {
            if (webBrowser1 != null && webBrowser1.Document != null && webBrowser1.Document.Body != null)
                Service.CopyHtmlToClipBoard(webBrowser1.Document.Body.InnerHtml);
        }
        #region FrmDesigner
        /// <summary>
        /// components is never assigned in InitializeComponent, so the null check skips it and only
        /// the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepRAOFrm));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripDateTimePicker1 = new ZenleLor.Common.ToolStripDateTimePicker();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox2 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripComboBox3 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.сохранитьToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.печатьToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.копироватьToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.toolStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.toolStripComboBox1,
            this.toolStripDateTimePicker1,
            this.toolStripSeparator3,
            this.toolStripLabel1,
            this.toolStripComboBox2,
            this.toolStripButton1,
            this.toolStripComboBox3,
            this.toolStripButton2});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(800, 26);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 26);
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox1.Items.AddRange(new object[] {
            "Месяц",
            "Квартал",
            "Полугодие",
            "Год"});
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new System.Drawing.Size(121, 26);
            // 
            // toolStripDateTimePicker1
            // 
            this.toolStripDateTimePicker1.ContextMenuStrip = null;
            this.toolStripDateTimePicker1.CustomFormat = "";
            this.toolStripDateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Long;
            this.toolStripDateTimePicker1.Name = "toolStripDateTimePicker1";
            this.toolStripDateTimePicker1.Size = new System.Drawing.Size(120, 23);
            this.toolStripDateTimePicker1.Value = new System.DateTime(2024, 9, 1, 0, 0, 0, 0);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 26);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(40, 23);
            this.toolStripLabel1.Text = "Канал";
            // 
            // toolStripComboBox2
            // 
            this.toolStripComboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox2.Name = "toolStripComboBox2";
            this.toolStripComboBox2.Size = new System.Drawing.Size(121, 26);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 23);
            this.toolStripButton1.Text = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripComboBox3
            // 
            this.toolStripComboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox3.Enabled = false;
            this.toolStripComboBox3.Items.AddRange(new object[] {
            "по логам",
            "по расписаниям"});
            this.toolStripComboBox3.Name = "toolStripComboBox3";
            this.toolStripComboBox3.Size = new System.Drawing.Size(121, 26);
            this.toolStripComboBox3.Visible = false;
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 23);
            this.toolStripButton2.Text = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.сохранитьToolStripButton,
            this.toolStripSeparator4,
            this.печатьToolStripButton,
            this.toolStripSeparator,
            this.копироватьToolStripButton,
            this.toolStripSeparator2});
            this.toolStrip2.Location = new System.Drawing.Point(0, 26);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(800, 25);
            this.toolStrip2.TabIndex = 1;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // сохранитьToolStripButton
            // 
            this.сохранитьToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.сохранитьToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("сохранитьToolStripButton.Image")));
            this.сохранитьToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.сохранитьToolStripButton.Name = "сохранитьToolStripButton";
            this.сохранитьToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.сохранитьToolStripButton.Text = "&Сохранить";
            this.сохранитьToolStripButton.Click += new System.EventHandler(this.сохранитьToolStripButton_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // печатьToolStripButton
            // 
            this.печатьToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.печатьToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("печатьToolStripButton.Image")));
            this.печатьToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.печатьToolStripButton.Name = "печатьToolStripButton";
            this.печатьToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.печатьToolStripButton.Text = "&Печать";
            this.печатьToolStripButton.Click += new System.EventHandler(this.печатьToolStripButton_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // копироватьToolStripButton
            // 
            this.копироватьToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.копироватьToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("копироватьToolStripButton.Image")));
            this.копироватьToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.копироватьToolStripButton.Name = "копироватьToolStripButton";
            this.копироватьToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.копироватьToolStripButton.Text = "&Копировать";
            this.копироватьToolStripButton.Click += new System.EventHandler(this.копироватьToolStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 51);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(800, 399);
            this.webBrowser1.TabIndex = 2;
            // 
            // RepRAOFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.toolStrip2);
            this.Controls.Add(this.toolStrip1);
            this.Name = "RepRAOFrm";
            this.Text = "Отчет в РАО и ВОИС";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Date picker hosted in a tool strip, taken from the ZenleLor.Common namespace.
        /// </summary>
        private ToolStripDateTimePicker toolStripDateTimePicker1;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        /// <summary>
        /// Holds ChItem entries. The selected item's ID is what gets saved as Channel.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox2;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton сохранитьToolStripButton;
        private System.Windows.Forms.ToolStripButton печатьToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripButton копироватьToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Filled with two source choices, but disabled and hidden by the constructor.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    }
}
