namespace DrateBex.ComWrappers
{
    /// <summary>
    /// The error state of an object that wraps calls (ErrInfo in DrateBex); its callers name it in
    /// this namespace.
    /// </summary>
    public interface IErrInfo
    {
        // The object was created and its last call did not fail
        bool Valid { get; }

        // A call failed since the flag was last cleared
        bool WasError { get; set; }

        // The last call failed
        bool LastError { get; }

        // The result code of the last call
        int Result { get; }

        string ErrorReport(bool result = false);

        string ResultReport(string result);
    }
}
