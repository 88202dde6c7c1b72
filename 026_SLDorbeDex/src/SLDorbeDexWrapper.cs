/*
 * Exposes a COM class that opens a DorbeDex device on a serial port and channel, and forwards its
 * update events to a client-supplied COM callback as flat strings. The client calls DorbeDexInit
 * first. It creates the DorbeDex instance in NC and subscribes the two private handlers, and
 * SetCallback then stores the client's sink in CB. Each handler stamps the event with a tick
 * count, builds a string prefixed by the event kind, and calls NauDataReceived only while CB is
 * set. RemoveCallback releases the sink's wrapper and clears CB.
 */
using System;
using System.Runtime.InteropServices;
using ZenviLix;

namespace SLDorbeDex
{
    // Интерфейс обратного вызова
    [ComVisible(true)]
    [Guid("E3A8E447-D9EA-4259-91D2-99B78DFEA384")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLDorbeDexCallback
    {
        // Вызывается при получении ответа устройства
        void NauDataReceived(uint nTicks, int nAddress, string strData, int nLength);
    }

    // Интерфейс для обмена с создающим объектом COM
    [ComVisible(true)]
    [Guid("C77DB1FF-D74D-4FCC-8FA2-19706F616788")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLDorbeDexWrap
    {
        // Инициализация класса
        void DorbeDexInit(string COMPort, int nChannel);
        void SetCallback([MarshalAs(UnmanagedType.IUnknown)] object pUnkCallback);
        void RemoveCallback();
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("FA06D433-7EF1-4A06-A2AE-524D0916A458")]
    public class SLDorbeDexWrapper : ISLDorbeDexWrap
    {
        /// <summary>
        /// Created by DorbeDexInit; the digit, dot and relay handler reads each address's state
        /// back from it.
        /// </summary>
        private DorbeDex NC;
        /// <summary>
        /// Client sink, null until SetCallback; both handlers check it before calling out.
        /// </summary>
        private ISLDorbeDexCallback CB;

        // Milliseconds since boot, as kernel32 GetTickCount gives them (Mono has no kernel32).
        private static uint GetTickCount() { return (uint)Environment.TickCount; }

        // Функция обратного вызова для текста
        private void NC_NauBeeTextUpdate(int Adress, string Text)
        {
            // The uint cast in GetTickCount maps Environment.TickCount's negative values after
            // wraparound into the unsigned range the callback takes.
            uint dwTime = GetTickCount();
            // The reported length counts only the device text, not the five-character prefix, so
            // "AB" reaches the callback as "Text_AB" with length 2.
            int Length = Text.Length;
            string strData = "Text_" + Text;

            if (CB != null)
            {
                CB.NauDataReceived(dwTime, Adress, strData, Length);
            }
        }

        // Функция обратного вызова
        private void NC_NauBeeDigitDotRelayUpdate(EventType Type, int[] Adresses)
        {
            uint dwTime = GetTickCount();
            // The callback receives this address count as its length, while the address it
            // receives is only the first one in the array.
            int Length = Adresses.Length;
            string strData = "";
            string strDataDigit = "";
            string strDataDot = "";
            string strDataStar = "";
            string strDataRelay = "";
            // Only Digit, Dot and Relay build a string; any other event type leaves strData empty,
            // and the callback is skipped.
            if (Type == EventType.Digit)
            {
                for (int i = 0; i < Length; i++)
                {
                    int Digit = 0;
                    bool Dot = false, Star = false, Relay = false;
                    NC.GetDigit(Adresses[i], ref Digit, ref Dot, ref Star, ref Relay);

                    if (Digit != 0x0F)
                    {
                        strDataDigit += Digit.ToString(); //Value of digital display
                    }
                    else
                    {
                        strDataDigit += "F";
                    }

                    if (Dot) //Dot denotes "!"
                    {
                        strDataDot += "!";
                    }
                    else
                    {
                        strDataDot += ".";
                    }

                    if (Relay)
                    {
                        strDataRelay += "1";
                    }
                    else
                    {
                        strDataRelay += "0";
                    }

                    if (Star)
                    {
                        strDataStar += "*";
                    }
                    else
                    {
                        strDataStar += "-";
                    }
                }

                // The field order is digit, dot, relay, star, one character per address in each
                // field. For example, three digits 1, 0x0F and 7 with only the middle dot set give
                // "Digit_1F7_.!._000_---".
                strData = Type.ToString() + "_" + strDataDigit + "_" + strDataDot
                    + "_" + strDataRelay + "_" + strDataStar;
            }
            else if (Type == EventType.Dot)
            {
                for (int i = 0; i < Length; i++)
                {
                    int DotColor = 0;
                    int DotSpeed = 0;
                    NC.GetDot(Adresses[i], ref DotColor, ref DotSpeed);

                    // Every value is followed by a slash, so two addresses with colors 3 and 5 and
                    // speeds 1 and 2 give "Dot_3/5/_1/2/".
                    strDataDigit += DotColor.ToString(); strDataDigit += "/";
                    strDataDot += DotSpeed.ToString(); strDataDot += "/";
                }

                strData = Type.ToString() + "_" + strDataDigit + "_" + strDataDot;
            }
            else if (Type == EventType.Relay)
            {
                for (int i = 0; i < Length; i++)
                {
                    int RelayCode = 0;
                    NC.GetRelay(Adresses[i], ref RelayCode);

                    strDataDigit += RelayCode.ToString(); strDataDigit += "/"; //Code of integrated relays
                }

                // One code per address, each ending in a slash, so a single address with code 4
                // gives "Relay_4/".
                strData = Type.ToString() + "_" + strDataDigit;
            }

            // The length test fails only when the event type matched none of the three branches.
            if (CB != null && strData.Length > 0)
            {
                CB.NauDataReceived(dwTime, Adresses[0], strData, Length);
            }
        }

        public void DorbeDexInit(string COMPort, int nChannel)
        {
            // The channel integer is cast straight to NauBeeChannels. NC is assigned before the
            // handlers are attached because the digit, dot and relay handler queries NC for each
            // address.
            NC = new DorbeDex(COMPort, (NauBeeChannels)nChannel, true, 255, 24);
            NC.NauBeeDigitDotRelayUpdate += new DorbeDex.NauBeeDataUpdateEventHandler(NC_NauBeeDigitDotRelayUpdate);
            NC.NauBeeTextUpdate += new DorbeDex.NauBeeTextUpdateEventHandler(NC_NauBeeTextUpdate);
        }

        public void SetCallback([MarshalAs(UnmanagedType.IUnknown)] object pUnkCallback)
        {
            // The cast queries the object for ISLDorbeDexCallback and throws InvalidCastException if
            // it lacks it. Passing null clears the callback without releasing the old one.
            CB = (ISLDorbeDexCallback)pUnkCallback;
        }

        public void RemoveCallback()
        {
            if (CB != null)
            {
                // Drops the wrapper's reference to the client sink; clearing CB afterwards stops
                // the handlers from calling into the released object.
                Marshal.ReleaseComObject(CB);
                CB = null;
            }
        }
    }
}
