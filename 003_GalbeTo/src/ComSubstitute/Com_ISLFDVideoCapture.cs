using System;
using DrateBex.ComWrappers;

namespace ComSubstitute
{
    /// <summary> Wrapper of the COM interface ISLFDVideoCapture, with error handling of each call. </summary>
    public class Com_ISLFDVideoCapture: ErrInfo
    {
        /// <summary> The wrapped COM object. </summary>
        private ISLFDVideoCapture Com;

        /// <summary> Constructor. Casts the object to the COM interface or gives error. </summary>
        /// <param name="obj"> The COM object. </param>
        public Com_ISLFDVideoCapture(object obj): base("ComSubstitute.ISLFDVideoCapture")
        {
            // ECast reports the error when obj does not implement the interface, and Com then
            // stays null.
            ECast(obj, () => { Com = (ISLFDVideoCapture)obj; });
        }

        /// <summary> Gets the wrapped COM object. </summary>
        public override object ComObject { get { return Com; } }

        /// <summary> Gets the size of the parameters of an output file. </summary>
        /// <param name="nOutFileIndex"> Index of the output file. </param>
        /// <param name="pnSize">        The size of the parameters in bytes. </param>
        public void GetParamSize(int nOutFileIndex, out int pnSize)
        {
            int size = 0;
            // size stays 0 when the call fails through Do, so the caller gets an empty array and
            // not a wrong length.
            Do(() => { Com.GetParamSize(nOutFileIndex, out size); }, "GetParamSize", (string)null);
            pnSize = size;
        }

        /// <summary> Reads the parameters of an output file into memory. </summary>
        private void GetParams(int nOutFileIndex, int nSize, IntPtr pParam)
        {
            Do(() => { Com.GetParams(nOutFileIndex, nSize, pParam); }, "GetParams", (string)null);
        }

        /// <summary> Writes the parameters of an output file from memory. </summary>
        private void SetParams(int nOutFileIndex, int nSize, IntPtr pParam)
        {
            Do(() => { Com.SetParams(nOutFileIndex, nSize, pParam); }, "SetParams", (string)null);
        }

        /// <summary> Gets the parameters of an output file as bytes. </summary>
        /// <param name="nOutFileIndex"> Index of the output file. </param>
        /// <param name="pParam">        The parameters. </param>
        public unsafe void GetParams(int nOutFileIndex, out byte[] pParam)
        {
            int size;
            GetParamSize(nOutFileIndex, out size);
            var bytes = new byte[size];
            // A zero size skips the native call, because a fixed pointer to an empty array is
            // null.
            if(size > 0)
            {
                // The array stays pinned only inside the fixed block, so the native call must not
                // keep the pointer after it returns.
                fixed(byte* ptr = bytes) { GetParams(nOutFileIndex, size, new IntPtr(ptr)); }
            }
            pParam = bytes;
        }

        /// <summary> Sets the parameters of an output file from bytes. </summary>
        /// <param name="nOutFileIndex"> Index of the output file. </param>
        /// <param name="pParam">        The parameters. </param>
        public unsafe void SetParams(int nOutFileIndex, byte[] pParam)
        {
            // pParam must not be null, because Length is read from it. An empty array passes a
            // null pointer with size 0.
            fixed(byte* ptr = pParam) { SetParams(nOutFileIndex, pParam.Length, new IntPtr(ptr)); }
        }
    }
}
