using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Security.Permissions;

namespace ZenleLor.Common
{
	/// <summary>
	/// Defines actions to for copy callback routines.
	/// </summary>
	public enum CopyFileCallbackAction
	{
		/// <summary>
		/// Continue the copy.
		/// </summary>
		Continue      = 0,

		/// <summary>
		/// Cancel the current copy operation.
		/// </summary>
		Cancel        = 1,

		/// <summary>
		/// Stop the current copy.
		/// </summary>
		Stop          = 2,

		/// <summary>
		/// Continue the copy operation, but do not call the callback routine.
		/// </summary>
		Quiet         = 3
	};


	/// <summary>
	/// Flags that specify how the file is to be copied.
	/// </summary>
	[Flags()]
	public enum CopyFileOptions
	{
		/// <summary>
		/// No options.
		/// </summary>
		None = 0,

		/// <summary>
		/// Copy the file and fail if the destination file already exists.
		/// </summary>
		FailIfDestinationExists = 1,

		/// <summary>
		/// Copy the file in a restartable mode.
		/// </summary>
		Restartable = 2,

		/// <summary>
		/// Allow the file to be copied to a destination that does not permit encryption.
		/// The file will be decrypted during the copy.
		/// </summary>
		AllowDecryptedDestination = 8,

		/// <summary>
		/// All option flags are set.
		/// </summary>
		All = FailIfDestinationExists + Restartable + AllowDecryptedDestination
	}


	/// <summary>
	/// Progress callback that receives the copy's byte counts and the caller's state object.
	/// CopyFileCallbackAction's numbers equal the Win32 CopyFileEx progress codes, and
	/// CopyFileOptions's equal its flags (All is 1+2+8 = 11), so keep the values of both enums as
	/// they are.
	/// </summary>
	public delegate CopyFileCallbackAction CopyFileCallback(FileInfo source, FileInfo destination, object state, long totalFileSize, long totalBytesTransferred);


}
