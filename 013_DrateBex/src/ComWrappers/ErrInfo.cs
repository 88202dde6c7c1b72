/*
 * Holds a wrapped instance's validity together with the name, parameters and outcome of its latest
 * call. The derived constructors shown call ECreate or ECast once to set Valid. Later calls mostly
 * go through Do, which checks Valid, records the call in CanDo and runs it in Try, turning an
 * exception into recorded error state instead of letting it escape. Callers then read LastError,
 * WasError, Result or ErrorReport. ComClose releases the object and marks the wrapper invalid.
 */
using EvveVex;
using System;

namespace DrateBex.ComWrappers {
    //
    // Пошабленный базовый класс оберток для COM/ActiveX.
    //
    public class ErrInfo : IErrInfo {
        /// <summary>
        /// ActionText and ParamsText name the latest call. ErrorText holds the message of the
        /// latest failure and is not cleared by a new call, so read it only when LastError is true.
        /// </summary>
        public string ErrorText;
        public string ActionText;
        public string ParamsText;
        public string TypeName;

        protected bool _Valid;
        /// <summary>
        /// _WasError stays true once any call fails. _LastError is reset at the start of each call,
        /// so it reflects only the latest one.
        /// </summary>
        protected bool _WasError;
        protected bool _LastError;
        protected int _Result;

        public bool TraceCall;
        public bool TraceErrors;

        public ErrInfo(string typename) {
            TypeName = typename;
            TraceCall = false;
            TraceErrors = true;
        }

        public ErrInfo(string typename, IErrInfo from) {
            TypeName = typename;
            TraceCall = false;
            TraceErrors = true;
            _Valid = from.Valid;
        }

        virtual public object ComObject { get { return null; } }

        virtual public Guid ComGuid { get { return Guid.Empty; } }

        public bool Valid { get { return _Valid; } }
        /// <summary>
        /// The setter ignores the assigned value and always clears the flag, so assigning either
        /// true or false resets the sticky error.
        /// </summary>
        public bool WasError { get { return _WasError; } set { _WasError = false; } }
        public bool LastError { get { return _LastError; } }
        public int Result { get { return _Result; } }

        /// <summary>
        /// Once Valid is true, later calls return at once without creating again. On failure
        /// ActionText is "Create instance", so ErrorReport names that step.
        /// </summary>
        protected bool ECreate(Action action) {
            if (_Valid) {
                return true;
            }
            ESetText("Create instance", null);
            _Valid = Try(action);
            return _Valid;
        }

        protected bool ECast(object obj, Action action) {
            if (_Valid) {
                return true;
            }
            // A null object fails without setting any text. ActionText then stays null, and
            // ErrorReport says the instance was not created.
            if (obj == null) {
                return false;
            }
            ESetText("Query interface", null);
            _Valid = Try(action);
            return _Valid;
        }

        /// <summary>
        /// Does nothing on an invalid wrapper. Otherwise it runs the release action and marks the
        /// wrapper invalid even if the action threw, recording that failure as "Close instance".
        /// </summary>
        protected void EClose(Action action) {
            if (!_Valid) {
                return;
            }
            try {
                action();
            } catch (Exception e) {
                ESetText("Close instance", null);
                ESetError(e.Message);
            }
            _Valid = false;
        }

        public bool Do(Action action, string tag = null, string paramstext = null) {
            if (!CanDo(tag, paramstext)) {
                return false;
            }
            return Try(action);
        }

        protected bool CanDo(string actiontext = null, string paramstext = null) {
            if (!_Valid) {
                return false;
            }
            ESetText(actiontext, paramstext);
            return true;
        }

        protected void ESetText(string actiontext, string paramstext = null) {
            _LastError = false;
            ActionText = actiontext;
            ParamsText = paramstext;
            _Result = 0;

            if (TraceCall) {
                Common.Trace.WriteLine($"Call {TypeName}.{ActionText}({ParamsText})") ;
            }
        }

        protected void ESetError(string text, bool trace = true, int result = -1) {
            ErrorText = text;
            _WasError = true;
            _LastError = true;
            _Result = result;

            if (trace) {
                Common.Trace.WriteLine(ErrorReport());
            }
        }

        protected bool Try(Action action) {
            try {
                // The Dump scope, labelled with the call text, encloses only the action. It is
                // disposed before the catch runs.
                using (new Dump($"{TypeName}.{ActionText}({ParamsText})")) {
                    action();
                }
                return true;
            } catch (Exception e) {
                ESetError(e.Message, TraceErrors, e.HResult);
            }
            return false;
        }

        /// <summary>
        /// With result true and a Result other than -1, the decoded HRESULT from Try is appended on
        /// a separate line. A wrapper whose ActionText was never set reports only that its instance
        /// was not created.
        /// </summary>
        public string ErrorReport(bool result = false) {
            if (ActionText == null) {
                return $"{TypeName} instance not created";
            }
            Common.SM result1 = Common.SM.New + $"{TypeName}.{ActionText}({ParamsText}) failed:\n{ErrorText}";
            if (result && Result != -1) {
                result1 = result1.SepLine() + Common.HRESULT_ToString.HRESULT_String(Result);
            }
            return result1;
        }

        public string ResultReport(string result) {
            return $"{TypeName}.{ActionText}({ParamsText}) result:\n{result}";
        }

        public void From(ErrInfo other) {
            ErrorText = other.ErrorText;
            ActionText = other.ActionText;
            ParamsText = other.ParamsText;
            TypeName = other.TypeName;
            _WasError = other.WasError;
            _LastError = other.LastError;
            _Result = other.Result;
            _Valid = false;
        }

        /// <summary>
        /// Returns a detached error record. From overwrites the null TypeName with this wrapper's,
        /// the copy stays invalid, and the new text is set with Result -1. This wrapper itself is
        /// unchanged.
        /// </summary>
        public ErrInfo NewError(string text, bool trace = true) {
            ErrInfo err = new ErrInfo(null);
            err.From(this);
            err.ESetError(text, trace);
            return err;
        }

        /// <summary>
        /// Saves the call record first, because a failing release overwrites ActionText,
        /// ParamsText, ErrorText and Result. Restoring them keeps the report about the last real
        /// call. LastError and WasError are not restored, so a close failure still shows there.
        /// </summary>
        public void ComClose() {
            var at = ActionText;
            var pt = ParamsText;
            var et = ErrorText;
            var re = Result;
            EClose(() => {
                // A stand-in object of this machine is no COM object: it is released by Dispose
                if (System.Runtime.InteropServices.Marshal.IsComObject(ComObject)) System.Runtime.InteropServices.Marshal.ReleaseComObject(ComObject);
                else (ComObject as IDisposable)?.Dispose();
            });
            ActionText = at;
            ParamsText = pt;
            ErrorText = et;
            _Result = re;
        }
    }
}
