/*
 * Wraps the media-info server's COM objects. Com_SLMediaInfo creates the root object through the
 * library's static factory, while the other wrappers take an existing object and cast it to one
 * interface inside ECast. Each interface call runs through Do, and getters return a local set to a
 * default first, so a call that does not assign it yields zero, null, MinValue or the enum's zero
 * value. Methods that return further interfaces hand back raw COM references, which a caller wraps
 * in the matching class here.
 */
using System;
using DrateBex.ComWrappers;
using SLMediaInfoServer;

namespace DalriFen.ComWrappers
{
    public class Com_SLMediaInfo : ErrInfo
    {
        object Com;
        public Com_SLMediaInfo() : base("SlMediaInfo") { ECreate(() => Com = Create()); }
        public override object ComObject { get { return Com; } }

        /// <summary>
        /// Public and static so code can obtain the raw root object without building a wrapper; the
        /// constructor also calls it inside ECreate.
        /// </summary>
        public static object Create()
        {
            return SLMediaInfo.Create();
        }
    }

    public class Com_ISLPrimaryInit : ErrInfo
    {
        ISLPrimaryInit Com;
        public Com_ISLPrimaryInit(object obj) : base("ISLPrimaryInit") { ECast(obj, () => Com = (ISLPrimaryInit)obj); }
        public override object ComObject { get { return Com; } }

        /// <summary>
        /// Only guardEventName goes to Do as context text; lcid is passed to the call alone.
        /// </summary>
        public void PrimaryInit(int lcid, string guardEventName)
        {
            Do(() => Com.PrimaryInit(lcid, guardEventName), "PrimaryInit", guardEventName);
        }
    }

    public class Com_ISLIni : ErrInfo
    {
        ISLIni Com;
        public Com_ISLIni(object obj) : base("ISLIni") { ECast(obj, () => Com = (ISLIni)obj); }
        public override object ComObject { get { return Com; } }

        public DateTime LastWriteTime
        {
            get
            {
                var ret = DateTime.MinValue;
                Do(() => ret = Com.LastWriteTime, "get_LastWriteTime");
                return ret;
            }
        }

        public long Length
        {
            get
            {
                var ret = 0L;
                Do(() => ret = Com.Length, "get_Length");
                return ret;
            }
        }

        public string Name
        {
            get
            {
                var ret = (string)null;
                Do(() => ret = Com.Name, "get_Name");
                return ret;
            }
        }
    }

    public class Com_ISLMediaInfo : ErrInfo
    {
        ISLMediaInfo Com;
        public Com_ISLMediaInfo(object obj) : base("ISLMediaInfo") { ECast(obj, () => Com = (ISLMediaInfo)obj); }
        public override object ComObject { get { return Com; } }

        public int AlphaPresent
        {
            get
            {
                var ret = 0;
                Do(() => ret = Com.AlphaPresent, "get_AlphaPresent");
                return ret;
            }
        }

        public int AudioPresent
        {
            get
            {
                var ret = 0;
                Do(() => ret = Com.AudioPresent, "get_AudioPresent");
                return ret;
            }
        }

        public double DurationSec
        {
            get
            {
                var ret = 0.0;
                Do(() => ret = Com.DurationSec, "get_DurationSec");
                return ret;
            }
        }

        /// <summary>
        /// default(SLMediaType) is the enum's zero value, which is returned when the call does not
        /// assign ret.
        /// </summary>
        public SLMediaType MediaType
        {
            get
            {
                var ret = default(SLMediaType);
                Do(() => ret = Com.MediaType, "get_MediaType");
                return ret;
            }
        }

        public string Name
        {
            get
            {
                var ret = (string)null;
                Do(() => ret = Com.Name, "get_Name");
                return ret;
            }
        }

        public int VideoPresent
        {
            get
            {
                var ret = 0;
                Do(() => ret = Com.VideoPresent, "get_VideoPresent");
                return ret;
            }
        }

        /// <summary>
        /// index is turned into text for Do's context, and GetSatellitesCount supplies the count a
        /// caller iterates against. The result is a raw interface that Com_ISLMediaInfo can wrap.
        /// </summary>
        public ISLMediaInfo GetSatellite(int index)
        {
            var ret = (ISLMediaInfo)null;
            Do(() => ret = Com.GetSatellite(index), "GetSatellite", index.ToString());
            return ret;
        }

        public int GetSatellitesCount()
        {
            var ret = 0;
            Do(() => ret = Com.GetSatellitesCount(), "GetSatellitesCount");
            return ret;
        }

        /// <summary>
        /// The returned ISLIni can be passed to Com_ISLIni to read its name, length and last write
        /// time with error tracking.
        /// </summary>
        public ISLIni GetSLIni()
        {
            var ret = (ISLIni)null;
            Do(() => ret = Com.GetSLIni(), "GetSLIni");
            return ret;
        }
    }

    public class Com_ISLMediaInfoCreator : ErrInfo
    {
        ISLMediaInfoCreator Com;
        public Com_ISLMediaInfoCreator(object obj) : base("ISLMediaInfoCreator") { ECast(obj, () => Com = (ISLMediaInfoCreator)obj); }
        public override object ComObject { get { return Com; } }

        /// <summary>
        /// media is both the call's argument and Do's context text; the returned ISLMediaInfo can
        /// be wrapped in Com_ISLMediaInfo.
        /// </summary>
        public ISLMediaInfo Create(string media)
        {
            var ret = (ISLMediaInfo)null;
            Do(() => ret = Com.Create(media), "Create", media);
            return ret;
        }
    }

}
