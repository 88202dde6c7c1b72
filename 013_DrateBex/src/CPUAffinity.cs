/*
 * Keeps a saved core mask and applies only the part the process may use as the process affinity;
 * saved bits for cores outside that part survive updates.
 */
namespace DrateBex {
  public class CPUAffinity {
    ///<summary>Кол-во ядер процессора.</summary>
    public static readonly int CPUCount= System.Environment.ProcessorCount;
    public static readonly long SysMask= System.Diagnostics.Process.GetCurrentProcess().ProcessorAffinity.ToInt64()&CountMask();
    public static readonly long SysFirst= FirstBit(SysMask);

    ///<summary>Маска на все ядра процессора.</summary>
    static long CountMask() {
      // Shifting a long by 64 uses a shift count of 0 in C#, so with 64 or more cores all bits are
      // taken instead.
      if(CPUCount>=64) return -1;
      return (1L<<CPUCount)-1;
    }
    ///<summary>Первый бит в двоичном числе.</summary>
    static long FirstBit(long value) {
      for(long bit= 1; bit!=0; bit<<= 1)
        if((bit&value)!=0) return bit;
      return 0;
    }

    public static long CalculateActual(long stored) {
      long actual= stored&SysMask;
      if(actual!=0) return actual;
      // If no saved core is available, the lowest system core is used; for example, saved 0b1001
      // with system 0b0110 gives 0b0010.
      return SysFirst;
    }
    public static long CalculateStored(long stored, long actual) {
      // Bits inside SysMask come from actual, and bits outside keep their saved value.
      return actual&SysMask|stored&~SysMask;
    }

    static long _Stored= -1;
    ///<summary>Маска ядер для сохранения в AppWork.</summary>
    public static long Stored {
      get { return _Stored; }
      set { _Stored= value; System.Diagnostics.Process.GetCurrentProcess().ProcessorAffinity= (System.IntPtr)Actual; }
    }
    ///<summary>Маска ядер, уже откорректированное для SetAffinity.</summary>
    public static long Actual {
      get { return CalculateActual(_Stored); }
      set { Stored= CalculateStored(_Stored, value); }
    }
  }
}
