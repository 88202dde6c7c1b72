/*
 * Edits the program guide settings held in the shared Settings.Instance.ProgGuide object. Show
 * copies every setting into the controls when the page loads. While it does so, CanInput is false
 * and the text handlers ignore input. Each LostFocus or Click handler writes one control back to
 * the settings. Most text handlers then redisplay the stored value, so the user sees the trimmed,
 * parsed or defaulted form. The two save buttons call ProgramGuide.Instance.CheckFromWait with
 * flags that choose the txt or xml output.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using EvveVex;
using DrateBex;

using Common;
using CommonWPF;

namespace DalriFen
{
  public partial class SetsPartProgramGuide: UserControl
  {
    public SetsPartProgramGuide()
    {
      InitializeComponent();
			Loaded += SetsPartProgramGuide_Loaded;
    }

		private void SetsPartProgramGuide_Loaded(object sender, RoutedEventArgs e)
		{
			Show();
		}

		/// <summary>
		/// Static, so it is read once when the type is initialised and every instance of this page
		/// edits the same settings object.
		/// </summary>
		private static SetsProgGuide Sets = Settings.Instance.ProgGuide;
		/// <summary>
		/// Guards the text handlers. It is false for the whole of Show and true afterwards.
		/// </summary>
		private bool CanInput;

		public void Show()
		{
			CanInput = false;

			// Sets the limit radios and which text pair is enabled before those boxes are filled.
			ShowLimit();
			textTimeBefore.Text = Sets.TimeBefore.Val.HmString();
			textTimeAfter.Text = Sets.TimeAfter.Val.HmString();
			textProgramsBefore.Text = Sets.ProgramsBefore.Str;
			textProgramsAfter.Text = Sets.ProgramsAfter.Str;

			// Each radio matches one enum value, so any other NameFrom value would leave all three
			// unchecked.
			radioNameComment.IsChecked = Sets.NameFrom.Val == ProgramGuide.NameEnum.FromComment;
			radioNameSlini.IsChecked = Sets.NameFrom.Val == ProgramGuide.NameEnum.FromSLIni;
			radioNameBoth.IsChecked = Sets.NameFrom.Val == ProgramGuide.NameEnum.FromCommentOrSLIni;
			textPrefix.Text = Sets.CommentPrefix.Str;
			textDescTag.Text = Sets.SLIniDescriptionName.Str;

			// The path shown comes from GetFileTxt, while fileTxt_Click stores the control's Path
			// into FileTxt.Str; the xml pair works the same way.
			fileTxt.Path = Sets.GetFileTxt();
			checkWriteTxt.IsChecked = Sets.WriteTxt.Val;
			fileXml.Path = Sets.GetFileXml();
			checkWriteXml.IsChecked = Sets.WriteXml.Val;

			textId.Text = Sets.XmlChId.Str;
			textName.Text = Sets.XmlChName.Str;
			checkIcon.CheckBox.IsChecked = Sets.XmlIcon.Val;
			textIcon.Text = Sets.XmlIconUrl.Str;
			textLang.Text = Sets.XmlLang.Str;
			textRatingSystem.Text = Sets.XmlRatingSystem.Str;
			textTimezone.Text = Sets.TimeZone.Val.OffsetString().Trim();

			CanInput = true;
		}

		private void ShowLimit()
		{
			// Any LimitBy value other than ByTime is shown as a limit by programs count, with the
			// time boxes disabled.
			bool limitByTime = Sets.LimitBy.Val == ProgramGuide.LimitEnum.ByTime;
			radioByTyme.IsChecked = limitByTime;
			radioByPrograms.IsChecked = !limitByTime;

			// Only the active pair of limit boxes can be edited; the other pair keeps its value
			// but is greyed out.
			textTimeBefore.IsEnabled = limitByTime;
			textTimeAfter.IsEnabled = limitByTime;
			textProgramsBefore.IsEnabled = !limitByTime;
			textProgramsAfter.IsEnabled = !limitByTime;
		}

		private void radioByTyme_Click(object sender, RoutedEventArgs e)
		{
			Sets.LimitBy.Val = ProgramGuide.LimitEnum.ByTime;
			ShowLimit();
		}

		private void radioByPrograms_Click(object sender, RoutedEventArgs e)
		{
			Sets.LimitBy.Val = ProgramGuide.LimitEnum.ByPrograms;
			ShowLimit();
		}

		private void textTimeBefore_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			// Parses the text with TimeSpan.Zero passed as the default, then rewrites the box in
			// HmString form so the stored value is what stays visible.
			Sets.TimeBefore.Val = textTimeBefore.Text.ToTimeSpanOffset(TimeSpan.Zero);
			textTimeBefore.Text = Sets.TimeBefore.Val.HmString();
		}

		private void textTimeAfter_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			Sets.TimeAfter.Val = textTimeAfter.Text.ToTimeSpanOffset(TimeSpan.Zero);
			textTimeAfter.Text = Sets.TimeAfter.Val.HmString();
		}

		private void textProgramsBefore_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			// Reading Str back after assigning it shows whatever form the setting keeps.
			Sets.ProgramsBefore.Str = textProgramsBefore.Text;
			textProgramsBefore.Text = Sets.ProgramsBefore.Str;
		}

		private void textProgramsAfter_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			Sets.ProgramsAfter.Str = textProgramsAfter.Text;
			textProgramsAfter.Text = Sets.ProgramsAfter.Str;
		}

		private void radioNameComment_Click(object sender, RoutedEventArgs e)
		{
			Sets.NameFrom.Val = ProgramGuide.NameEnum.FromComment;
		}

		private void radioNameSlini_Click(object sender, RoutedEventArgs e)
		{
			Sets.NameFrom.Val = ProgramGuide.NameEnum.FromSLIni;
		}

		private void radioNameBoth_Click(object sender, RoutedEventArgs e)
		{
			Sets.NameFrom.Val = ProgramGuide.NameEnum.FromCommentOrSLIni;
		}

		private void textPrefix_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			// An empty or blank prefix falls back to "#": "  " becomes "#", while " // " becomes
			// "//".
			string p = textPrefix.Text.NotNull().Trim();
			Sets.CommentPrefix.Str = p.IsEmpty() ? "#" : p;
			textPrefix.Text = Sets.CommentPrefix.Str;
		}

		private void textDescTag_LostFocus(object sender, RoutedEventArgs e)
		{
			Sets.SLIniDescriptionName.Str = textDescTag.Text.NotNull().Trim();
			textDescTag.Text = Sets.SLIniDescriptionName.Str;
		}

		private void fileTxt_Click()
		{
			Sets.FileTxt.Str=fileTxt.Path;
		}

		private void checkWriteTxt_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is a nullable bool, so the indeterminate state is stored as false.
			Sets.WriteTxt.Val=checkWriteTxt.IsChecked==true;
		}

		private void fileXml_Click()
		{
			Sets.FileXml.Str=fileXml.Path;
		}

		private void checkWriteXml_Click(object sender, RoutedEventArgs e)
		{
			Sets.WriteXml.Val = checkWriteXml.IsChecked == true;
		}

		private void textId_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			Sets.XmlChId.Str = textId.Text.NotNull().Trim();
			textId.Text = Sets.XmlChId.Str;
		}

		private void textName_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			Sets.XmlChName.Str = textName.Text.NotNull().Trim();
			textName.Text = Sets.XmlChName.Str;
		}

		/// <summary>
		/// checkIcon wraps a CheckBox and raises this parameterless callback, so the inner
		/// CheckBox's state is read directly.
		/// </summary>
		private void checkIcon_Click()
		{
			Sets.XmlIcon.Val = checkIcon.CheckBox.IsChecked==true;
		}

		private void textIcon_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			Sets.XmlIconUrl.Str = textIcon.Text.NotNull().Trim();
			textIcon.Text = Sets.XmlIconUrl.Str;
		}

		private void textLang_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			Sets.XmlLang.Str = textLang.Text.NotNull().Trim();
			textLang.Text = Sets.XmlLang.Str;
		}

		private void textRatingSystem_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			Sets.XmlRatingSystem.Str = textRatingSystem.Text.NotNull().Trim();
			textRatingSystem.Text = Sets.XmlRatingSystem.Str;
		}

		private void textTimezone_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			// Same parse-and-redisplay as the time limits, shown with OffsetString and trimmed.
			Sets.TimeZone.Val = textTimezone.Text.ToTimeSpanOffset(TimeSpan.Zero);
			textTimezone.Text = Sets.TimeZone.Val.OffsetString().Trim();
		}

		private void buttonSaveTxt_Click(object sender, RoutedEventArgs e)
		{
			// The first flag selects the txt output and the second the xml output; the xml button
			// passes false, true.
			ProgramGuide.Instance.CheckFromWait(true, false);
		}

		private void buttonSaveXml_Click(object sender, RoutedEventArgs e)
		{
			ProgramGuide.Instance.CheckFromWait(false, true);
		}
	}
}
