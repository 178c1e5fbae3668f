namespace Service.Garsatra.Properties {
    
    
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
        public string Token {
            get {
                return ((string)(this["Token"]));
            }
            set {
                this["Token"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserName {
            get {
                return ((string)(this["UserName"]));
            }
            set {
                this["UserName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Email {
            get {
                return ((string)(this["Email"]));
            }
            set {
                this["Email"] = value;
            }
        }
    }
}
namespace Service.Garsatra.Properties {
    
    public sealed partial class Settings {
        
        static Settings() {
            // Registers the instance with the list of all settings.
            global::Core.Data.Extensions.ApplicationSettingsBaseExtension.GetInstance += () => Default;
            
            // Registers the reset to defaults.
            global::Core.Data.Extensions.ApplicationSettingsBaseExtension.ResetInstanceToDefault += () => {
                global::Core.Data.Extensions.ApplicationSettingsBaseExtension.ResetToDefault(Default, null, null);
            };
            
            // Registers the account's plan request: the plan figures come from the signed-in account.
            global::Service.Core.LicenseHelper.RequestPlan = global::Service.Garsatra.Managers.LoginManager.RequestPlan;
        }
    }
}
