/*
 * Keeps a list of lower-cased file paths. Contains matches on folder plus name with the extension
 * dropped, so "a\b.mp3" matches a stored "a\b.wav". Add ignores exact duplicates and clears
 * LastReportTime only when a path is new.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BelleNex
{
	class DoublicateFile
	{
		private List<string> _fileList = new List<string>();


		internal bool Contains(string file)
		{
			file = file.ToLower();
			string name = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));
			return _fileList.Exists(f => Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))==name);
		}


		internal void Add(string file)
		{
			file = file.ToLower();
			if (_fileList.Contains(file)) return;
			_fileList.Add(file.ToLower());

			LastReportTime = default(DateTime);
		}

		internal DateTime LastReportTime { get; set; }

		internal System.Collections.ObjectModel.ReadOnlyCollection<string> FileList
		{
			get { return _fileList.AsReadOnly(); }
		}
	}
}
