/*
 * Keeps a static list of drives, one per distinct drive found among the configured folders, and
 * shows one DriveView per drive. UpdateList rebuilds that list, reusing existing DriveInfo objects
 * so that rates already added are kept, and then refreshes the pane. Callers reset rates with
 * ClearRate and add per-folder rates with AddRate. Update matches the number of child views to the
 * drive list, checks each drive and binds it to its view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using EvveVex;
using Common;
using System.Linq;
namespace GalbeTo
{
	public partial class DrivesView : UserControl
	{
		public static TransString TypeTitle = "#Drives pane";
		public static ViewSaveInfo<DrivesView> Info = new ViewSaveInfo<DrivesView>( null, MainWindow.Info ) { PositionPane = "RightBottom" };

		public class DriveInfo
		{
			public String Name;
			public DiskFreeSpace Info;
			public long Rate;
			public long LastRate;
			public static TransString Short( long size, bool sec = false ) { return FileStats.Short( size, sec ); }
			static TransString mFree = "#FreeOf#{0} free of {1}";
			static TransString mNoAccess = "#No access";
			/// <summary>
			/// Before any check the text is just the drive name. After a check it adds either the
			/// free and total sizes or a no-access note, depending on whether that check succeeded.
			/// </summary>
			public TransString FreeStr()
			{
				TransString top = TransString.Untranslatable( Name );
				if ( Info == null ) { return top; }
				if ( Info.Valid ) {
					return (TSM.New + top) + "   " + mFree.Format( Short( Info.Available ), Short( Info.Total ) );
				} else {
					return (TSM.New + top) + "   " + mNoAccess;
				}
			}
			static TransString mWriteRate = "#Write rate  {0}  ({1})";
			static TransString mCapability = "#Capability {0} hours";
			public TransString HoursStr()
			{
				// Returns null until a valid check exists and some rate has been added. The hours
				// use integer division, so 7,200,000 available at a Rate of 1,000 gives 7,200,000
				// / 1,000 / 3600 = 2.
				if ( Info == null || !Info.Valid || Rate == 0 ) { return null; }
				return (TSM.New + mWriteRate.Format( Short( LastRate, true ), Short( Rate, true ) )) + TransString.NewLine
					+ mCapability.Format( Info.Available / Rate / 3600 );
			}
			public double FreePercent()
			{
				// A zero total returns 0 rather than dividing by zero.
				if ( Info != null && Info.Valid && Info.Total != 0 ) { return Info.Available * 100.0 / Info.Total; }
				return 0.0;
			}
			public void Check( bool always )
			{
				// Unless forced, a drive whose last check failed is not queried again. A null or
				// valid Info is refreshed on every call.
				if ( !always && Info != null && !Info.Valid ) { return; } // fast
				Info = new DiskFreeSpace( Name );
			}
		}
		static List<DriveInfo> Drives = new List<DriveInfo>();
		public static void UpdateList()
		{
			var list = new List<DriveInfo>();
			foreach ( String folder in SettingsSaveInfo.Instance.General.Files.Folders.Select( t => ( ( HashString ) t ).Str ) ) {
				String name = new PathInfo( folder.With( '\\' ) ).DrivePart;
				// Several folders on one drive share one entry, and names are compared
				// case-insensitively.
				DriveInfo d = list.Find( t => t.Name.EqualsNoCase( name ) );
				if ( d == null ) {
					d = Drives.Find( t => t.Name.EqualsNoCase( name ) );
					if ( d != null ) {
						// Moving the old entry out of Drives means it can be reused only once and
						// keeps its accumulated rates.
						Drives.Remove( d );
					} else {
						d = new DriveInfo { Name = name };
					}
					list.Add( d );
				}
			}
			Drives = list;
			UpdateViews();
		}
		public static void ClearRate()
		{
			foreach ( DriveInfo d in Drives ) {
				d.Rate = d.LastRate = 0;
			}
		}
		public static void AddRate( String folder, long lastrate, long rate )
		{
			String name = new PathInfo( folder.With( '\\' ) ).DrivePart;
			// Rates for folders on drives that are not in the list are dropped.
			DriveInfo d = Drives.Find( t => t.Name.EqualsNoCase( name ) );
			if ( d != null ) {
				d.Rate += rate;
				d.LastRate += lastrate;
			}
		}
		public static void UpdateViews()
		{
			Info.Instance.Update();
		}
		Common.TypedList<DriveView> Views;

		public DrivesView()
		{
			InitializeComponent();
			Views = new Common.TypedList<DriveView>( panelDrives.Children );
		}
		public void Update()
		{
			// Surplus views are trimmed from the end and missing ones are appended, so view i
			// always shows Drives[i].
			while ( Views.Count > Drives.Count ) { Views.RemoveAt( Views.Count - 1 ); }
			while ( Views.Count < Drives.Count ) { Views.Add( new DriveView() ); }
			for ( int i = 0; i < Drives.Count; ++i ) {
				Drives[i].Check( false );
				Views[i].Info = Drives[i];
				Views[i].Show();
			}
		}
	}
}
