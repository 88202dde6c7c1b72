/*
 * Stores image frames in a circular buffer where each slot holds the pixel bytes followed directly
 * by an ExInfo trailer. PixelsEx adds the format and trailer handling to Pixels, and
 * PixelsExBuffer moves frames through the slots: PutPixelsIn converts a source into the next free
 * slot and writes its trailer, while GetPixelsOut or GetPixelsReferenceOut reads the oldest used
 * slot. A NaN Ratio marks an empty frame whose pixels are not converted.
 */
using Common;
using System;
using System.Runtime.InteropServices;
using System.Text;
using EvveVex;

namespace DrateBex
{
       public class PixelsEx: Pixels
 {
  public struct ExInfo
  {
   public double Ratio;
   public int ShotNumber;
   public IntPtr Debug;
  }
  static readonly int SizeOfExInfo=Marshal.SizeOf(typeof(ExInfo));

  public Pixels.Format Format;
  public ExInfo Info;

  public PixelsEx(IntPtr ptr,int w,int h,Format format):base(ptr,w,h,format)
  {
   Format=format;
  }
  public PixelsEx(IntPtr ptr,int w,int h,Format format,double ratio):this(ptr,w,h,format)
  {
   Info.Ratio=ratio;
  }
  public PixelsEx(Pixels pixels,Format format):this(pixels.Ptr,pixels.W,pixels.H,format)
  {    
  }
  /// <summary>
  /// Points at the same Ptr as the source and takes its Format and Info.
  /// </summary>
  public PixelsEx(PixelsEx pixels):this(pixels.Ptr,pixels.W,pixels.H,pixels.Format)
  {
   Info=pixels.Info;
  }

  public int PixelsSize()
  {
   return CalcSize(W,H,Format);
  }
  public int BufferExSize()
  {
   return PixelsSize()+SizeOfExInfo;
  }

  IntPtr PtrToEx()
  {
   // The trailer starts right after the pixel bytes.
   return new IntPtr(Ptr.ToInt64()+PixelsSize());
  }

  public void ReadInfoFromPtrEx()
  {
   Info=Marshal.PtrToStructure<ExInfo>(PtrToEx());
  }

  public void WriteInfoToPtrEx()
  {
   Marshal.StructureToPtr(Info,PtrToEx(),false);
  }

  public void SetEmpty()
  {
   Info.Ratio=double.NaN;
  }
  public bool IsEmpty()
  {
   return double.IsNaN(Info.Ratio);
  }
 }

 public class PixelsExBuffer: CircularBuffer
 {
  public PixelsEx PixelsIn;
  public PixelsEx PixelsOut;
  public int Remains;

  /// <summary>
  /// Each slot is pixel size plus ExInfo size; PixelsIn and PixelsOut are reusable views whose Ptr
  /// is moved to the current slot.
  /// </summary>
  public PixelsExBuffer(PixelsEx unit,int limit):base(unit.BufferExSize(),limit)
  {
   PixelsIn=new PixelsEx(unit) {Ptr=Buffer};
   PixelsOut=new PixelsEx(unit) {Ptr=Buffer};
  }

  public bool PutPixelsIn(PixelsEx src)
  {
   // Returns false when no slot is free.
   if(!GetFree(out PixelsIn.Ptr,out var buflen))
    return false;
   // For an empty source the slot's pixel bytes are left as they were; only the trailer is
   // written.
   if(!src.IsEmpty())
    ConvertImage.Instance.Convert(PixelsIn,src);
   PixelsIn.Info=src.Info;
   PixelsIn.WriteInfoToPtrEx();
   MarkUsed();
   return true;
  }
  public bool GetPixelsOut(PixelsEx dest)
  {
   if(!GetUsed(out PixelsOut.Ptr,out Remains))
    return false;
   PixelsOut.ReadInfoFromPtrEx();
   if(!PixelsOut.IsEmpty())
    ConvertImage.Instance.Convert(dest,PixelsOut);
   dest.Info=PixelsOut.Info;
   MarkFree(); 
   return true;
  }

  /// <summary>
  /// No copy: dest is the shared PixelsOut pointing into the slot, set even when false is returned;
  /// the slot stays used until MarkPixelsOutFree, and the next read re-points the same object.
  /// </summary>
  public bool GetPixelsReferenceOut(out PixelsEx dest)
  {
   dest=PixelsOut;
   if(!GetUsed(out PixelsOut.Ptr,out Remains))
    return false;
   PixelsOut.ReadInfoFromPtrEx();
   return true;
  }
  public void MarkPixelsOutFree()
  {
   MarkFree();
  }
 }
}
