/*
 * Wraps a full path, with any trailing separator trimmed, together with a directory flag. Equality
 * and ordering compare the text ordinally, ignoring case. IsChildOf tests containment by comparing
 * prefixes.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace BelleNex
{
	[DebuggerDisplay("{InvariantValue}")]
	public struct FSPath: IEquatable<FSPath>, IComparable<FSPath>
	{
		#region Construction

		/// <summary>
		/// Empty holds a null value, so InvariantValue and IsChildOf cannot be used on it.
		/// </summary>
		public static readonly FSPath Empty = new FSPath(null, false);

		public static FSPath CreateFolderPath(string path)
		{
			// "C:\Music\" becomes "C:\Music", so both spellings compare equal.
			path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
			return new FSPath(path, true);
		}

		public static FSPath CreateFilePath(string path)
		{
			path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
			return new FSPath(path, false);
		}

		public static FSPath Create(string path)
		{
			path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
			// The disk is checked once, when the value is created, so a path that does not exist
			// yet is treated as a file.
			return new FSPath(path, Directory.Exists(path));
		}

		private FSPath(string value, bool isDirectory)
		{
			_value = value;
			// A struct constructor must assign every field before it can call a property setter,
			// which is why _isDirectory is set first.
			_isDirectory = false;
			IsDirectory = isDirectory;
		}
		#endregion

		public bool IsDirectory
		{
			get { return _isDirectory; }
			private set { _isDirectory = value; }
		}

		public string Value { get { return _value; } }

		public string InvariantValue { get { return _value.ToLowerInvariant(); } }

		public FileAttributes FileAttributes
		{
			get
			{
				try
				{
					return File.GetAttributes(_value);
				}
				catch
				{
					// Any failure, such as a missing path, yields no attribute flags instead of an
					// exception.
					return default(FileAttributes);
				}
			}
		}

		#region Comparisions

		public bool Equals(FSPath other)
		{
			return 0==CompareTo(other);
		}

		public int CompareTo(FSPath other)
		{
			return string.Compare(_value, other._value, StringComparison.OrdinalIgnoreCase);
		}

		public static int Compare(string path1, string path2)
		{
			return string.Compare(path1, path2, StringComparison.OrdinalIgnoreCase);
		}

		public bool IsChildOf(FSPath path)
		{
			if (_value==null) throw new InvalidOperationException("Path is empty.");
			if (path._value==null) throw new ArgumentException("Path can not be empty","path");
			if (!path.IsDirectory) throw new ArgumentException("Path must be a directory","path");
			// Appending a separator to both paths stops "C:\Music2" from matching "C:\Music":
			// "c:\music2\" and "c:\music\" differ at the separator. A path equal to the folder
			// counts as its child.
			string child = _value.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)+Path.DirectorySeparatorChar;
			string test = path._value.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)+Path.DirectorySeparatorChar;
			int sourceIndex = test.Length;
			return 0==string.Compare(child, 0, test, 0, sourceIndex, StringComparison.OrdinalIgnoreCase);
		}

		#endregion

		#region Members

		private string _value;
		bool _isDirectory;

		#endregion
	}
}
