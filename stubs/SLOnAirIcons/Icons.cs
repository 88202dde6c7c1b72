// Stand-in for the icon library of the playout controller (SLOnAirIcons.Icons). The images are not
// in the repo: each named icon is a blank placeholder, a transparent 16x16 image.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SLOnAirIcons
{
	public static class Icons
	{
		static ImageSource Blank()
		{
			var bmp = BitmapSource.Create(16, 16, 96, 96, PixelFormats.Bgra32, null, new byte[16 * 16 * 4], 16 * 4);
			bmp.Freeze();
			return bmp;
		}

		public static readonly ImageSource
			AlphaFilm = Blank(), AlphaPicture = Blank(), ArRight = Blank(), ArRightGray = Blank(), ChangeShedule = Blank(),
			Comment = Blank(), Comp = Blank(), CompAsk = Blank(), CompBad = Blank(), Film = Blank(),
			FilmLang = Blank(), FilmList = Blank(), FilmWav = Blank(), G_FilmErr = Blank(), G_FilmErrGreen = Blank(),
			G_FilmLang_N = Blank(), G_FilmNoWav = Blank(), G_FilmWav_N = Blank(), G_Film_N = Blank(), G_R_Blue = Blank(),
			G_R_Blue_L = Blank(), G_R_Broken = Blank(), G_R_Broken_L = Blank(), G_R_Green = Blank(), G_R_Green_L = Blank(),
			G_R_Red = Blank(), G_R_Red_L = Blank(), G_R_Yellow = Blank(), G_R_Yellow_L = Blank(), G_ScriptErr = Blank(),
			G_TScript = Blank(), G_TScriptErr = Blank(), G_TScriptErrGreen = Blank(), GrayLogo = Blank(), GrayTitle = Blank(),
			Hand = Blank(), Insert = Blank(), Logo = Blank(), MarkAdStart = Blank(), MarkAdStop = Blank(),
			MarkStart = Blank(), MarkStop = Blank(), MessOut = Blank(), Mic = Blank(), Next = Blank(),
			NoLogo = Blank(), NoMic = Blank(), NoTitle = Blank(), NoWav = Blank(), PauseScript = Blank(),
			Pict1 = Blank(), Pict2 = Blank(), Picture = Blank(), R_Blue = Blank(), R_Broken = Blank(),
			R_Green = Blank(), R_Red = Blank(), R_Yellow = Blank(), ReBlock = Blank(), ReScript = Blank(),
			Replace = Blank(), SandClock = Blank(), Script = Blank(), Sig1Err = Blank(), SigIn1 = Blank(),
			SigOut1 = Blank(), SigOutOff = Blank(), SigOutOn = Blank(), SigOutPulse = Blank(), SkipBlock = Blank(),
			Start = Blank(), TScript = Blank(), Time = Blank(), TitleObjAbort = Blank(), TitleObjGroupAbort = Blank(),
			TitleObjGroupStart = Blank(), TitleObjGroupStop = Blank(), TitleObjLoad = Blank(), TitleObjReset = Blank(), TitleObjStart = Blank(),
			TitleObjStop = Blank(), TitleObjWait = Blank(), TitleObjects = Blank(), TitleOn = Blank(), Video1 = Blank(),
			Video2 = Blank(), Video3 = Blank(), Video4 = Blank(), Video5 = Blank(), Video6 = Blank(),
			WaitAll = Blank(), Wav = Blank();
	}
}
