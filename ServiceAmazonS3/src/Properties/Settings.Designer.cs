namespace Service.AmazonS3.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.6.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        static Settings() {
            Init();
            global::Core.Data.Extensions.ApplicationSettingsBaseExtension.GetInstance += () => Default;
            global::Core.Data.Extensions.ApplicationSettingsBaseExtension.ResetInstanceToDefault += () =>
                global::Core.Data.Extensions.ApplicationSettingsBaseExtension.ResetToDefault(Default, Init, null);
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        public override void Upgrade() {
            base.Upgrade();
            if (Default.BucketList == null) {
                Default.BucketList = new global::System.Collections.ObjectModel.ObservableCollection<string>();
            }
            if (string.IsNullOrEmpty(Default.Region)) {
                Default.Region = global::Amazon.RegionEndpoint.USEast1.SystemName;
            }
        }
        
        private static void Init() {
            if (Default.BucketList == null) {
                Default.BucketList = new global::System.Collections.ObjectModel.ObservableCollection<string>();
            }
            if (string.IsNullOrEmpty(Default.Region)) {
                Default.Region = global::Amazon.RegionEndpoint.USEast1.SystemName;
            }
            Default.Save();
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AccessKeyId {
            get {
                return ((string)(this["AccessKeyId"]));
            }
            set {
                this["AccessKeyId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SecretAccessKey {
            get {
                return ((string)(this["SecretAccessKey"]));
            }
            set {
                this["SecretAccessKey"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BucketName {
            get {
                return ((string)(this["BucketName"]));
            }
            set {
                this["BucketName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("/")]
        public string Path {
            get {
                return ((string)(this["Path"]));
            }
            set {
                this["Path"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://bucket.s3.amazonaws.com/")]
        public string BaseUrl {
            get {
                return ((string)(this["BaseUrl"]));
            }
            set {
                this["BaseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("us-east-1")]
        public string Region {
            get {
                return ((string)(this["Region"]));
            }
            set {
                this["Region"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsRegionApproved {
            get {
                return ((bool)(this["IsRegionApproved"]));
            }
            set {
                this["IsRegionApproved"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.ObjectModel.ObservableCollection<string> BucketList {
            get {
                return ((global::System.Collections.ObjectModel.ObservableCollection<string>)(this["BucketList"]));
            }
            set {
                this["BucketList"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BucketAddress {
            get {
                return ((string)(this["BucketAddress"]));
            }
            set {
                this["BucketAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsOverwrite {
            get {
                return ((bool)(this["IsOverwrite"]));
            }
            set {
                this["IsOverwrite"] = value;
            }
        }
    }
}
