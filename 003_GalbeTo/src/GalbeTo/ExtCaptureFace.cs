/*
 * Drives a capture component through its COM wrapper, one output file per FileInfoBase. Create
 * opens the instance, wraps its extra interfaces, and on the first call in the process fills the
 * static lists of inputs and output plugins. Each FileInfoBase holds an Index into the component's
 * output file list and is registered in Bases, so closing one shifts the indices of those after
 * it. Capture runs either through Prepare/Start/Stop or through the prepare-plugins path with
 * Continue/Pause. Both paths set Starting or Stopping, and polling GetCaptureInfo clears them from
 * the reported state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Common;
using DrateBex;
using ComSubstitute;
using EvveVex;
using DrateBex.ComWrappers;
using static DrateBex.FDExtFace;
namespace GalbeTo
{
	public class FDExtCaptureFace : Com_SLFDVideoCapture
{
	// structures
	public struct AVFormat
	{
		const int FieldsTopFirst = 0;
		const int FieldsBottomFirst = 1;
		const int FieldsProgressive = 2;
		const int FieldsUndefined = -1000;
		public int Width, Height;
		public int Fields;
		public int Resize;
		public double FrameRate;
		public int AudioSamples, AudioChannels;
		public void Set1080( double rate = 25.0 ) { Width = 1920; Height = 1080; FrameRate = rate; Resize = 0; }
		public void Set720( double rate = 25.0 ) { Width = 1280; Height = 720; FrameRate = rate; Resize = 0; }
		public void Set576() { Width = 720; Height = 576; FrameRate = 25.0; Resize = 0; }
		public void Set480() { Width = 720; Height = 480; FrameRate = 30.0; Resize = 0; }
		public bool IsHD { get { return Height > 576; } }
		public bool Is4K { get { return Height >= 2160; } }
		public bool Is8K { get { return Height >= 4320; } }
		public Fields FDFields {
			get {
				switch ( Fields ) {
					case FieldsTopFirst: return DrateBex.FDExtFace.Fields.TopFirst;
					case FieldsBottomFirst: return DrateBex.FDExtFace.Fields.BottomFirst;
					case FieldsProgressive: return DrateBex.FDExtFace.Fields.Progressive;
					default: return DrateBex.FDExtFace.Fields.Undefined;
				}
			}
		}
		public void SetFieldsUndefined() { Fields = FieldsUndefined; }
		/// <summary>
		/// Warns only when the file has a defined field order, the device is not progressive, and
		/// the two differ. A TopFirst device with a BottomFirst file warns, while a progressive
		/// device never does.
		/// </summary>
		bool FieldsWarning( Fields device, Fields file ) {
			return file != DrateBex.FDExtFace.Fields.Undefined && device != DrateBex.FDExtFace.Fields.Progressive && device != file;
		}
		public bool FieldsWarning( AVFormat device ) { return FieldsWarning( device.FDFields, FDFields ); }
		/// <summary>
		/// The file's field order wins unless it is undefined, in which case the device's order is
		/// used.
		/// </summary>
		Fields ActualFields( Fields device, Fields file ) {
			return file != DrateBex.FDExtFace.Fields.Undefined ? file : device;
		}
		public Fields ActualFields( AVFormat device ) { return ActualFields( device.FDFields, FDFields ); }
	}
	public class PluginInfo
	{
		public Guid Id;
		public String Format;
		public String Description;
		public String Ext;
		public String Filter;
	}
	public class DeviceInfo
	{
		public String Name;
		public String Description;
		public String Error;
		public bool Ok;
		public AVFormat Format;
	}
	public class FileInfoBase
	{
		public FDExtCaptureFace Face;
		/// <summary>
		/// Index is the slot of this file in the component's output file list.
		/// </summary>
		public int Index; // -1 not set
		public bool PluginOk;
		public bool VideoFormatOk;
		public bool FileOk;
		public String PluginText;
		public String VideoFormatText;
		public String FieldsText;
		public String FccText;
		public String AudioModeText;
		public String File;
		public String FileError;
		public String FileText;
		public String OutputFile;
		public String PluginExt;
		public String PluginFilter;
		public AVFormat Format;
		public AltFccInfo AltFcc;
		public int AudioModes;
		public int AudioMode;
		public long FileSize;
		public FileInfoBase( FDExtCaptureFace face )
		{
			// Registering in Bases lets Close renumber this entry when an earlier one is removed.
			// AVFormat is a struct, so the face's format is copied here.
			Face = face; Index = -1;
			Face.Bases.Add( this );
			Format = face.Format;
			AltFcc = new AltFccInfo();
			AudioModes = AudioMode = 0;
		}
		public void Delete()
		{
			Close();
			Face.Bases.Remove( this );
		}
		public void Close()
		{
			PluginOk = false;
			VideoFormatOk = false;
			FileOk = false;
			PluginText = null;
			VideoFormatText = null;
			FccText = null;
			FileError = null;
			// An entry with no slot only has its flags and texts reset.
			if ( Index < 0 ) {
				return;
			}
			Face.RemoveOutputFile( Index );
			// Later slots move down by one. With indices 0, 1 and 2, closing 1 leaves the former 2
			// at 1.
			foreach ( FileInfoBase i in Face.Bases ) {
				if ( i.Index > Index ) { i.Index -= 1; }
			}
			Index = -1;
			AltFcc = new AltFccInfo();
			AudioModes = AudioMode = 0;
		}
		public bool SetPlugin( Guid plugin )
		{
			Close();
			// The slot returned here becomes Index. PluginOk must be set before SetFormat, which
			// does nothing while it is false, and the plugin info then replaces PluginText.
			Face.AddOutputFileType( plugin, out Index );
			if ( Face.CheckError( out PluginText ) ) { return false; }
			PluginOk = true;
			SetFormat( Format );
			if ( !GetFields() ) { return false; }
			GetAudioModes();
			GetInfo( 2, out PluginText );
			return true;
		}
		public bool SetFormat( AVFormat format )
		{
			// The field order comes from the codec through GetFields, so the caller's Fields value
			// is ignored and Resize is forced to 0. The new format is stored even when no plugin
			// is set.
			int fields = Format.Fields;
			Format = format;
			Format.Fields = fields;
			Format.Resize = 0;
			if ( !PluginOk ) { return false; }
			VideoFormatOk = false;
			VideoFormatText = null;
			Face.SetVideoFormat( Index, Format.Width, Format.Height, Format.Resize, Format.FrameRate );
			if ( Face.CheckError( out VideoFormatText, NoFormat ) ) { return false; }
			VideoFormatOk = true;
			GetInfo( 0, out VideoFormatText );
			return true;
		}
		public bool SetParams( byte[] vparams )
		{
			if ( !PluginOk ) { return false; }
			AltFcc = new AltFccInfo();
			VideoFormatOk = false;
			Face.CaptureP.SetParams( Index, vparams );
			String error;
			// Errors from the parameter interface are reported in VideoFormatText and leave
			// VideoFormatOk false.
			if ( Face.CheckErrorP( out error, NoFormat ) ) { VideoFormatText = error; return false; }
			if ( !GetFields() ) { return false; }
			GetAltFcc();
			GetInfo( 2, out PluginText );
			VideoFormatOk = true;
			return true;
		}
		public void GetParams( out byte[] vparams )
		{
			Face.CaptureP.GetParams( Index, out vparams );
		}
		public void ShowSettingsDialog( Window parent )
		{
			if ( !PluginOk ) { return; }
			VideoFormatOk = false;
			object settings = null;
			Face.GetSettingsObject( Index, out settings );
			String error;
			if ( Face.CheckError( out error ) ) { VideoFormatText = error; return; }
			var cs = new FDExtCaptureShowSettingsFace();
			cs.ShowSettings( parent, settings );
			cs.ComClose();
			// The dialog may change codec settings, so the format is applied again and the fields,
			// alternative codes and info are read again.
			SetFormat( Format );
			if ( !GetFields() ) { return; }
			GetAltFcc();
			GetInfo( 2, out PluginText );
		}
		public void GetAltFcc()
		{
			AltFcc = new AltFccInfo();
			int set;
			Face.GetFileFourccSet( Index, out set );
			// The list stays empty and Set stays false unless the plugin reports a code set and at
			// least one alternative.
			if ( set == 0 ) { return; }
			int num;
			Face.GetFileAltFourccNum( Index, out num );
			if ( num == 0 ) { return; }
			AltFcc.Set = true;
			for ( int i = 0; i < num; ++i ) {
				uint fcc; String description;
				Face.GetFileAltFourcc( Index, i, out fcc, out description );
				AltFcc.Add( fcc, description );
			}
			Face.GetFileOriginalFourcc( Index, out AltFcc.Original );
			FccText = null;
		}
		public bool GetFields()
		{
			object settings = null;
			Face.GetSettingsObject( Index, out settings );
			String error;
			if ( Face.CheckError( out error ) ) { VideoFormatOk = false; VideoFormatText = error; return false; }
			Com_ISLFDVideoCapturePluginFieldOrder cf = new Com_ISLFDVideoCapturePluginFieldOrder( settings );
			// When the settings object lacks the field-order interface, the order becomes
			// undefined. This returns false only when the settings object cannot be obtained.
			if ( !cf.Valid ) {
				Format.SetFieldsUndefined();
			} else {
				cf.GetCodecFieldOrder( out Format.Fields );
			}
			FieldsText = FDExtPreview.FieldsInfo( Format.FDFields );
			var cp = new Com_ISLFDVideoCapturePlugin( settings );
			if ( cp.Valid ) {
				cp.GetFileExt( out PluginExt, out PluginFilter );
			}
			return true;
		}
		public bool GetAudioModes()
		{
			AudioModes = 0;
			if ( !Face.Capture3.Valid ) { AudioMode = 0; return false; }
			Face.Capture3.GetFileNumAudioModes( Index, out AudioModes );
			Face.Capture3.GetFileAudioMode( Index, out AudioMode );
			// The mode read back is clamped to the range of reported modes.
			AudioMode = AudioMode.Limit( 0, AudioModes - 1 );
			return true;
		}
		public String ParamsText()
		{
			SM one = SM.New + PluginText;
			// The fields line is appended only while a plugin is set and field text exists.
			if ( !PluginOk || FieldsText.IsEmpty() ) { return one; }
			return one + SM.NL + FieldsText;
		}
		public bool GetInfo( int what, out String info )
		{
			info = null;
			Face.GetFileInfo( Index, what, out info, System.Environment.NewLine );
			String error;
			// On failure the info text is replaced by the error text.
			if ( !Face.CheckError( out error ) ) { return true; }
			info = error;
			return false;
		}
		static TransString NoFormat = "#The format is invalid";

		public void SetFile( String file )
		{
			File = file;
			OutputFile = file;
			FileOk = false;
			// The path is only stored until a valid video format exists. A missing directory is
			// created first, and exceptions end up in FileError.
			if ( !VideoFormatOk ) { return; }
			try {
				String dir = System.IO.Path.GetDirectoryName( file );
				if ( !System.IO.Directory.Exists( dir ) ) {
					System.IO.Directory.CreateDirectory( dir );
				}
				Face.SetOutputFile( Index, file );
				if ( Face.CheckError( out FileError ) ) { return; }
				FileOk = true;
			}
			catch ( Exception e ) {
				FileError = e.Message;
			}
		}
		public void SetSplitting( bool split, double duration )
		{
			if ( split ) {
				Face.SetFileSplitting( Index, 1 );
				Face.SetFileSplittingDuration( Index, duration );
			} else {
				Face.SetFileSplitting( Index, 0 );
			}
		}
		public void GetCaptureInfo()
		{
			if ( !FileOk ) { return; }
			Face.GetCurOutputFile( Index, out OutputFile );
			GetInfo( 8, out FileText );
			// FileSize is parsed from the text returned by the info query.
			FileSize = FileText.ToILong();
		}
		public void SetWriteWav( int wavmode )
		{
			Face.SetWriteWAV( Index, wavmode );
		}
		static TransString FccT = "#Fourcc code set to '{0}' ({1})";
		public void SetFcc( uint fcc )
		{
			// A code of 0, or a plugin without alternatives, turns off the code change.
			if ( fcc == 0 || !AltFcc.Set ) {
				Face.SetFileChangeFourcc( Index, 0 );
				FccText = null;
				return;
			}
			Face.SetFileOutFourcc( Index, fcc );
			Face.SetFileChangeFourcc( Index, 1 );
			var alt = AltFcc.GetAlt( fcc );
			FccText = FccT.Format( fcc.ToFCC(), alt.Description );
		}
		static TransString AudioModeT = "#Writing audio in a video file: '{0}'";
		public void SetAudioMode( int mode )
		{
			// The stored mode is clamped and the text is only set when the plugin reports audio
			// modes.
			AudioMode = mode.Limit( 0, AudioModes - 1 );
			Face.Capture3.SetFileAudioMode( Index, mode );
			AudioModeText = AudioModes > 0 ? AudioModeT.Format( ItemAudioMode.ModeName( AudioMode ) ) : null;
		}
		public void SplitAtTime( long time, String file )
		{
			Face.CaptureSplit.SplitAtTime( ( ulong ) time, Index, file );
		}
	}
	// fields
	public List<FileInfoBase> Bases = new List<FileInfoBase>();
	public bool UseAudio;

	/// <summary>
	/// The standard access-denied HRESULT.
	/// </summary>
	const uint E_ACCESSDENIED = 0x80070005;
	Com_ISLFDVideoCapture2 Capture2;
	Com_ISLFDVideoCapture3 Capture3;
	Com_ISLFDVideoCaptureEx CaptureEx;
	ComSubstitute.Com_ISLFDVideoCapture CaptureP;
	Com_ISLFDVideoCaptureSplit CaptureSplit;
	Com_ISLFDVideoCapturePrepare CapturePrepare;
	/// <summary>
	/// Starting and Stopping mark requests not yet confirmed by GetCaptureInfo, and Running is set
	/// once a running state is seen.
	/// </summary>
	bool Starting; // waiting for start
	bool Stopping; // waiting for stop
	bool Running; // capturing
	/// <summary>
	/// Set by the timed FDStart so that FDStop also stops at a time.
	/// </summary>
	bool AtTime; // start/stop at time
	public bool CaptureOk;
	public bool CaptureFailed;
	public bool HrAccessDenied;
	public bool IsCaptureEx;
	public String Status;
	public String CaptureError;
	public int State;
	public int Dropped;
	public int Fullness;

	public DeviceInfo Video = new DeviceInfo();
	public DeviceInfo Audio = new DeviceInfo();
	public bool ForceCaptureFail;
	/// <summary>
	/// Device and plugin enumeration runs only on the first Create in the process, and later faces
	/// reuse the static lists.
	/// </summary>
	static bool first = true;
	public static List<String> Inputs = new List<String>();
	public static List<PluginInfo> Plugins = new List<PluginInfo>();
	static TransString CheckLicense = "#Please check license";
	public bool Create( String id )
	{
		// Any previous instance, with all its output files, is closed before a new one is created.
		Close();
		if ( !CreateInstance() ) { return false; }
		SLFDVideoCaptureGuard.Guard( ComObject );
		SetLocale( System.Threading.Thread.CurrentThread.CurrentUICulture.LCID );
		SetLogId( id );
		Capture2 = new Com_ISLFDVideoCapture2( ComObject );
		Capture3 = new Com_ISLFDVideoCapture3( ComObject );
		CaptureEx = new Com_ISLFDVideoCaptureEx( ComObject );
		// Separate audio capture and CPU affinity need this interface.
		IsCaptureEx = CaptureEx.Valid;
		CaptureP = new ComSubstitute.Com_ISLFDVideoCapture( ComObject );
		CaptureSplit = new Com_ISLFDVideoCaptureSplit( ComObject );
		CapturePrepare = new Com_ISLFDVideoCapturePrepare( ComObject );
		if ( first ) {
			first = false;
			int num;
			GetNumCaptureDevices( out num );
			for ( int i = 0; i < num; ++i ) {
				String id2;
				GetCaptureDeviceID( i, out id2 );
				Inputs.Add( id2 );
			}
			GetNumOutputPlugins( out num );
			for ( int i = 0; i < num; ++i ) {
				var info = new PluginInfo();
				GetOutputPluginId( i, out info.Id );
				GetOutputPluginInfo( info.Id, out info.Format, out info.Description, out info.Ext, out info.Filter, System.Environment.NewLine );
				Plugins.Add( info );
			}
		}
		// The video format starts as 720x576 at 25 frames until a device is set.
		Video.Format.Set576();
		return true;
	}
	public void SetLogId( String id )
	{
		// A null id leaves the log strings unchanged, and an empty id uses the title alone.
		if ( id == null ) { return; }
		String str = AppInfo.DefaultTitle;
		if ( !id.IsEmpty() ) {
			str += " " + id;
		}
		SetLogStrings( str, "Log" );
	}
	/// <summary>
	/// Hides the base method so that every error read through CheckError also records whether
	/// access was denied.
	/// </summary>
	new void GetLastErr( out uint pdwHr, out string pstrError )
	{
		base.GetLastErr( out pdwHr, out pstrError );
		HrAccessDenied = pdwHr == E_ACCESSDENIED;
	}
	/// <summary>
	/// Returns true when an error occurred. The text falls back from the component's message to
	/// alt, then to the interface's own report. A nonzero HR is appended in hex with its name, and
	/// access denied adds a license hint.
	/// </summary>
	public bool CheckError( ErrInfo info, out String error, String alt = null )
	{
		if ( !info.LastError ) { error = null; return false; }
		String err = null;
		uint hr = 0;
		GetLastErr( out hr, out err );
		err = err.NullEmpty() ?? alt ?? info.ErrorReport();
		if ( hr != 0 ) { err = SM.New + err + SM.NL + "HR = " + ( ( int ) hr ).ToHexString() + SM.NL + HRESULT_ToString.HRESULT_String( hr ); }
		if ( HrAccessDenied ) { err = SM.New + err + SM.NL + CheckLicense; }
		error = err;
		return true;
	}
	public bool CheckError( out String error, String alt = null ) { return CheckError( ( ErrInfo ) this, out error, alt ); }
	public bool CheckError2( out String error ) { return CheckError( Capture2, out error ); }
	public bool CheckErrorP( out String error, String alt = null ) { return CheckError( CaptureP, out error, alt ); }
	public bool CheckErrorEx( out String error, String alt = null ) { return CheckError( CaptureEx, out error, alt ); }
	public bool CheckErrorPrepare( out String error ) { return CheckError( CapturePrepare, out error ); }
	public void Close()
	{
		// Backwards because Delete removes each entry from Bases.
		for ( int i = Bases.Count - 1 ; i >= 0 ; --i ) {
			Bases[i].Delete();
		}
		SLFDVideoCaptureGuard.Unguard( ComObject );
		Capture2 = null;
		Capture3 = null;
		CaptureEx = null;
		CaptureP = null;
		CaptureSplit = null;
		CapturePrepare = null;
		CloseInstance();
	}
	String Fcc( uint fcc )
	{
		var s = new System.Text.StringBuilder();
		// The low byte comes first, so 0x64636261 gives "abcd".
		for ( int i = 0 ; i < 4 ; ++i ) { s.Append( ( char ) ( fcc & 0xFF ) ); fcc >>= 8; }
		return s.ToString();
	}
	/// <summary>
	/// The audio device only matters when audio is used.
	/// </summary>
	public bool DeviceOk { get { return Video.Ok && ( !UseAudio || Audio.Ok ); } }
	public AVFormat Format {
		get {
			var info = Video.Format;
			// The video format is returned with the audio rate and channels of the audio device
			// when audio is used.
			if ( UseAudio ) {
				info.AudioChannels = Audio.Format.AudioChannels;
				info.AudioSamples = Audio.Format.AudioSamples;
			}
			return info;
		}
	}
	void GetDeviceInfo( String id, ref DeviceInfo info )
	{
		GetCaptureDeviceInfo( id, out info.Name, out info.Description, System.Environment.NewLine );
		GetCaptureDeviceParams( id, out info.Format.Width, out info.Format.Height, out info.Format.FrameRate,
			out info.Format.Fields, out info.Format.AudioSamples, out info.Format.AudioChannels );
	}

	public bool SetVideoDevice( String id )
	{
		// Ok is cleared first, so any failure leaves the device marked unusable.
		Video.Ok = false;
		if ( !Valid ) { return false; }
		SetCaptureDevice( id );
		if ( CheckError( out Video.Error ) ) { return false; }
		GetDeviceInfo( id, ref Video );
		Video.Ok = true;
		return true;
	}
	public bool SetAudioDevice( String id, bool use )
	{
		UseAudio = use;
		Audio.Ok = false;
		if ( !Valid ) { return false; }
		// Without the extended interface this returns true but leaves Audio.Ok false.
		if ( !IsCaptureEx ) { return true; }
		CaptureEx.SetSeparateAudioCapture( id, use.ToInt() );
		if ( CheckErrorEx( out Audio.Error ) ) { return false; }
		if ( !use ) { return true; }
		GetDeviceInfo( id, ref Audio );
		Audio.Ok = true;
		return true;
	}
	void SetNocapture()
	{
		CaptureOk = Starting = Stopping = Running = false;
	}
	public void GetCaptureInfo( bool stats )
	{
		if ( !CaptureOk ) { return; }
		GetStatus( out State, out Status );
		// ForceCaptureFail makes one poll report state 6.
		if ( ForceCaptureFail ) { ForceCaptureFail = false; State = 6; }
		// States 5, 6 and 7 are handled as failure: the flags are cleared, the error is kept,
		// CaptureFailed is set and capture is stopped.
		if ( State == 5 || State == 6 || State == 7 ) {
			CaptureOk = Starting = Stopping = Running = false;
			uint hr;
			GetLastErr( out hr, out CaptureError );
			HrAccessDenied = hr == E_ACCESSDENIED;
			CaptureFailed = true;
			Stop();
		} else if ( State == 0 || State == 3 ) {
			// States 0 and 3 complete a pending stop.
			if ( Stopping ) { Starting = Stopping = Running = false; }
		} else if ( State == 4 ) {
			// In state 4 capture is running, and drop and buffer counts are read only when asked
			// for.
			Starting = false; Running = true;
			if ( stats ) {
				GetDroppedFrames( out Dropped );
				GetFifoFullness( out Fullness );
			}
		}
	}
	public ulong FDGetCurrentTime()
	{
		// Returns 0 when no instance is open.
		if ( Capture2 == null ) { return 0; }
		ulong time; Capture2.GetCurrentCaptureTime( out time );
		return time;
	}
	public void FDPrepare()
	{
		if ( !DeviceOk ) { return; }
		// The state and counters are reset, and a failed prepare reports state 5. Only a
		// successful prepare allows the start and stop calls.
		State = 1; Status = null; Dropped = 0; Fullness = 0; SetNocapture();
		Capture2.Prepare();
		if ( CheckError2( out CaptureError ) ) { State = 5; return; }
		CaptureOk = true;
	}
	public void FDStart( ulong time )
	{
		if ( !CaptureOk ) { return; }
		AtTime = true;
		Capture2.SetDelayedStart( time );
		Starting = true;
	}
	public void FDStart()
	{
		if ( !CaptureOk ) { return; }
		AtTime = false;
		Start();
		Starting = true;
	}
	public void FDStop( ulong time )
	{
		if ( !CaptureOk ) { return; }
		// A timed stop is only used when the start was timed, otherwise it stops now.
		if ( AtTime ) { Capture2.SetDelayedStop( time ); } else { Stop(); }
		Stopping = true;
	}
	public void FDStop()
	{
		if ( !CaptureOk ) { return; }
		Stop();
		Stopping = true;
	}
	public void SetCPUAffinity64( long mask )
	{
		// The requested mask is converted by CPUAffinity.CalculateActual before it is passed on.
		mask = CPUAffinity.CalculateActual( mask );
		CaptureEx.SetCPUAffinity64( ( ulong ) mask );
	}
	public void FDHotPrepare()
	{
		if ( !DeviceOk ) { return; }
		State = 1; Status = null; Dropped = 0; Fullness = 0; SetNocapture();
		CapturePrepare.PreparePlugins();
		// Unlike FDPrepare, a failure here also sets CaptureFailed.
		if ( CheckErrorPrepare( out CaptureError ) ) { State = 5; CaptureFailed = true; return; }
		CaptureOk = true;
	}
	public void FDHotUnprepare()
	{
		// Not gated by CaptureOk.
		CapturePrepare.UnpreparePlugins();
	}
	public void HotStart( ulong time )
	{
		if ( !CaptureOk ) { return; }
		CapturePrepare.DelayedContinue( time );
		Starting = true;
	}
	public void HotStart()
	{
		if ( !CaptureOk ) { return; }
		CapturePrepare.Continue();
		Starting = true;
	}
	public void HotStop( ulong time )
	{
		if ( !CaptureOk ) { return; }
		CapturePrepare.DelayedPause( time );
		Stopping = true;
	}
	public void HotStop()
	{
		if ( !CaptureOk ) { return; }
		CapturePrepare.Pause();
		Stopping = true;
	}
}
}
