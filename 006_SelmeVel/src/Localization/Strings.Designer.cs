namespace SelmeVel.Localization {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelmeVel.Localization.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Btn_Cancel {
            get {
                return ResourceManager.GetString("Btn_Cancel", resourceCulture);
            }
        }
        
        public static string Btn_Close {
            get {
                return ResourceManager.GetString("Btn_Close", resourceCulture);
            }
        }
        
        public static string Btn_Ok {
            get {
                return ResourceManager.GetString("Btn_Ok", resourceCulture);
            }
        }
        
        public static string Btn_Start {
            get {
                return ResourceManager.GetString("Btn_Start", resourceCulture);
            }
        }
        
        public static string Btn_Stop {
            get {
                return ResourceManager.GetString("Btn_Stop", resourceCulture);
            }
        }
        
        public static string CheckBox_RemoveSms {
            get {
                return ResourceManager.GetString("CheckBox_RemoveSms", resourceCulture);
            }
        }
        
        public static string CtxMenu_Close {
            get {
                return ResourceManager.GetString("CtxMenu_Close", resourceCulture);
            }
        }
        
        public static string CtxMenu_Hide {
            get {
                return ResourceManager.GetString("CtxMenu_Hide", resourceCulture);
            }
        }
        
        public static string CtxMenu_Show {
            get {
                return ResourceManager.GetString("CtxMenu_Show", resourceCulture);
            }
        }
        
        public static string Filter_GMProj {
            get {
                return ResourceManager.GetString("Filter_GMProj", resourceCulture);
            }
        }
        
        public static string Label_ComPort {
            get {
                return ResourceManager.GetString("Label_ComPort", resourceCulture);
            }
        }
        
        public static string Label_Language {
            get {
                return ResourceManager.GetString("Label_Language", resourceCulture);
            }
        }
        
        public static string Label_LogFileFolder {
            get {
                return ResourceManager.GetString("Label_LogFileFolder", resourceCulture);
            }
        }
        
        public static string Label_PhoneNumber {
            get {
                return ResourceManager.GetString("Label_PhoneNumber", resourceCulture);
            }
        }
        
        public static string Label_Seconds {
            get {
                return ResourceManager.GetString("Label_Seconds", resourceCulture);
            }
        }
        
        public static string Label_ShowLastNMessage {
            get {
                return ResourceManager.GetString("Label_ShowLastNMessage", resourceCulture);
            }
        }
        
        public static string Label_SmsFilesFolder {
            get {
                return ResourceManager.GetString("Label_SmsFilesFolder", resourceCulture);
            }
        }
        
        public static string Label_SmsTimeout {
            get {
                return ResourceManager.GetString("Label_SmsTimeout", resourceCulture);
            }
        }
        
        public static string Menu_About {
            get {
                return ResourceManager.GetString("Menu_About", resourceCulture);
            }
        }
        
        public static string Menu_Exit {
            get {
                return ResourceManager.GetString("Menu_Exit", resourceCulture);
            }
        }
        
        public static string Menu_File {
            get {
                return ResourceManager.GetString("Menu_File", resourceCulture);
            }
        }
        
        public static string Menu_Help {
            get {
                return ResourceManager.GetString("Menu_Help", resourceCulture);
            }
        }
        
        public static string Menu_New {
            get {
                return ResourceManager.GetString("Menu_New", resourceCulture);
            }
        }
        
        public static string Menu_Open {
            get {
                return ResourceManager.GetString("Menu_Open", resourceCulture);
            }
        }
        
        public static string Menu_ProgramSettings {
            get {
                return ResourceManager.GetString("Menu_ProgramSettings", resourceCulture);
            }
        }
        
        public static string Menu_ProjectSettings {
            get {
                return ResourceManager.GetString("Menu_ProjectSettings", resourceCulture);
            }
        }
        
        public static string Menu_Save {
            get {
                return ResourceManager.GetString("Menu_Save", resourceCulture);
            }
        }
        
        public static string Menu_SaveAs {
            get {
                return ResourceManager.GetString("Menu_SaveAs", resourceCulture);
            }
        }
        
        public static string Menu_Settings {
            get {
                return ResourceManager.GetString("Menu_Settings", resourceCulture);
            }
        }
        
        public static string Message_Err_ConfigFileLoad {
            get {
                return ResourceManager.GetString("Message_Err_ConfigFileLoad", resourceCulture);
            }
        }
        
        public static string Message_Err_NoRegistration {
            get {
                return ResourceManager.GetString("Message_Err_NoRegistration", resourceCulture);
            }
        }
        
        public static string Message_Qst_Started {
            get {
                return ResourceManager.GetString("Message_Qst_Started", resourceCulture);
            }
        }
        
        public static string Message_Qst_UnsavedConfig {
            get {
                return ResourceManager.GetString("Message_Qst_UnsavedConfig", resourceCulture);
            }
        }
        
        public static string ProgramDescription {
            get {
                return ResourceManager.GetString("ProgramDescription", resourceCulture);
            }
        }
        
        public static string Title_Main {
            get {
                return ResourceManager.GetString("Title_Main", resourceCulture);
            }
        }
        
        public static string Title_ProgramSettings {
            get {
                return ResourceManager.GetString("Title_ProgramSettings", resourceCulture);
            }
        }
        
        public static string Title_ProjectSettings {
            get {
                return ResourceManager.GetString("Title_ProjectSettings", resourceCulture);
            }
        }
        
        public static string Title_SingleSmsMonitoringModel {
            get {
                return ResourceManager.GetString("Title_SingleSmsMonitoringModel", resourceCulture);
            }
        }
        
        public static string Validation_Err_ComPortBaudRate_WrongNumber {
            get {
                return ResourceManager.GetString("Validation_Err_ComPortBaudRate_WrongNumber", resourceCulture);
            }
        }
        
        public static string Validation_Err_ComPortName_Empty {
            get {
                return ResourceManager.GetString("Validation_Err_ComPortName_Empty", resourceCulture);
            }
        }
        
        public static string Validation_Err_ComPortName_Equals {
            get {
                return ResourceManager.GetString("Validation_Err_ComPortName_Equals", resourceCulture);
            }
        }
        
        public static string Validation_Err_LogFileFolder_Empty {
            get {
                return ResourceManager.GetString("Validation_Err_LogFileFolder_Empty", resourceCulture);
            }
        }
        
        public static string Validation_Err_PhoneNumber_Empty {
            get {
                return ResourceManager.GetString("Validation_Err_PhoneNumber_Empty", resourceCulture);
            }
        }
        
        public static string Validation_Err_PhoneNumber_WrongFormat {
            get {
                return ResourceManager.GetString("Validation_Err_PhoneNumber_WrongFormat", resourceCulture);
            }
        }
        
        public static string Validation_Err_RefreshTimeout_Invalid {
            get {
                return ResourceManager.GetString("Validation_Err_RefreshTimeout_Invalid", resourceCulture);
            }
        }
        
        public static string Validation_Err_SmsFileFolder_Empty {
            get {
                return ResourceManager.GetString("Validation_Err_SmsFileFolder_Empty", resourceCulture);
            }
        }
    }
}
