namespace DrateBex {
  /// <summary>
  /// This is a struct holding a private copy of CircularIndexes; it must stay in one field and
  /// never be copied, or the copies would keep separate counters under a shared lock object.
  /// </summary>
  public struct CircularIndexesLock:ICircularIndexes {
    CircularIndexes Indexes;
    object Lock; //Блокировка доступа всех потоков к Indexes.
    
    public CircularIndexesLock(int limit) {
      Indexes= new CircularIndexes(limit); Lock= new object();
    }
  
    public void FreeAll() { 
      lock(Lock) Indexes.FreeAll();
    }
    public int Limit { 
      get { return Indexes.Limit; } 
    }
    /// <summary>
    /// The count reads are not locked, so they may be stale by the time the caller acts on them.
    /// </summary>
    public int UsedCount { 
      get { return Indexes.UsedCount; } 
    }
    public int FreeCount { 
      get { return Indexes.FreeCount; } 
    }

    public bool GetFree(out int index, out int remains) { //Не помечает в MarkUsed индекс использованного в основном потоке!!!
      // Every change to the index state goes through this one lock so that writer and reader
      // threads can share it.
      lock(Lock) return Indexes.GetFree(out index, out remains);
    }
    public void MarkUsed() { //Не помечает в GetUsed индекс использованного в основном потоке!!!
      lock(Lock) Indexes.MarkUsed();
    }

    public bool GetUsed(out int index, out int remains) {
      lock(Lock) return Indexes.GetUsed(out index, out remains);
    }
    public void MarkFree() {
      lock(Lock) Indexes.MarkFree();
    }
  }
}
