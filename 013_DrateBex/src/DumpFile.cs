/*
 * Keeps a fixed-size text dump of nested activity per thread in a memory-mapped file. Init maps
 * the file and gives the calling thread the first stack; other threads take one of five stack
 * regions through GetStack and bind it with SetStack. Start writes a '#'-marked title line for a
 * new level and returns that level, and Finish blanks the marker and records the elapsed time in a
 * 50-entry ring that LoopScan and CurrentTitle read. The static entry points do nothing while
 * Valid is false or the thread has no stack.
 */
using System;
using System.Collections.Generic;
using Common;
using EvveVex;

namespace DrateBex
{
       public class DumpFile
 {
  /// <summary>
  /// Each region is stackLines+2 = 22 lines, so five stacks give 110 lines and allSize is 110*64 =
  /// 7040 bytes.
  /// </summary>
  static readonly int allLines=FirstLine(stackCount);
  static readonly int allSize=strSize*allLines;
  const int strSize=64;
  const int stackLines=20;
  const int stackCount=5;
  const int loopLimit=50;

  /// <summary>
  /// Set only after the mapping succeeds and cleared by Close; volatile so other threads see the
  /// change.
  /// </summary>
  static volatile bool Valid=false;
  [ThreadStatic]
  static Stack Current=null;
  static MemoryMappedFile MMFile=null;

  static int Stacks=0;

  public struct ByteBuffer
  {
   public IntPtr Buffer;

   unsafe byte* LineAddr(int line)
   {
    // Lines are fixed 64-byte records, so line n starts at byte n*64.
    return (byte*)Buffer.ToPointer()+line*strSize;
   }

   /// <summary>
   /// 62 spaces then CR LF, so every line is blank text of the same width.
   /// </summary>
   unsafe static void PrepareLine(byte* buf)
   {
    for(int i=0;i<62;i++)
     buf[i]=32;

    buf[62]=13;
    buf[63]=10;
   }
   /// <summary>
   /// Layout is '#', a space, up to 56 low bytes of the text, then four spaces; the '#' shows the
   /// level is open until FinishLine blanks it.
   /// </summary>
   unsafe static void WriteLine(byte* buf,string text)
   {
    *buf=(byte)'#';
    buf[1]=(byte)' ';
    buf+=2;
    // 56 leaves room for the 2-byte prefix, 4 trailing spaces and CR LF inside 64 bytes.
    int text_length=text.Length.Minv(strSize-8);
    for(int i=0;i<text_length;i++)
     buf[i]=(byte)(text[i]&0xFF);
    buf+=text_length;
    *buf=(byte)' ';
    buf[1]=(byte)' ';
    buf[2]=(byte)' ';
    buf[3]=(byte)' ';
   }
   unsafe static void FinishLine(byte* buf)
   {
    *buf=(byte)' ';
   }
   /// <summary>
   /// Writes yyyy-MM-dd HH:mm:ss.fff as ASCII digits ('0'+value) in 23 bytes, then CR LF at bytes
   /// 23 and 24.
   /// </summary>
   unsafe static void WriteTime(byte* buf,DateTime time)
   {
    int v=time.Year;
    *buf=(byte)(v/1000+0x30);
    buf[1]=(byte)(v/100%10+0x30);
    buf[2]=(byte)(v/10%10+0x30);
    buf[3]=(byte)(v%10+0x30);
    buf[4]=(byte)'-';
    v=time.Month;
    buf[5]=(byte)(v/10+0x30);
    buf[6]=(byte)(v%10+0x30);
    buf[7]=(byte)'-';
    v=time.Day;
    buf[8]=(byte)(v/10+0x30);
    buf[9]=(byte)(v%10+0x30);
    buf[10]=(byte)' ';
    v=time.Hour;
    buf[11]=(byte)(v/10+0x30);
    buf[12]=(byte)(v%10+0x30);
    buf[13]=(byte)':';
    v=time.Minute;
    buf[14]=(byte)(v/10+0x30);
    buf[15]=(byte)(v%10+0x30);
    buf[16]=(byte)':';
    v=time.Second;
    buf[17]=(byte)(v/10+0x30);
    buf[18]=(byte)(v%10+0x30);
    buf[19]=(byte)'.';
    v=time.Millisecond;
    buf[20]=(byte)(v/100+0x30);
    buf[21]=(byte)(v/10%10+0x30);
    buf[22]=(byte)(v%10+0x30);
    buf[23]=13;
    buf[24]=10;
   }

   /// <summary>
   /// Called only for stack 0, so the whole mapped area is blanked once, when the main stack is
   /// created.
   /// </summary>
   public unsafe void PrepareBuffer()
   {
    for(int l=0;l<allLines;l++)
     PrepareLine(LineAddr(l));
   }

   public unsafe void WriteTime(int line,DateTime time)
   {
    WriteTime(LineAddr(line),time);
   }
   public unsafe void WriteLine(int line,string text)
   {
    WriteLine(LineAddr(line),text);
   }
   public unsafe void FinishLine(int line)
   {
    FinishLine(LineAddr(line));
   }
  }

