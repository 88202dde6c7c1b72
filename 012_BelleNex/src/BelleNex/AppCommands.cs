/*
 * Holds the application's routed UI commands as a fixed set of static singletons, so markup and
 * handlers bind to the same command objects. All fifteen are built once by the static constructor
 * through RegisterCommand and are then only read through the getter properties. Each is owned by
 * the AppCommands type and carries display text plus a name. None receives a key gesture, because
 * every call passes null.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace BelleNex
{
	public static class AppCommands
	{
		/// <summary>
		/// Every getter returns the instance made in the static constructor. Each reference
		/// therefore sees the same command object, which is what command bindings match against.
		/// </summary>
		public static RoutedUICommand ProcessFolderAgain
		{
			get
			{
				return _ProcessFolderAgain;
			}
		}

		public static RoutedUICommand ProcessErrorAgain
		{
			get
			{
				return _ProcessErrorAgain;
			}
		}

		public static RoutedUICommand ViewErrorFiles
		{
			get
			{
				return _ViewErrorFiles;
			}
		}

		public static RoutedUICommand AboutApplication
		{
			get
			{
				return _AboutApplication;
			}
		}

		public static RoutedUICommand ChangeLanguage
		{
			get
			{
				return _ChangeLanguage;
			}
		}

		public static RoutedUICommand ExitApplication
		{
			get
			{
				return _ExitApplication;
			}
		}

		public static RoutedUICommand ChangeLogSettings
		{
			get
			{
				return _ChangeLogSettings;
			}
		}

		public static RoutedUICommand ShowLogViewWindow
		{
			get
			{
				return _ShowLogViewWindow;
			}
		}

		public static RoutedUICommand StartProcessing
		{
			get
			{
				return _StartProcessing;
			}
		}

		public static RoutedUICommand StopProcessing
		{
			get
			{
				return _StopProcessing;
			}
		}

		public static RoutedUICommand ChangeFileSelectionMode
		{
			get
			{
				return _ChangeFileSelectionMode;
			}
		}

		public static RoutedUICommand ChangeNormalizationMode
		{
			get
			{
				return _ChangeNormalizationMode;
			}
		}

		public static RoutedUICommand AddFolder
		{
			get
			{
				return _AddFolder;
			}
		}

		public static RoutedUICommand EditFolder
		{
			get
			{
				return _EditFolder;
			}
		}

		public static RoutedUICommand RemoveFolder
		{
			get
			{
				return _RemoveFolder;
			}
		}

		/// <summary>
		/// Runs once, before the first property read. A failure while creating any command is shown
		/// in a Windows Forms message box titled with the constructor's name and then rethrown. The
		/// type then stays unusable, and later reads fail with a TypeInitializationException.
		/// </summary>
		static AppCommands()
		{
			try
			{
				// The first argument is the text that menus and buttons show; the second is the
				// command's name.
				_AboutApplication	= (RegisterCommand("About Application", "AboutApplication", null));
				_ChangeLanguage		= (RegisterCommand("Change Application Language", "ChangeLanguage", null));
				_ExitApplication	= (RegisterCommand("Exit", "ExitApplication", null));

				_ChangeLogSettings	= (RegisterCommand("Change Log Settings", "ChangeLogSettings", null));
				_ShowLogViewWindow	= (RegisterCommand("View Log", "ShowLogViewWindow", null));

				_ProcessFolderAgain	= (RegisterCommand("Process Folder Again", "ProcessFolderAgain", null));
				_ProcessErrorAgain	= (RegisterCommand("Process Error Files Again", "ProcessErrorAgain", null));
				_ViewErrorFiles		= (RegisterCommand("View Error Files", "ViewErrorFiles", null));

				_StartProcessing	= (RegisterCommand("Start Processing", "StartProcessing", null));
				_StopProcessing		= (RegisterCommand("Stop Processing", "StopProcessing", null));
				_ChangeFileSelectionMode = (RegisterCommand("Change File Selection Mode", "ChangeFileSelectionMode", null));
				_ChangeNormalizationMode = (RegisterCommand("Change Sound Normalization Mode", "ChangeNormalizationMode", null));

				_AddFolder			= (RegisterCommand("Add New Folder", "AddFolder", null));
				_EditFolder			= (RegisterCommand("Edit Folder", "EditFolder", null));
				_RemoveFolder		= (RegisterCommand("Remove Folder", "RemoveFolder", null));
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show(e.Message, "AppCommands.cctor");
				throw;
			}
		}

		/// <summary>
		/// Wraps RoutedUICommand construction. A null gesture leaves the gesture collection null,
		/// so the command gets no keyboard shortcut. A non-null gesture is put into a new one-item
		/// collection.
		/// </summary>
		private static RoutedUICommand RegisterCommand(string commandText, string commandName, KeyGesture key)
		{
			InputGestureCollection collection = null;

			if (key != null)
			{
				collection = new InputGestureCollection();
				collection.Add(key);
			}

			return new RoutedUICommand(commandText, commandName, typeof(AppCommands), collection);
		}

		/// <summary>
		/// The backing fields are hidden from debugger variable windows, so only the matching
		/// public properties appear there.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ProcessFolderAgain;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ProcessErrorAgain;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ViewErrorFiles;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _AboutApplication;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ChangeLanguage;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ExitApplication;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ChangeLogSettings;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ShowLogViewWindow;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _StartProcessing;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _StopProcessing;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ChangeFileSelectionMode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _ChangeNormalizationMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _AddFolder;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _EditFolder;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static RoutedUICommand _RemoveFolder;
	}
}
