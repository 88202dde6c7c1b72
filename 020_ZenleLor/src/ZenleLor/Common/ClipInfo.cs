/*
 * Pairs one clip's files in the editing material folder (the "pl" side) with its copy in the
 * resource pool (the "arc" side), both keyed by one numeric id. An Add method accepts its side
 * only while the id is unset (-1) or equal to the id already held. On acceptance it records the
 * name, the folder and a finfo for each file that Service.GetFiles returns. Any file reporting
 * size -1 rolls that side back and makes the call return false. The mode property then compares
 * the two sides, and ToString gives the upper-cased name for the id.
 */
using System;
using System.IO;

namespace ZenleLor.Common
{
    /// <summary>
    /// 剪辑素材信息(判断是修改/新建/删除)
    /// </summary>
    public class ClipInfo
    {
        /// <summary>
        /// Shared by both sides: -1 until the first accepted Add call fixes it, after which calls
        /// carrying a different id are refused and change nothing.
        /// </summary>
        private long m_id;
        /// <summary>
        /// Recomputed at the end of every Add call, accepted or not, so ToString always reflects
        /// the current m_id.
        /// </summary>
        private string m_ids;
        /// <summary>
        /// An empty name marks a side as absent; mode relies on this, and a rollback clears the
        /// name together with the file array.
        /// </summary>
        private string m_nameinarc, m_pathinarc;
        private long m_sizeinarc;
        private DateTime m_tcinarc;
        private string m_nameinpl, m_pathinpl;
        private long m_sizeinpl;
        private DateTime m_tcinpl;
        private string m_dst;
        //参照文件夹各文件(编辑素材)
        private finfo[] m_filespl = null;
        //参照文件夹各文件(资源池)
        private finfo[] m_filesarc = null;

        /// <summary>
        /// Starts with no side set, so mode reports 'N' until an Add call succeeds.
        /// </summary>
        public ClipInfo()
        {
            m_id = -1;
            m_ids = "";
            m_nameinarc = m_nameinpl = m_pathinarc = m_pathinpl = m_dst = string.Empty;
            m_sizeinarc = m_sizeinpl = -1L;
            m_tcinarc = m_tcinpl = DateTime.MinValue;
        }

        /// <summary>
        /// 编辑素材中的文件信息
        /// </summary>
        public bool AddInfoPL(string PathInPL)
        {
            var b = false;
            long _last;
            var _id = Service.Fname2Id(PathInPL);
            if (m_id == -1L || m_id == _id)
            {
                b = true;
                // Kept so that a rollback restores the id held before this call, which is -1 when
                // this was the first side.
                _last = m_id;
                m_id = _id;
                m_nameinpl = Path.GetFileName(PathInPL);
                // Trailing backslashes and spaces are trimmed so FileInPL joins the folder and
                // name with a single separator.
                m_pathinpl = Path.GetDirectoryName(PathInPL).TrimEnd('\\',' ');
                var _fileArr = Service.GetFiles(PathInPL);
                m_filespl = new finfo[_fileArr.Length];
                b = true;
                for (int i = 0; i < _fileArr.Length; i++)
                {
                    m_filespl[i] = new finfo(_fileArr[i]);
                    // Only the file whose extension matches PathInPL supplies size and creation
                    // time. If several match, the last one wins; if none match, the earlier values
                    // remain.
                    if (m_filespl[i].FileExtension == Service.GetExtension(PathInPL))
                    {
                        m_sizeinpl = m_filespl[i].FileSize;
                        m_tcinpl = m_filespl[i].FileCreationTime;
                    }
                    // A size of -1 aborts the whole side: the loop stops, fields return to their
                    // constructor values, and mode then treats this side as absent.
                    if (m_filespl[i].FileSize == -1L)
                    {
                        m_id = _last;
                        m_nameinpl = m_pathinpl = string.Empty;
                        m_sizeinpl = -1L;
                        m_tcinpl = DateTime.MinValue;
                        m_filespl = null;
                        b = false;
                        break;
                    }
                }
            }
            m_ids = Service.Id2Fname(m_id).ToUpper();
            return b;
        }

        /// <summary>
        /// 资源池中的文件信息
        /// </summary>
        public bool AddInfoArc(long id,string ext,string dst)
        {
            var b = false;
            if (m_id == -1L || m_id == id)
            {
                long _last;
                var _setting = new ProgSettings();
                b = true;
                _last = m_id;
                // The pool folder is arcdir, then "video" or "audio" chosen by Service.IsVideo,
                // then two subfolders named after the first and second characters of the name. For
                // example, arcdir "X:\pool\" and a video name "AB01.ext" give "X:\pool\video\A\B".
                m_id = id;
                //编号
                m_nameinarc = Service.Id2Fname(id) + ext;
                //资源池路径
                m_pathinarc = _setting.arcdir.TrimEnd('\\', ' ') + 
                    (Service.IsVideo(m_nameinarc + ext) ? "\\video\\" : "\\audio\\") + 
                    (m_nameinarc.Substring(0, 1)) + "\\" + m_nameinarc.Substring(1, 1);
                m_dst = dst;
                var _fileArr = Service.GetFiles(m_pathinarc + "\\" + m_nameinarc);
                m_filesarc = new finfo[_fileArr.Length];
                b = true;
                // Size and time selection and the -1 rollback work as in AddInfoPL, here matched
                // against the extension of m_nameinarc.
                for (int i = 0; i < _fileArr.Length; i++)
                {
                    m_filesarc[i] = new finfo(_fileArr[i]);
                    if (m_filesarc[i].FileExtension == Service.GetExtension(m_nameinarc))
                    {
                        m_sizeinarc = m_filesarc[i].FileSize;
                        m_tcinarc = m_filesarc[i].FileCreationTime;
                    }
                    if (m_filesarc[i].FileSize == -1L)
                    {
                        m_id = _last;
                        m_nameinarc = m_pathinarc = string.Empty;
                        m_sizeinarc = -1L;
                        m_tcinarc = DateTime.MinValue;
                        m_filesarc = null;
                        b = false;
                        break;
                    }
                }
            }
            m_ids = Service.Id2Fname(m_id).ToUpper();
            return b;
        }

