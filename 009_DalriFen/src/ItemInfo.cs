/*
 * Holds metadata for playlist entries and their companion files. ItemInfo and ItemsInfo describe
 * sub-items with offsets and durations; From deep-copies them, and each item can be written as
 * taskitem XML. WavInfo/LangsInfo and SrtInfo/SrtsInfo track the satellite files the directory
 * pool finds for a media file: Changed compares the stored list with the current satellites, and
 * GetInfo rebuilds it. SliniInfo reads name/value lines from a default file and an item-specific
 * file into a list and several named fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Text;
using DrateBex;
using Common;
namespace DalriFen
{
public class ItemInfo
  {
  public string File;
  public TimeSpan In;
  public TimeSpan Out;
  public TimeSpan Offset;
  public TimeSpan Duration;
  public int Mask;
  public double FStart;
  public bool Notified;

  public ItemInfo Copy()
    {
    return new ItemInfo()
      {
      File = File,
      In = In,
      Out = Out,
      Offset = Offset,
      Duration = Duration,
      Mask = Mask,
      FStart = FStart,
      Notified = Notified,
      };
    }

  /// <summary>
  /// The element name is prefix followed by taskitem; the XElement overload passes a null prefix,
  /// giving plain taskitem.
  /// </summary>
  XElement Element(string task,string prefix)
    {
    XElement el = new XElement((string)SM.New + prefix + "taskitem");
    el.AddAttribute("task",task);
    el.AddAttribute("file",File);
    el.AddAttribute("in",Timecode.MakeTime(In,100));
    el.AddAttribute("out",Timecode.MakeTime(Out,100));
    el.AddAttribute("duration",Timecode.MakeTime(Duration,100));
    return el;
    }

  public void AddTo(XElement el,string task)
    {
    el.Add(Element(task,null));
    }

  public void AddTo(StringBuilder sb,string task,string prefix)
    {
    sb.AppendLine(Element(task,prefix).ToString());
    }
  }

public class ItemsInfo : List<ItemInfo>
  {
  public string Comments;
  public string Next;
  public double FStart;

  public ItemsInfo() : base()
    {
    }

  /// <summary>
  /// Erase leaves FStart as it was; only From overwrites it.
  /// </summary>
  public void Erase()
    {
    Clear();
    Comments = null;
    Next = null;
    }

  /// <summary>
  /// Items are copied one by one with Copy, so Notified flags set on the copy during playback do
  /// not reach the source list.
  /// </summary>
  public void From(ItemsInfo other)
    {
    Clear();
    foreach(ItemInfo info in other) Add(info.Copy());
    Comments = other.Comments;
    Next = other.Next;
    FStart = other.FStart;
    }

  public string GetList()
    {
    SM s = SM.New;
    foreach(ItemInfo item in this)
      {
      PathInfo p = (PathInfo)item.File;
      s = s.SepLine() + p.FileName + "  " + Timecode.MakeTime(item.Duration,0);
      }
    return s;
    }
  }

public struct WavInfo
  {
  static long Diff = TimeSpan.FromSeconds(0.01).Ticks;
  public FilePoolInfo Info;
  public bool Error;
  public string ErrorText;
  public TimeSpan Duration;

  public void SetFile(string file)
    {
    Info.SetFile(file);
    // Clears Error but keeps the old ErrorText and Duration until GetInfo runs.
    Error = false;
    }

  public bool Changed(ref DirectoryPoolInfo dir,ref string why)
    {
    return Info.IsChangedWhy(ref dir,ref why);
    }

  /// <summary>
  /// Refreshes the pool info, then probes the file with MediaInfo: an invalid file sets Error and
  /// its report text, and a valid one clears both and stores its Duration.
  /// </summary>
  public void GetInfo(ref DirectoryPoolInfo dir)
    {
    Info.GetInfo(ref dir);
    MediaInfo mi = new MediaInfo(Info.FullName(ref dir));
    if(!mi.Valid)
      {
      Error = true;
      ErrorText = mi.ErrorReport(false);
      }
    else
      {
      Error = false;
      ErrorText = null;
      Duration = mi.Duration;
      }
    }

  public string TextInfo(int n)
    {
    // The first n characters of the name are cut, so n must not exceed its length; the error text
    // replaces the duration when Error is set.
    return (SM.New + Info.Name.Substring(n) + "  " + (Error ? ErrorText : Timecode.MakeTime(Duration,0)));
    }
  }

public class LangsInfo : List<WavInfo>
  {
  public string Filter;

  public LangsInfo() : base()
    {
    }

  public void From(LangsInfo other)
    {
    Filter = other.Filter;
    Clear();
    AddRange(other);
    }

  /// <summary>
  /// Relies on the stored list being in the order GetSatellites yields. A count mismatch reports
  /// the difference, e.g. 3 stored and 2 found gives 1 with langs. Otherwise the first differing
  /// pair reports the stored name with '-' when it sorts lower, or the found name with '+' when
  /// higher.
  /// </summary>
  public bool Changed(ref DirectoryPoolInfo dir,ref FilePoolInfo file,ref string why)
    {
    DirectoryPool.File[] files = dir.Files.GetSatellites(file.Info,Filter).ToArray();
    if(files.Length != Count)
      {
      why = SM.New + (Count - files.Length) - "langs";
      return true;
      }
    for(int i = 0;i < Count;i++)
      {
      int d = this[i].Info.Info.CompareTo(files[i]);
      if(d < 0)
        {
        why = SM.New + '-' + this[i].Info.Name;
        return true;
        }
      if(d > 0)
        {
        why = SM.New + '+' + files[i].NameWithExt;
        return true;
        }
      }
    return false;
    }

  public void GetInfo(ref DirectoryPoolInfo dir,ref FilePoolInfo file)
    {
    Clear();
    foreach(DirectoryPool.File f in dir.Files.GetSatellites(file.Info,Filter))
      {
      WavInfo wav = new WavInfo();
      wav.Info.SetInfo(f);
      wav.GetInfo(ref dir);
      Add(wav);
      }
    }
  }

public struct NameValue
  {
  public string Name;
  public string Value;

  public bool Eq(NameValue other)
    {
    return Name == other.Name && Value == other.Value;
    }
  }

public class SliniInfo : List<NameValue>
  {
  public FilePoolInfo Info;
  public FilePoolInfo DefInfo;
  public string Program;
  public string Category;
  public string Description;
  public string CountryCode;
  public string SLIniCategory;
  public string InfoText;
  public string DefInfoText;
  public bool Normalized;

  public void From(SliniInfo other)
    {
    Info = other.Info;
    DefInfo = other.DefInfo;
    Program = other.Program;
    Category = other.Category;
    Description = other.Description;
    CountryCode = other.CountryCode;
    SLIniCategory = other.SLIniCategory;
    Normalized = other.Normalized;
    InfoText = other.InfoText;
    DefInfoText = other.DefInfoText;
    Clear();
    AddRange(other);
    }

  public void SetFile(string file)
    {
    Info.SetFile(file);
    DefInfo.SetFile("default.SLIni");
    Program = Category = Description = CountryCode = SLIniCategory = InfoText = DefInfoText = null;
    Normalized = false;
    Clear();
    }

  public bool Changed(ref DirectoryPoolInfo dir,ref string why)
    {
    return Info.IsChangedWhy(ref dir,ref why) || DefInfo.IsChangedWhy(ref dir,ref why);
    }

  /// <summary>
  /// The default file is read before the item's own file, so a key present in both ends with the
  /// item's value in the fields and in the list; Normalized is set if either has VolumeDB.
  /// </summary>
  public void GetInfo(ref DirectoryPoolInfo dir)
    {
    Program = Category = Description = CountryCode = SLIniCategory = InfoText = DefInfoText = null;
    Normalized = false;
    Clear();
    DefInfo.GetInfo(ref dir);
    if(DefInfo.Exist) GetInfo(DefInfo.FullName(ref dir),ref DefInfoText);
    Info.GetInfo(ref dir);
    if(Info.Exist) GetInfo(Info.FullName(ref dir),ref InfoText);
    }

  void GetInfo(string file,ref string text)
    {
    try
      {
      // Any exception is traced, and the fields and entries read before it are kept.
      text = System.IO.File.ReadAllText(file,Encoding.Default);
      string[] ss = text.SplitLines();
      string DescName = Settings.Instance.ProgGuide.SLIniDescriptionName.Str;
      string value = null;
      foreach(string s in ss)
        {
        string name = null;
        if(s.NameValueSplit(out name,out value))
          {
          if(name.EqualsNoCase("ProgramName")) Program = value;
          else if(name.EqualsNoCase("Age")) Category = value;
          else if(name.EqualsNoCase("VolumeDB")) Normalized = true;
          else if(name.EqualsNoCase(DescName)) Description = value;
          else if(name.EqualsNoCase("Custom.CountryCode")) CountryCode = value;
          NameValue nv = new NameValue() { Name = name,Value = value };
          // The list lookup by name is case-sensitive while the field matches above ignore case,
          // so ProgramName and programname become two list entries.
          int i = FindIndex(x => x.Name == name);
          if(i >= 0) this[i] = nv;
          else Add(nv);
          }
        }
      }
    catch(Exception e)
      {
      Trace.WriteLine(SM.New + "Guide check slini exception" - e.Message);
      }
    }

  public bool Check(NameValue p,ref string value)
    {
    foreach(NameValue nv in this)
      {
      value = nv.Value;
      if(nv.Name == p.Name)
        {
        // True when p.Value is empty, equals the entry's value, or is one of its '|'-separated
        // options, e.g. 6|12 matches 12. value holds each visited entry's value, so on no match it
        // ends with the last entry's.
        return p.Value.IsEmpty() || p.Value == nv.Value || p.Value.Split('|').Contains(nv.Value);
        }
      }
    return false;
    }
    
  public string InfoTip()
    {
    return Info.Exist ? SM.New + Info.Name + ":\n" + InfoText : null;
    }

  public string DefInfoTip()
    {
    return DefInfo.Exist ? SM.New + DefInfo.Name + ":\n" + DefInfoText : null;
    }
  }

public struct SrtInfo
  {
  public FilePoolInfo Info;

  public void SetFile(string file)
    {
    Info.SetFile(file);
    }

  public bool Changed(ref DirectoryPoolInfo dir,ref string why)
    {
    return Info.IsChangedWhy(ref dir,ref why);
    }

  public void GetInfo(ref DirectoryPoolInfo dir)
    {
    Info.GetInfo(ref dir);
    }

  public string TextInfo(int n)
    {
    // The same length rule for n applies as in WavInfo.TextInfo.
    return Info.Name.Substring(n);
    }
  }

public class SrtsInfo : List<SrtInfo>
  {
  public string Filter;

  public SrtsInfo() : base()
    {
    }

  public void From(SrtsInfo other)
    {
    Filter = other.Filter;
    Clear();
    AddRange(other);
    }

  /// <summary>
  /// Uses the same comparison as LangsInfo.Changed, but reports with srts.
  /// </summary>
  public bool Changed(ref DirectoryPoolInfo dir,ref FilePoolInfo file,ref string why)
    {
    DirectoryPool.File[] files = dir.Files.GetSatellites(file.Info,Filter).ToArray();
    if(files.Length != Count)
      {
      why = SM.New + (Count - files.Length) - "srts";
      return true;
      }
    for(int i = 0;i < Count;i++)
      {
      int d = this[i].Info.Info.CompareTo(files[i]);
      if(d < 0)
        {
        why = SM.New + '-' + this[i].Info.Name;
        return true;
        }
      if(d > 0)
        {
        why = SM.New + '+' + files[i].NameWithExt;
        return true;
        }
      }
    return false;
    }

  public void GetInfo(ref DirectoryPoolInfo dir,ref FilePoolInfo file)
    {
    Clear();
    foreach(DirectoryPool.File f in dir.Files.GetSatellites(file.Info,Filter))
      {
      SrtInfo srt = new SrtInfo();
      srt.Info.SetInfo(f);
      srt.GetInfo(ref dir);
      Add(srt);
      }
    }
  }
}
