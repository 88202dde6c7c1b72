namespace DrateBex {
  /// <summary>
  /// Ring buffer of Limit slots of UnitSize bytes each in unmanaged memory; a writer takes a slot
  /// with GetFree, fills it, then calls MarkUsed, and a reader pairs GetUsed with MarkFree.
  /// </summary>
  public class CircularBuffer:System.IDisposable {
    ///<summary>Определяет какие части буфера заняты или свободны и на каком месте по кругу идет запись и чтение.</summary>
    CircularIndexesLock Indexes; //THREAD SAFE
    ///<summary>Размер одной единицы данных в байтах.</summary>
    public readonly int UnitSize;
    ///<summary>Указатель на сам буфер.</summary>
    protected System.IntPtr Buffer;
    
    public CircularBuffer(int unitsize, int limit) {
      UnitSize= unitsize;
      Indexes= new CircularIndexesLock(limit);
      // The byte size is UnitSize*limit computed as int, so it must fit in int; e.g. 4096-byte
      // units with 1024 slots take 4 MB.
      Buffer= System.Runtime.InteropServices.Marshal.AllocHGlobal(UnitSize*limit);
    }
    public void Dispose() {
      System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
      Buffer= System.IntPtr.Zero;
    }
    System.IntPtr IndexToPtr(int index) {
      // Pointers returned after Dispose are built from a zero base and must not be used.
      return new System.IntPtr(Buffer.ToInt64()+index*UnitSize);
    }
    public int Count { get { return Indexes.UsedCount; } }
    public int Limit { get { return Indexes.Limit; } }
    public void Clear() {
      Indexes.FreeAll();
    }
    /// <summary>
    /// The pointer is set even when false is returned, so check the result before writing through
    /// it.
    /// </summary>
    public bool GetFree(out System.IntPtr buffer, out int remains) {
      int index;
      bool result= Indexes.GetFree(out index, out remains);
      buffer= IndexToPtr(index);
      return result;
    }
    public void MarkUsed() {
      Indexes.MarkUsed();
    }
    public bool GetUsed(out System.IntPtr buffer, out int remains) {
      int index;
      bool result= Indexes.GetUsed(out index, out remains);
      buffer= IndexToPtr(index);
      return result;
    }
    public void MarkFree() {
      Indexes.MarkFree();
    }
  }
}
