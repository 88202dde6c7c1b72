/*
 * Creates its own resource-holder COM object and forwards freeing and callback calls to it through
 * Do.
 */
using System;
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_SLResourceHolder : ErrInfo
    {
        SLTOOLKITLib.SLResourceHolder Com;

        public Com_SLResourceHolder() : base("SLResourceHolder")
        {
            ECreate(() => Com = new SLTOOLKITLib.SLResourceHolder());
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        public void FreeAllResources()
        {
            Do(() => Com.FreeAllResources(), "FreeAllResources");
        }

        public void GetResourceCallBack(Object pSLResourceServerCallBack, out Object ppSLResourceCallBack)
        {
            // Receives the callback object into a local first, because the lambda cannot capture
            // an out parameter. The caller gets null if the call fails or the wrapper is invalid.
            object Result = null;
            Do(() => Com.GetResourceCallBack(pSLResourceServerCallBack, out Result), "GetResourceCallBack");
            ppSLResourceCallBack = Result;
        }

        public void IsYourResourceCallBack(Object pSLResourceCallBack)
        {
            Do(() => Com.IsYourResourceCallBack(pSLResourceCallBack), "IsYourResourceCallBack");
        }

        #endregion

    }
}
