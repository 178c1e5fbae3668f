namespace Service.Dropbox.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.6.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AccessToken {
            get {
                return ((string)(this["AccessToken"]));
            }
            set {
                this["AccessToken"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Directory {
            get {
                return ((string)(this["Directory"]));
            }
            set {
                this["Directory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsPublicLinks {
            get {
                return ((bool)(this["IsPublicLinks"]));
            }
            set {
                this["IsPublicLinks"] = value;
            }
        }
    }
}
namespace Service.Dropbox.Properties {
    
    public sealed partial class Settings {
        
        static Settings() {
            // Регистрируем событие на получение инстанса Settings.
            global::Core.Data.Extensions.ApplicationSettingsBaseExtension.GetInstance += () => Default;
            
            // Регистрируем событие на сброс Settings.
            global::Core.Data.Extensions.ApplicationSettingsBaseExtension.ResetInstanceToDefault += () => {
                global::Core.Data.Extensions.ApplicationSettingsBaseExtension.ResetToDefault(Default, null, null);
            };
        }
    }
}
