/*
 * Exposes a DorbeDex device to COM clients and forwards its events as strings. DorbeDexInit opens
 * the device on a port and channel and subscribes both event handlers. SetCallback stores the
 * client's sink in CB. Each handler turns an event into one string and passes it to
 * NauDataReceived2 with a tick count, an address and a length. Events that arrive while CB is null
 * are dropped, and RemoveCallback releases the sink.
 */
using System;
using System.Runtime.InteropServices;
using ZenviLix;

namespace SLDorbeDex2
{
    [GuidAttribute("9459B999-1C59-42BA-85A3-21D26A6D5894")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface ISLDorbeDexWrap2
    {
        void DorbeDexInit(string COMPort, int nChannel);
        void SetCallback([MarshalAs(UnmanagedType.IUnknown)] Object pUnkCallback);
        void RemoveCallback();
    }

    [GuidAttribute("C9384206-3C26-4A8C-89AF-2F1B006EFF63")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface ISLDorbeDexCallback2
    {
        void NauDataReceived2(uint nTicks, int nAddress, string strData, int nLength);
    }

    [GuidAttribute("36B4B4D0-2B20-4A06-810C-7B3E1C42711E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SLDorbeDexWrapper2 : ISLDorbeDexWrap2
    {
        /// <summary>
        /// Null until DorbeDexInit runs; the digit handler queries it for per-address state.
        /// </summary>
        DorbeDex NC;
        ISLDorbeDexCallback2 CB = null;

        // Milliseconds since boot, as kernel32 GetTickCount gives them (Mono has no kernel32).
        private static uint GetTickCount() { return (uint)Environment.TickCount; }

        /// <summary>
        /// Length is taken from the raw text, not the prefixed string: "AB" is sent as "Text_AB"
        /// with length 2.
        /// </summary>
        private void NC_NauBeeTextUpdate(int Adress, string Text)
        {
            uint tc = GetTickCount();
            int bl = Text.Length;

            string s = "Text_" + Text;

            if (CB != null) CB.NauDataReceived2(tc, Adress, s, bl);
        }

        /// <summary>
        /// The event carries only addresses, so each value is read back from NC and joined into one
        /// underscore-separated string. The client receives the first address and the address count
        /// rather than the string length.
        /// </summary>
        private void NC_NauBeeDigitDotRelayUpdate(EventType Type, int[] Adresses)
        {
            uint tc = GetTickCount();
            int bl = Adresses.Length;

            string s = "";
            string s1 = "";
            string s2 = "";
            string s3 = "";
            string s4 = "";

            int i; int d; bool dot; bool star; bool relay;

            if (Type == EventType.DigitsEvent)
            {
                for (i = 0; i < bl; i++)
                {
                    NC.GetDigit(Adresses[i], out d, out dot, out star, out relay);

                    // Example with two addresses, digits 3 and 0xF, dot true then false, relay
                    // false then true and no star: the result is "DigitsEvent_3F_!._01_--".
                    if (d != 0xF) s1 += d.ToString(); else s1 += "F";

                    if (dot) s2 += "!"; else s2 += ".";
                    if (relay) s3 += "1"; else s3 += "0";
                    if (star) s4 += "*"; else s4 += "-";
                }

                s = Type.ToString() + "_" + s1 + "_" + s2 + "_" + s3 + "_" + s4;
            }
            else if (Type == EventType.DotsEvent)
            {
                int a1; int a2; 
                for (i = 0; i < bl; i++)
                {
                    NC.GetDot(Adresses[i], out a1, out a2);

                    // Every value is followed by "/", so values 1 and 2 give "1/2/".
                    s1 += a1.ToString(); s1 += "/"; s2 += a2.ToString(); s2 += "/";
                }

                s = Type.ToString() + "_" + s1 + "_" + s2;
            }
            else if (Type == EventType.RelaysEvent)
            {
                int a;
                for (i = 0; i < bl; i++)
                {
                    NC.GetRelay(Adresses[i], out a);

                    s1 += a.ToString(); s1 += "/";
                }

                s = Type.ToString() + "_" + s1;
            }

            // For any other event type s stays empty, so no call is made.
            if ((CB != null) && (s.Length > 0)) CB.NauDataReceived2(tc, Adresses[0], s, bl);
        }

        public void DorbeDexInit(string COMPort, int nChannel)
        {
            // Handlers are attached only after construction, so calling this again creates another
            // DorbeDex and leaves the earlier one still subscribed.
            NC = new DorbeDex(Protocols.NauBeeProtocol, COMPort, (NauBeeChannels)nChannel, true, 255, 24);
            NC.NauBeeDigitDotRelayUpdate += new DorbeDex.NauBeeDataUpdateEventHandler(NC_NauBeeDigitDotRelayUpdate);
            NC.NauBeeTextUpdate += new DorbeDex.NauBeeTextUpdateEventHandler(NC_NauBeeTextUpdate);
        }

        public void SetCallback([MarshalAs(UnmanagedType.IUnknown)] Object pUnkCallback)
        {
            // The cast throws InvalidCastException if the object does not implement
            // ISLDorbeDexCallback2. A second call replaces the earlier callback without releasing
            // it.
            CB = (ISLDorbeDexCallback2)pUnkCallback;
        }

        public void RemoveCallback()
        {
            if (CB != null)
            {
                // Nulling CB afterwards stops the handlers from forwarding and makes a second call
                // do nothing.
                Marshal.ReleaseComObject(CB);
                CB = null;
            }
        }
    }
}
