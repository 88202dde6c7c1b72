/*
 * Value types holding media stream and file metadata, each storing one base value and deriving
 * other units from it. VInfo keeps length as a frame count and converts it to seconds,
 * microseconds and time strings using FPS. AInfo keeps length in microseconds. ClipTrim keeps in
 * and out marks in seconds and formats them through Service.Ms2Smpte. FInfo reads extension, size
 * and creation time when its FileName is set.
 */
using System;
using System.IO;

namespace ZenleLor.Common{
	/// <summary>
	/// Every derived length divides the frame count by FPS and returns 0 while FPS is zero.
	/// </summary>
	public struct VInfo{ //Информация о видео
		private int mLIF;
		private double mMIF,mMOF;
		private float mFPS;
		public bool Present;
		public string codec;
		public float Rate;
		public bool mIsAlpha;
		public int Width;
		public int Height;
		public int ARWidth;
		public int ARHeight;
		public int BitCount;

		public float FPS {
			get {
				return mFPS;
			}
			set {
				mFPS = value;
				mMOF = (double)mLIF / (double)mFPS;
			}
		}
		public double MarkIN {
			get {
				return mMIF;
			}
			set { 
				mMIF = value;
			}
		}
		public string MarkInAsTime {
			get {
				int sec = (int)Math.Floor(mMIF);
				// Example: MarkIN 3725.5 at 25 fps gives sec 3725 and fraction 0.5*25 = 12.5,
				// truncated to 12, so "1:02:05.12 " with a trailing space.
				return string.Format("{0:d}:{1:d2}:{2:d2}.{3:d2} ", (sec / 3600), (sec % 3600) / 60, sec % 60,(int)((mMIF - sec) * mFPS));
			}
		}

		public int LengthAsFrame {
			get {
				return mLIF;
			}

			set {
				mLIF = value;
			}
		}

		public long LengthAsMks{
			get{
				// Example: 250 frames at 25 fps gives 10,000,000; Ceiling rounds any fractional
				// microsecond up.
				if (FPS != 0) return (long)Math.Ceiling(mLIF * 1000000f / FPS);
				else return 0;
			}
		}
		public int LengthAsSec {
			get {
				// Decimal.Round defaults to rounding halves to even, so 2.5 s becomes 2.
				if (FPS != 0) return (int)Decimal.Round((Decimal)(mLIF / FPS));
				else return 0;
			}
		}
		public double DLengthAsSec {
			get {
				if (FPS != 0) return (double)mLIF / FPS;
				else return 0;
			}
		}
		public string LengthAsTime {
			get {
                // The last field is the frame count modulo FPS; 260 frames at 25 fps gives
                // "0:00:10.10 ".
                return string.Format("{0:d}:{1:d2}:{2:d2}.{3:d2} ", (int)Math.Floor(DLengthAsSec) / 3600, ((int)Math.Floor(DLengthAsSec) % 3600) / 60, (int)Math.Floor(DLengthAsSec) % 60,(int)(LengthAsFrame % FPS));
			}
		}

		public bool IsAlpha { get { return mIsAlpha; } }

		public string TVStandart{
			get{
				// The rate is truncated first, so 29.97 maps to NTSC and 23.976 to "Custom
				// (23fps)".
				int fr = (int) FPS;
				switch (fr) {
					case 29:
						return "NTSC";
					case 25:
						return "PAL";
					default:
						return "Custom (" + fr + "fps)"; 
				}
			}
		}

	}
	public struct AInfo{ //Инорфмация аудио
		public bool Present;
		public string codec;
		public float Rate;
		public long LengthAsMks;
		public short BitPerSample;
		public bool IsExternal; //флаг указывает что есть внешняя звуковая дорожка
		public int Error; //0 - нет, 1 - ошибка, 2 - исправлено
		public int Frequency;
		public short Channels;

		public int LengthAsSec{
			get{
				return (int)Decimal.Round((decimal)(LengthAsMks / 1000000D));
			}
		}
		public double DLengthAsSec{
			get{
				return LengthAsMks / 1000000D;
			}
		}
		public string LengthAsTime{
			get{
                // The last field is milliseconds, three digits; 61,234,567 µs gives "0:01:01.234".
                return string.Format("{0:d}:{1:d2}:{2:d2}.{3:d3}", (int)Math.Floor(DLengthAsSec) / 3600, ((int)Math.Floor(DLengthAsSec) % 3600) / 60, (int)Math.Floor(DLengthAsSec) % 60,(int)((LengthAsMks % 1000000)/1000));
			}
		}
	}
	/// <summary>
	/// Duration setters move only the out mark relative to the current in mark, so MarkIN must be
	/// set before a duration.
	/// </summary>
	public struct ClipTrim {
		private double mMIF,mMOF;
		private bool mVideo;
		private double mFPS;
		public double MarkIN {
			get {
				return mMIF;
			}
			set {
				mMIF = value;
			}
		}
		public string MarkInAsTime {
			get {
				return Service.Ms2Smpte(LMarkIN, (float)mFPS);
			}
		}
		public long LMarkIN {
			get {
				// The cast truncates, so 1.2345 s becomes 1234 ms.
				return (long)(MarkIN*1000);
			}
			set {
				mMIF = value / 1000.0d;
			}
		}
		public double MarkOUT {
			get {
				return mMOF;
			}
			set {
				mMOF = value;
			}
		}
		public string MarkOutAsTime {
			get {
				return Service.Ms2Smpte(LMarkOUT, (float)mFPS);
			}
		}
		public long LMarkOUT {
			get {
				return (long) (MarkOUT*1000);
			}
			set {
				mMOF = value / 1000.0d;
			}
		}
		public long DurAsMks {
			get {
				return (long)((mMOF - mMIF) * 1000000);
			}
			set {
				mMOF = mMIF + ((double)value/1000000);
			}
		}
		public double DurAsSec {
			get {
				return mMOF - mMIF;
			}
			set { 
				mMOF = mMIF + value;
			}
		}
		public int IDurAsSec {
			get {
				return (int)Math.Floor(mMOF - mMIF);
			}
		}
		public string DurAsTime {
			get {
				return Service.Ms2Smpte(DurAsMks/1000, (float) mFPS);
			}
		}

		public double FPS { //Значение частоты кадсров
			get {
				return mFPS;
			}

			set {
				mFPS = value;
			}
		}

		public bool Video { //видеопоток
			get {
				return mVideo;
			}

			set {
				mVideo = value;
			}
		}
	
	}
    public struct FInfo {
		private string m_name,m_ext;
		private long m_size;
		private DateTime m_tc;

		public string FileName {
			get {
				return m_name;
			}
			set {
				m_name = value;
				m_ext = Service.GetExtension(m_name);
				// Each assignment reads the file from disk, and FileInfo.Length throws
				// FileNotFoundException when the file does not exist.
				System.IO.FileInfo file = new System.IO.FileInfo(m_name);
				m_size = file.Length;
				m_tc = file.CreationTime;
			}
		}
		public string FileExtension {
			get {
				return m_ext;
			}
		}
		public long FileSize {
			get {
				return m_size;
			}
		}
		public DateTime FileCreationTime {
			get {
				return m_tc;
			}
		}
		public FInfo(string name) {
			// Every field is assigned before the FileName setter runs, as a struct constructor
			// must do before using a property.
			m_name = "";
			m_ext = "";
			m_size = -1;
			m_tc = DateTime.MinValue;
			FileName = name;
		}
    }

}