        /// <summary>
        /// 资源池中的文件信息
        /// </summary>
        /// <param name="fn"></param>
        public bool AddInfoArc(string fn,string dst)
        {
            var b = false;
            long _last;
            // After the two assignments below, m_nameinarc holds fn's file name and m_pathinarc
            // its directory. The directory is used as given, whereas the other overload derives it
            // from the id.
            var _nameinarc = Path.GetDirectoryName(fn);
            var _pathinarc = Path.GetFileName(fn);
            var _id = Service.Fname2Id(fn);
            if (m_id == -1L || m_id == _id)
            {
                b = true;
                _last = m_id;
                m_id = _id;
                m_nameinarc = _pathinarc;
                m_pathinarc = _nameinarc;
                m_dst = dst;
                var _fileArr = Service.GetFiles(m_pathinarc + "\\" + m_nameinarc);
                m_filesarc = new finfo[_fileArr.Length];
                b = true;
                for (int i = 0; i < _fileArr.Length; i++)
                {
                    m_filesarc[i] = new finfo(_fileArr[i]);
                    if (m_filesarc[i].FileExtension == Service.GetExtension(m_nameinarc))
                    {
                        m_sizeinarc = m_filesarc[i].FileSize;
                        m_tcinarc = m_filesarc[i].FileCreationTime;
                    }
                    if (m_filesarc[i].FileSize == -1L)
                    {
                        m_id = _last;
                        m_nameinarc = m_pathinarc = string.Empty;
                        m_sizeinarc = -1L;
                        m_tcinarc = DateTime.MinValue;
                        m_filesarc = null;
                        b = false;
                        break;
                    }
                }
            }
            m_ids = Service.Id2Fname(m_id).ToUpper();
            return b;
        }

        /// <summary>
        /// Returns 'D' when only the pl side is set, 'C' when only the arc side is set, and 'N' or
        /// 'R' when both are set.
        /// </summary>
        public char mode
        {
            get
            {
                var _mode = 'N';
                // The default 'N' survives only if neither side is set, or if both sides have the
                // same number of files and every pair agrees in size and creation time.
                if (string.IsNullOrEmpty(m_nameinarc) && !string.IsNullOrEmpty(m_nameinpl))
                {
                    _mode = 'D';
                }
                else if (!string.IsNullOrEmpty(m_nameinarc) && string.IsNullOrEmpty(m_nameinpl))
                {
                    _mode = 'C';
                }
                else if (string.IsNullOrEmpty(m_nameinarc) && string.IsNullOrEmpty(m_nameinpl))
                {
                    _mode = 'N';
                }
                else if (m_filespl.Length == m_filesarc.Length)
                {
                    for (int i = 0; i < m_filespl.Length; i++)
                    {
                        var _gotindex = -1;
                        // Each pl file is paired with the first arc file of the same extension.
                        // For example, pl {.mxf 100, .xml 5} against arc {.mxf 100, .xml 6} fails
                        // on the .xml pair, giving 'R'.
                        for (int j = 0; j < m_filesarc.Length; j++)
                        {
                            if (m_filespl[i].FileExtension == m_filesarc[j].FileExtension)
                            {
                                _gotindex = j;
                                break;
                            }
                        }
                        if (_gotindex != -1)
                        {
                            if (m_filespl[i].FileSize == m_filesarc[_gotindex].FileSize &&
                                m_filespl[i].FileCreationTime == m_filesarc[_gotindex].FileCreationTime)
                                continue;
                            _mode = 'R';
                            break;
                        }
                        // No arc file has this extension; the loop continues, but later iterations
                        // can only set 'R' again, so the result stays 'R'.
                        _mode = 'R';
                    }
                }
                else
                {
                    _mode = 'R';
                }
                return _mode;
            }
        }

        /// <summary>
        /// Both parts are empty while the arc side is absent, so the combined path is empty too.
        /// </summary>
        public string FileInArc
        {
            get { return Path.Combine(m_pathinarc, m_nameinarc); }
        }

        public string FileInPL
        {
            get { return Path.Combine(m_pathinpl, m_nameinpl); }
        }

        /// <summary>
        /// 目标地
        /// </summary>
        public string Destination
        {
            get { return m_dst; }
        }

        /// <summary>
        /// Returns the cached upper-case name rather than recomputing it from m_id.
        /// </summary>
        public override string ToString()
        {
            return m_ids;
        }
    }
}
