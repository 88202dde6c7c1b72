/*
 * Reads a log file into LogMessage records. The byte marker 1,2,3 begins each message and 1,2,2,3
 * inside a message stands for a literal 1,2,3; the constructor finds the markers, collapses these
 * escapes in place and passes each message's byte range to AddMessage. AddMessage decrypts the
 * range as UTF-16 characters and unpacks a time, a number and four length-prefixed strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;

namespace DrateBex
{
       public class ReadLog
 {
  public static List<LogMessage> Read(string name)
  {
   return new ReadLog(name).Messages;
  }

  List<LogMessage> Messages;

  ReadLog(string name)
  {
   Messages=new List<LogMessage>();
   Buffer=File.ReadAllBytes(name);
   // Stays -1 until the first marker, so bytes before it are ignored.
   int start=-1;
   var length=Buffer.Length;
   int finish=0;
   int cont=0;
   int dest=0;
   bool atEnd=false;

   while(finish<length)
   {
    byte b=Buffer[finish];
    finish++;

    switch(b)
    {
    case Byte1: // start
     cont=1;
     break;
    case Byte2: // finish
     // cont tracks the marker so far: 1 after Byte1, 2 after 1,2, and 3 after 1,2 followed by more
     // 2s; any other byte resets it.
     cont=cont==1?2:cont>1?3:0;
     break;
    case Byte3: // continue
     if(cont==2) // start
     {
      // The previous message ends just before the three marker bytes.
      if(start>0)
       AddMessage(start,finish-3);
      start=finish;
      cont=0;
      continue;
     }
     if(cont>2) // continue
     {
      // From the first escape on, bytes are copied back onto the buffer at dest, one place earlier
      // per escape removed, until a new start marker or the end of the data.
      dest=finish-2;
      cont=0;
      for(;;)
      {
       Buffer[dest]=b;
       dest++;
       if(finish>=length)
       {
        atEnd=true;
        break;
       }

       b=Buffer[finish];
       finish++;

       switch(b)
       {
       case Byte1: // start
        cont=1;
        continue;
       case Byte2: // finish
        cont=cont==1?2:cont>1?3:0;
        continue;
       case Byte3: // continue
        break;
       default:
        cont=0;
        continue;
       }

       if(cont==2) // start
       {
        // dest-2 leaves out the 1,2 already copied.
        if(start>0)
         AddMessage(start,dest-2);
        start=finish;
        cont=0;
        break;
       }
       if(cont==3)
        dest--; // remove 'Byte3'
       cont=0;
      }
     }
     else
      cont=0;
     break;
    default:
     cont=0;
     break;
    }
   }

   if(!atEnd)
    dest=length;

   if(start>0)
    AddMessage(start,dest);
  }

  void AddMessage(int start,int finish)
  {
   // Two bytes per char; 14 chars is the 4-char time, 2-char number and four 2-char string
   // lengths, so anything shorter cannot hold a record.
   int length=(finish-start)/2;
   if(length<MinCharLength)
    return;

   char[] chars=new char[length];
   global::System.Buffer.BlockCopy(Buffer,start,chars,0,length*2); // 2 bytes per char
   DumbCrypt.Decrypt(chars,0,chars.Length,0);
   LogMessage message=new LogMessage();
   // The time is a UTC file time in chars 0-3, Number an int in chars 4-5, and the strings start
   // at char 6.
   message.Time=DateTime.FromFileTimeUtc(GetLong(chars,0));
   message.Number=GetInt(chars,4);
   int index=6;
   message.Type=GetString(chars,ref index);
   message.Owner=GetString(chars,ref index);
   message.Source=GetString(chars,ref index);
   message.Message=GetString(chars,ref index);

   Messages.Add(message);
  }

  int GetInt(char[] chars,int offset)
  {
   // Two 16-bit chars, low one first: 0x0005 then 0x0001 gives 0x10005.
   return chars[offset]+(chars[offset+1]<<16);
  }

  long GetLong(char[] chars,int offset)
  {
   // The uint cast stops the low half from sign-extending.
   return (long)(uint)GetInt(chars,offset)+((long)GetInt(chars,offset+2)<<32);
  }

  string GetString(char[] chars,ref int index)
  {
   int length=chars.Length;
   // Null when fewer than two chars remain for the length; the length is then clamped to what is
   // left.
   if(index>length-2)
    return null;

   int strlength=GetInt(chars,index).Minv(length-index-2);
   string result=new string(chars,index+2,strlength);
   index+=strlength+2;
   return result;
  }

  const byte Byte1=1;
  const byte Byte2=2;
  const byte Byte3=3;

  const int MaxType=100;
  const int MaxOwner=100;
  const int MaxSource=1000;
  const int MaxMessage=4000;
  const int MinCharLength=14;

  byte[] Buffer;

  public static List<string> GetFiles(string folder,DateTime date)
  {
   List<string> result=new List<string>();
   try
   {
    // Matches names starting with the day as yyyy_MM_dd and ending in .SLLog; any error gives an
    // empty list.
    result.AddRange(Directory.GetFiles(folder,date.ToString("yyyy_MM_dd")+"*.SLLog"));
   }
   catch
   {
   }
   return result;
  }
  public static List<string> GetFiles(string folder,DateTime start,DateTime finish)
  {
   List<string> result=new List<string>();
   // Both ends move to one and two minutes past midnight, so every day from start to finish
   // inclusive is visited: days D to D+1 give D and D+1.
   start=start.Date.AddMinutes(1);
   finish=finish.Date.AddMinutes(2);
   while(start<finish)
   {
    result.AddRange(GetFiles(folder,start));
    start=start.AddDays(1);
   }
   return result;
  }
 }
}