  /// <summary>
  /// Start stores the tick count; Finish on a ring entry copies the title and stores the
  /// milliseconds elapsed since that start.
  /// </summary>
  public class LoopItem
  {
   public string Title;
   public int Duration;
   public void Start(string title)
   {
    Title=title;
    Duration=Environment.TickCount;
   }
   public void Finish(LoopItem start)
   {
    Title=start.Title;
    Duration=Environment.TickCount-start.Duration;
   }
  }

  /// <summary>
  /// One thread's region: FirstLine holds the name, FirstLine+1 the time the outermost level
  /// opened, and FirstLine+1+level each open title; Loop is the ring of finished sections and
  /// LoopStack the start records by level.
  /// </summary>
  public class Stack
  {
   ByteBuffer Buffer;
   int FirstLine;

   int Lines;

   LoopItem[] Loop;
   int LoopIndex;
   LoopItem[] LoopStack;

   public Stack(string name,IntPtr buffer,int num)
   {
    Loop=new LoopItem[loopLimit];
    for(int l=0;l<Loop.Length;l++)
     Loop[l]=new LoopItem();
    LoopStack=new LoopItem[stackLines];
    for(int l=0;l<LoopStack.Length;l++)
     LoopStack[l]=new LoopItem();

    Buffer.Buffer=buffer;
    if(num==0)
     Buffer.PrepareBuffer();
    FirstLine=DumpFile.FirstLine(num);
    Buffer.WriteLine(FirstLine,name);
   }

   public int Start(string title)
   {
    // At most 19 levels; beyond that it returns 20, which Finish treats as out of range and
    // ignores.
    if(Lines>=stackLines-1)
     return stackLines;

    // The time line is refreshed only when the outermost level opens.
    if(Lines==0)
     Buffer.WriteTime(FirstLine+1,DateTime.Now);
    Lines++;
    LoopStack[Lines].Start(title);
    Buffer.WriteLine(FirstLine+1+Lines,title);
    return Lines;
   }
   public void Finish(int level)
   {
    if(level<=0||level>Lines)
     return;

    // Records only the innermost open entry; finishing an outer level also drops deeper levels
    // from Lines without recording them.
    Loop[LoopIndex].Finish(LoopStack[Lines]);
    LoopIndex=(LoopIndex+1)%Loop.Length;

    Buffer.FinishLine(FirstLine+1+level);
    Lines=level-1;
   }
   /// <summary>
   /// Walks backwards from the newest record over at most count entries (capped at 50), keeping
   /// those lasting at least boundms; unused entries have Duration 0, so they appear only when
   /// boundms &lt;= 0.
   /// </summary>
   public string LoopScan(int count,int boundms)
   {
    count=count.Minv(Loop.Length);
    int index=LoopIndex;
    SM list=SM.New;
    while(count>0)
    {
     index--;
     if(index<0)
      index=Loop.Length-1;
     if(Loop[index].Duration>=boundms)
      list=list.SepLine()+Loop[index].Title-Loop[index].Duration;
     count--;
    }
    return list;
   }

   public string CurrentTitle()
   {
    // Newest finished record: with LoopIndex 0 this reads slot 49.
    return Loop[(LoopIndex+Loop.Length-1)%Loop.Length].Title;
   }

  }

  static int FirstLine(int stack)
  {
   return (stackLines+2)*stack;
  }
  public static void SetStack(Stack stack)
  {
   Current=stack;
  }

  public static int Start(string title)
  {
   if(Current==null)
    return 0;
   if(!Valid)
    return 0;

   return Current.Start(title);
  }
  public static void Finish(int level)
  {
   if(Current==null)
    return;
   if(!Valid)
    return;

   Current.Finish(level);
  }
  public static string LoopScan(int count,int boundms)
  {
   if(Current==null)
    return null;
   if(!Valid)
    return null;

   return Current.LoopScan(count,boundms);
  }

  public static string CurrentTitle()
  {
   if(Current==null)
    return null;
   if(!Valid)
    return null;

   return Current.CurrentTitle();
  }

  /// <summary>
  /// Must succeed before GetStack hands out any stack. On failure Error holds the message and Valid
  /// stays false.
  /// </summary>
  public static bool Init()
  {
   try
   {
    if(!global::System.IO.Directory.Exists(AppWork.SaveFolder))
     _=global::System.IO.Directory.CreateDirectory(AppWork.SaveFolder);
   }
   catch(Exception e)
   {
    Error=e.Message;
    return false;
   }

   MMFile=new MemoryMappedFile(Common.NumberedFile.FreeName(AppWork.SaveFolder+"\\Dump.txt"),(uint)allSize);
   Error=MMFile.Error;
   if(!MMFile.Valid)
    return false;

   Valid=true;
   // The thread calling Init gets stack 0, which also blanks the whole buffer.
   SetStack(GetStack("Main thread"));
   return true;
  }
  public static void Close()
  {
   if(MMFile!=null)
    MMFile.Close();
   Valid=false;
  }

  public static Stack GetStack(string name)
  {
   // Hands out region numbers 0 to 4 in call order; a sixth request gets null.
   if(!Valid||MMFile==null||!MMFile.Valid||Stacks>=stackCount)
    return null;

   Stack stack=new Stack(name,MMFile.Buffer,Stacks);
   Stacks++;
   return stack;
  }

  public static string Error=null;
 }
}
