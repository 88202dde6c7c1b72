namespace DrateBex {
  /// <summary>
  /// Only one slot can be taken for writing and one for reading at a time; a second Get before the
  /// matching Mark returns false.
  /// </summary>
  public struct CircularIndexes:ICircularIndexes { 
    int _Limit;
    int _UsedCount; //Количество слотов используемых.
    int _FreeCount; //Количество не используемых.
    int _IndexFree;  //Индекс свободного слота.
    int _IndexUsed;  //Индекс считанного слота.
    bool IsFreeGet; //Текущий свободный слот считан.
    bool IsUsedGet; //Текущий считанный слот считан.

    public CircularIndexes(int limit) {
      _Limit= limit;
      _UsedCount= _IndexFree= _IndexUsed= 0;
      _FreeCount= _Limit; IsFreeGet= IsUsedGet= false;
    }
  
    public void FreeAll() {
      _UsedCount= _IndexFree= _IndexUsed= 0;
      _FreeCount= _Limit; IsFreeGet= IsUsedGet= false;
    }
    public int Limit { get { return _Limit; } }
    public int UsedCount { get { return _UsedCount; } }
    public int FreeCount { get { return _FreeCount; } }

    ///<summary>Получить индекс первого свободного слота. Возвращает true только если index относится к свободному слоту. 
    ///В параметре remains возвращается количество свободных слотов </summary>
    public bool GetFree(out int index, out int remains) { //Не помечает в MarkUsed индекс использованного в основном потоке!!!
      index= _IndexFree;
      // remains already excludes the slot being handed out; e.g. 3 free slots give remains 2.
      remains= _FreeCount-1;
      if(IsFreeGet || _FreeCount==0) return false;
      // The slot leaves the free count now but is counted as used only in MarkUsed, so a reader
      // never sees a slot that is still being filled.
      IsFreeGet= true; _FreeCount--;
      return true;
    }
    ///<summary>Пометить в индексах полученный слот как использованный.</summary>
    public void MarkUsed() { //Не помечает в GetUsed индекс использованного в основном потоке!!!
      // A MarkUsed without a prior successful GetFree does nothing.
      if(!IsFreeGet) return; //Защита от дурака.
      IsFreeGet= false; 
      _UsedCount++;
      // With Limit 4, index 3 wraps to 0.
      _IndexFree= (_IndexFree+1)%Limit; //Индекс смещается по кругу.
    }

    ///<summary>Получить индекс первого использованного слота. Возвращает true только если index относится к использованному слоту. 
    ///В параметре remains возвращается количество использованных слотов </summary>
    public bool GetUsed(out int index, out int remains) {
      index= _IndexUsed;
      remains= _UsedCount-1;
      if(IsUsedGet || _UsedCount==0) return false;
      // The used count drops at GetUsed, but the slot returns to the free count only in MarkFree,
      // so a writer cannot overwrite a slot still being read.
      IsUsedGet= true; _UsedCount--;
      return true;
    }
    ///<summary>Пометить в индексах полученный слот как свободный.</summary>
    public void MarkFree() {
      if(!IsUsedGet) return;
      IsUsedGet= false; 
      _FreeCount++;
      _IndexUsed= (_IndexUsed+1)%Limit;
    }
  }
}
