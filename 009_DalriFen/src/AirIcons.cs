/*
 * Picks a display icon object for an AirItem or an RpmInfo, returning null wherever no icon
 * applies. CmdIcon switches on the item's command, with nested switches on channel, default id or
 * GPI action for a few commands. The logo, title and lock methods only read flag properties.
 * Nothing is stored between calls, so they can run in any order.
 */
using EvveVex;
using SLOnAirIcons;

namespace DalriFen
{
  public static class AirIcons
  {

    /// <summary>
    /// Commands not listed fall through to the final return null. In the nested switches, an
    /// unlisted value also gives null rather than a fallback icon: a Video item on channel 7 gets
    /// no icon.
    /// </summary>
    public static object CmdIcon(this AirItem item)
    {
      switch(item.Cmd)
      {
        case CmdEnum.None: return null;
        case CmdEnum.Pause: return Icons.SandClock;
        case CmdEnum.Comment: return Icons.Comment;
        // Ad marks use the same command as ordinary marks, so IsAdMark picks the variant icon for
        // both start and stop.
        case CmdEnum.MarkStart: return item.IsAdMark() ? Icons.MarkAdStart : Icons.MarkStart;
        case CmdEnum.MarkStop: return item.IsAdMark() ? Icons.MarkAdStop : Icons.MarkStop;
        case CmdEnum.Video:
          switch(item.Channel)
          {
            case 1: return Icons.Video1;
            case 2: return Icons.Video2;
            case 3: return Icons.Video3;
            case 4: return Icons.Video4;
            case 5: return Icons.Video5;
            case 6: return Icons.Video6;
            default: return null;
          }
        case CmdEnum.Def:
          // Only default ids 1 and 2 have picture icons; any other id shows nothing.
          switch(item.DefaultId)
          {
            case 1: return Icons.Pict1;
            case 2: return Icons.Pict2;
            default: return null;
          }
        case CmdEnum.Pict: return Icons.Picture;
        case CmdEnum.Film: return Icons.Film;
        case CmdEnum.RPM: return Icons.R_Blue;
        case CmdEnum.Sound: return Icons.Wav;
        case CmdEnum.SoundOff: return Icons.NoWav;
        case CmdEnum.AuxOn: return Icons.Mic;
        case CmdEnum.AuxOff: return Icons.NoMic;
        case CmdEnum.Title: return Icons.AlphaPicture;
        case CmdEnum.TitleFilm: return Icons.AlphaFilm;
        case CmdEnum.TitleOff: return Icons.NoTitle;
        case CmdEnum.TitleScript: return Icons.TScript;
        case CmdEnum.TObjLoad: return Icons.TitleObjLoad;
        case CmdEnum.TObjReset: return Icons.TitleObjReset;
        case CmdEnum.TObjOn: return Icons.TitleObjStart;
        case CmdEnum.TObjOff: return Icons.TitleObjStop;
        case CmdEnum.TObjWait: return Icons.TitleObjWait;
        case CmdEnum.TObjAbort: return Icons.TitleObjAbort;
        case CmdEnum.TObjGroupOn: return Icons.TitleObjGroupStart;
        case CmdEnum.TObjGroupOff: return Icons.TitleObjGroupStop;
        case CmdEnum.TObjGroupAbort: return Icons.TitleObjGroupAbort;
        case CmdEnum.WaitManual: return Icons.Hand;
        case CmdEnum.WaitTime: return Icons.Time;
        case CmdEnum.WaitFollow: return Icons.Next;
        case CmdEnum.Shout: return Icons.SigOut1;
        case CmdEnum.WaitShout: return Icons.SigIn1;
        case CmdEnum.GpiShout: 
          switch(item.GpiWhat)
          {
            case GpiEnum.Pulse: return Icons.SigOutPulse;
            case GpiEnum.On: return Icons.SigOutOn;
            case GpiEnum.Off: return Icons.SigOutOff;
            default: return null;
          }
        // This reuses SigIn1 from WaitShout, so both wait-for-signal commands look alike.
        case CmdEnum.GpiWaitShout: return Icons.SigIn1;
        case CmdEnum.MessageShout: return Icons.MessOut;
        case CmdEnum.PauseAllFinish: return Icons.WaitAll;
        case CmdEnum.RepeatBlock: return Icons.ReBlock;
        case CmdEnum.RepeatScript: return Icons.ReScript;
        case CmdEnum.SwitchShedule: return Icons.ChangeShedule;

      }
      return null;
    }

    public static object LogoIcon(this AirItem item)
    {
      // An explicit true or false in Logo wins. Otherwise PLogo chooses between the gray icon and
      // no icon at all.
      return item.Logo == true ? Icons.Logo :
        item.Logo == false ? Icons.NoLogo :
        item.PLogo ? Icons.GrayLogo : null;
    }

    public static object TitlesIcon(this AirItem item)
    {
      // This follows the same order as LogoIcon. NoTitle is also the icon for the TitleOff
      // command.
      return item.Titles == true ? Icons.TitleOn :
        item.Titles == false ? Icons.NoTitle :
        item.PTitles ? Icons.GrayTitle : null;
    }

    public static object LogoIcon(this RpmInfo info)
    {
      // Unlike the AirItem overload, this has no gray fallback, so anything but true or false
      // gives null.
      return info.Logo == true ? Icons.Logo :
        info.Logo == false ? Icons.NoLogo : null;
    }

    public static object TitleIcon(this RpmInfo info)
    {
      return info.Title == true ? Icons.TitleOn :
        info.Title == false ? Icons.NoTitle : null;
    }

    public static object LockIcon(this RpmInfo info)
    {
      // The lock bullet comes from Bullets, not Icons. An unlocked record shows no icon.
      return info.UserLock ? Bullets.Lock : null;
    }

  }
}
