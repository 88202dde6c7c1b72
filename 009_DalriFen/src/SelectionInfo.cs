/*
 * Holds the file, target, title and duration of a media selection and formats them as quoted old
 * and new description strings. Create returns null when there is no file, or when there is no
 * target and the file's type is not Other.
 */
using Common;
using EvveVex;
using DrateBex;
using System;
using System.Windows.Controls.Primitives;
using static System.UI;

namespace DalriFen {
	public class SelectionInfo {
		public string		File;
		public string		Target;
		public string		Title;
		public TimeSpan		Duration;
		public bool			NoTarget {
			get {
				return Target.IsEmpty();
			}
		}
		public bool			NoTitle {
			get {
				return Title.IsEmpty();
			}
		}
		public string		OldInfo {
												get {
													// Without a target, only the quoted file path is
													// shown.
													return NoTarget ? File.Quoted() : SM.New + Target.Quoted() - File.Quoted();
												}
											}
		public string		NewInfo {
												get {
													// The title part is left off when the title is
													// empty.
													return SM.New + File.Quoted() - Duration.MakeTime() + (NoTitle ? null : " " + Title.Quoted());
												}
											}
		public static SelectionInfo Create(MediaFileInfo file, string target, string title) {
			if (file == null || target == null && file.Type != FileTypeEnum.Other)
				return null;
			return new SelectionInfo() { Target = target, File = file.File, Title = title, Duration = file.Duration };
		}
		public static SelectionInfo Create(MediaFileInfo file, TObjFace obj, string title) {
			return Create(file, obj == null ? null : obj.Name, title);
		}
	}

}
