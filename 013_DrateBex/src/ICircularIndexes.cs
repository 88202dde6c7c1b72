namespace DrateBex {
  /// <summary>
  /// Slot indexes of a circular buffer shared by one writer and one reader: a free slot is taken
  /// with GetFree and handed on with MarkUsed, a used slot is taken with GetUsed and released with MarkFree.
  /// </summary>
  public interface ICircularIndexes {
    void FreeAll();
    int Limit { get; }
    int UsedCount { get; }
    int FreeCount { get; }
    bool GetFree(out int index, out int remains);
    void MarkUsed();
    bool GetUsed(out int index, out int remains);
    void MarkFree();
  }
}
