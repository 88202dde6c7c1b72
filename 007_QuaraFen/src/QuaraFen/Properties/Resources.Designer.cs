namespace QuaraFen.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QuaraFen.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AlsoFixed {
            get {
                return ResourceManager.GetString("AlsoFixed", resourceCulture);
            }
        }
        
        internal static string Another {
            get {
                return ResourceManager.GetString("Another", resourceCulture);
            }
        }
        
        internal static string AnyFileNotFound {
            get {
                return ResourceManager.GetString("AnyFileNotFound", resourceCulture);
            }
        }
        
        internal static string AstroBurnNotFound {
            get {
                return ResourceManager.GetString("AstroBurnNotFound", resourceCulture);
            }
        }
        
        internal static string AttrTime {
            get {
                return ResourceManager.GetString("AttrTime", resourceCulture);
            }
        }
        
        internal static string AttrTnum {
            get {
                return ResourceManager.GetString("AttrTnum", resourceCulture);
            }
        }
        
        internal static string AttrVideo {
            get {
                return ResourceManager.GetString("AttrVideo", resourceCulture);
            }
        }
        
        internal static string AudioMPEG {
            get {
                return ResourceManager.GetString("AudioMPEG", resourceCulture);
            }
        }
        
        internal static string CancelBtn {
            get {
                return ResourceManager.GetString("CancelBtn", resourceCulture);
            }
        }
        
        internal static string CanceledDVD {
            get {
                return ResourceManager.GetString("CanceledDVD", resourceCulture);
            }
        }
        
        internal static string CancelingDVD {
            get {
                return ResourceManager.GetString("CancelingDVD", resourceCulture);
            }
        }
        
        internal static string ChangeAttr {
            get {
                return ResourceManager.GetString("ChangeAttr", resourceCulture);
            }
        }
        
        internal static string ClipsMaking {
            get {
                return ResourceManager.GetString("ClipsMaking", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Color {
            get {
                object obj = ResourceManager.GetObject("Color", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ColorFont {
            get {
                object obj = ResourceManager.GetObject("ColorFont", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string CreateDVD {
            get {
                return ResourceManager.GetString("CreateDVD", resourceCulture);
            }
        }
        
        internal static string CreateDVDFailure {
            get {
                return ResourceManager.GetString("CreateDVDFailure", resourceCulture);
            }
        }
        
        internal static string Descript {
            get {
                return ResourceManager.GetString("Descript", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Down {
            get {
                object obj = ResourceManager.GetObject("Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DvdIsoWasBeSaved {
            get {
                return ResourceManager.GetString("DvdIsoWasBeSaved", resourceCulture);
            }
        }
        
        internal static string DvdSaving {
            get {
                return ResourceManager.GetString("DvdSaving", resourceCulture);
            }
        }
        
        internal static string DvdStructWasBeSaved {
            get {
                return ResourceManager.GetString("DvdStructWasBeSaved", resourceCulture);
            }
        }
        
        internal static string EmptyList {
            get {
                return ResourceManager.GetString("EmptyList", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap End {
            get {
                object obj = ResourceManager.GetObject("End", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Events {
            get {
                return ResourceManager.GetString("Events", resourceCulture);
            }
        }
        
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        internal static string FileNotFoundList {
            get {
                return ResourceManager.GetString("FileNotFoundList", resourceCulture);
            }
        }
        
        internal static string Fixed {
            get {
                return ResourceManager.GetString("Fixed", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Font {
            get {
                object obj = ResourceManager.GetObject("Font", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string FoulLoad {
            get {
                return ResourceManager.GetString("FoulLoad", resourceCulture);
            }
        }
        
        internal static string Fouls {
            get {
                return ResourceManager.GetString("Fouls", resourceCulture);
            }
        }
        
        internal static string GameFrom {
            get {
                return ResourceManager.GetString("GameFrom", resourceCulture);
            }
        }
        
        internal static string Goals {
            get {
                return ResourceManager.GetString("Goals", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap GradientLR {
            get {
                object obj = ResourceManager.GetObject("GradientLR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GradientTB {
            get {
                object obj = ResourceManager.GetObject("GradientTB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GradientTLBR {
            get {
                object obj = ResourceManager.GetObject("GradientTLBR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GradientTRBL {
            get {
                object obj = ResourceManager.GetObject("GradientTRBL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Home {
            get {
                object obj = ResourceManager.GetObject("Home", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Images {
            get {
                return ResourceManager.GetString("Images", resourceCulture);
            }
        }
        
        internal static string ImpSaveISO {
            get {
                return ResourceManager.GetString("ImpSaveISO", resourceCulture);
            }
        }
        
        internal static string ImpSaveStructure {
            get {
                return ResourceManager.GetString("ImpSaveStructure", resourceCulture);
            }
        }
        
        internal static string LoadOfClipsList {
            get {
                return ResourceManager.GetString("LoadOfClipsList", resourceCulture);
            }
        }
        
        internal static string MainMenu {
            get {
                return ResourceManager.GetString("MainMenu", resourceCulture);
            }
        }
        
        internal static string MakeClip {
            get {
                return ResourceManager.GetString("MakeClip", resourceCulture);
            }
        }
        
        internal static string MakeClipError {
            get {
                return ResourceManager.GetString("MakeClipError", resourceCulture);
            }
        }
        
        internal static string MakeDVDStructure {
            get {
                return ResourceManager.GetString("MakeDVDStructure", resourceCulture);
            }
        }
        
        internal static string MakeISO {
            get {
                return ResourceManager.GetString("MakeISO", resourceCulture);
            }
        }
        
        internal static string MakeMenuN {
            get {
                return ResourceManager.GetString("MakeMenuN", resourceCulture);
            }
        }
        
        internal static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        internal static string ParamDiskRestoreQw {
            get {
                return ResourceManager.GetString("ParamDiskRestoreQw", resourceCulture);
            }
        }
        
        internal static string ParamRestore {
            get {
                return ResourceManager.GetString("ParamRestore", resourceCulture);
            }
        }
        
        internal static string ParamRestoreQw {
            get {
                return ResourceManager.GetString("ParamRestoreQw", resourceCulture);
            }
        }
        
        internal static string PeriodCnt {
            get {
                return ResourceManager.GetString("PeriodCnt", resourceCulture);
            }
        }
        
        internal static string Periods {
            get {
                return ResourceManager.GetString("Periods", resourceCulture);
            }
        }
        
        internal static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        internal static string SaveOfDVDStructure {
            get {
                return ResourceManager.GetString("SaveOfDVDStructure", resourceCulture);
            }
        }
        
        internal static string SaveOfFileISO {
            get {
                return ResourceManager.GetString("SaveOfFileISO", resourceCulture);
            }
        }
        
        internal static string SelAB {
            get {
                return ResourceManager.GetString("SelAB", resourceCulture);
            }
        }
        
        internal static string SelectImageOfBack {
            get {
                return ResourceManager.GetString("SelectImageOfBack", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Transparent_Background {
            get {
                object obj = ResourceManager.GetObject("Transparent_Background", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Up {
            get {
                object obj = ResourceManager.GetObject("Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string UtilNotFound {
            get {
                return ResourceManager.GetString("UtilNotFound", resourceCulture);
            }
        }
        
        internal static string VideoMPEG2 {
            get {
                return ResourceManager.GetString("VideoMPEG2", resourceCulture);
            }
        }
    }
}
