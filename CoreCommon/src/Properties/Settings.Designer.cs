namespace Core.Common.Properties {
    
    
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
        [global::System.Configuration.DefaultSettingValueAttribute("CopyUrlPage")]
        public global::Core.Common.Entities.Settings.ActionAfterUpload ActionAfterUpload {
            get {
                return ((global::Core.Common.Entities.Settings.ActionAfterUpload)(this["ActionAfterUpload"]));
            }
            set {
                this["ActionAfterUpload"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsOpenInBrowser {
            get {
                return ((bool)(this["IsOpenInBrowser"]));
            }
            set {
                this["IsOpenInBrowser"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsShortLinks {
            get {
                return ((bool)(this["IsShortLinks"]));
            }
            set {
                this["IsShortLinks"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.ApplicationInfoCollection ExternalEditorCollection {
            get {
                return ((global::Core.Common.Entities.Settings.ApplicationInfoCollection)(this["ExternalEditorCollection"]));
            }
            set {
                this["ExternalEditorCollection"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.CropProperties CropProperties {
            get {
                return ((global::Core.Common.Entities.Settings.CropProperties)(this["CropProperties"]));
            }
            set {
                this["CropProperties"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Video_AudioSource1Id {
            get {
                return ((string)(this["Video_AudioSource1Id"]));
            }
            set {
                this["Video_AudioSource1Id"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Video_AudioSource2Id {
            get {
                return ((string)(this["Video_AudioSource2Id"]));
            }
            set {
                this["Video_AudioSource2Id"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AllowedVersionQuoteForUpdate {
            get {
                return ((string)(this["AllowedVersionQuoteForUpdate"]));
            }
            set {
                this["AllowedVersionQuoteForUpdate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string Language {
            get {
                return ((string)(this["Language"]));
            }
            set {
                this["Language"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyCrop {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyCrop"]));
            }
            set {
                this["KeyCrop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyFullscreen {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyFullscreen"]));
            }
            set {
                this["KeyFullscreen"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyCropNUpload {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyCropNUpload"]));
            }
            set {
                this["KeyCropNUpload"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyGlobalEsc {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyGlobalEsc"]));
            }
            set {
                this["KeyGlobalEsc"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyDropzone {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyDropzone"]));
            }
            set {
                this["KeyDropzone"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyFullscreen10 {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyFullscreen10"]));
            }
            set {
                this["KeyFullscreen10"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyOpenEditor {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyOpenEditor"]));
            }
            set {
                this["KeyOpenEditor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyFrozenCropped {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyFrozenCropped"]));
            }
            set {
                this["KeyFrozenCropped"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyOpenFromClipboard {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyOpenFromClipboard"]));
            }
            set {
                this["KeyOpenFromClipboard"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyAbort {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyAbort"]));
            }
            set {
                this["KeyAbort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyCropLastArea {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyCropLastArea"]));
            }
            set {
                this["KeyCropLastArea"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyStartPause {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyStartPause"]));
            }
            set {
                this["KeyStartPause"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyStop {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyStop"]));
            }
            set {
                this["KeyStop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyWebcam {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyWebcam"]));
            }
            set {
                this["KeyWebcam"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyArrow {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyArrow"]));
            }
            set {
                this["KeyArrow"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyRectangle {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyRectangle"]));
            }
            set {
                this["KeyRectangle"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Core.Common.Entities.Settings.HotKeyGesture KeyPen {
            get {
                return ((global::Core.Common.Entities.Settings.HotKeyGesture)(this["KeyPen"]));
            }
            set {
                this["KeyPen"] = value;
            }
        }
    }
}
