/*
 * Opens the capture settings dialog for a settings object over a parent window, returning true
 * when no error is recorded.
 */
using System;
using ComSubstitute;
using Common;
using DrateBex;
using DrateBex.ComWrappers;
using EvveVex;
using System.Windows;
namespace GalbeTo
{
	public class FDExtCaptureShowSettingsFace : Com_SLDFVidCapShowSettings
	{
		public bool ShowSettings( Window parent, object obj )
		{
			ShowFormatSettings( ( ( IntPtr ) WindowHandle.GetHandle( parent ) ).ToInt32(), obj );
			return !LastError;
		}
	}
}
