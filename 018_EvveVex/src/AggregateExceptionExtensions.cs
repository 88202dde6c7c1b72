using System;

namespace Common
{
    public static class AggregateExceptionExtensions
    {
        /// <summary>
        /// Returns the exception message; for aggregate exceptions, the inner messages line by line.
        /// </summary>
        public static String GetMessage(this Exception e)
        {
            // A null exception yields null rather than an empty message.
            if (e != null)
            {
                AggregateException ae = e as AggregateException;
                if (ae == null)
                    return e.Message;
                SM res = SM.New;
                // Flatten unwraps nested aggregates, so only leaf messages are listed, one per
                // line.
                foreach (Exception subex in ae.Flatten().InnerExceptions)
                    res = res.SepLine() + subex.Message;
                return (String)res;
            }
            return null;
        }
    }
}
