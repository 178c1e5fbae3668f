using System.Collections.Generic;
using System.IO;
using System.Text;
using Core.Common.Properties;

namespace Core.Common.Language
{
    /// <summary>
    /// The program's texts in the language the settings name. Each is looked up by its Phrases name
    /// in the language file shipped in this assembly ("Name=Text" lines in
    /// Core.Common.Language.[language].lang); English stands in for a language without a file.
    /// </summary>
    public class LanguageManager
    {
        private const string DefaultLanguage = "en";

        private readonly object _lock = new object();
        private string _language;
        private Dictionary<string, string> _phrases;

        public static LanguageManager Instance { get; } = new LanguageManager();

        private LanguageManager()
        {
        }

        public string Crop_MagnifierHintFrozenNew => Get(Phrases.Crop_MagnifierHintFrozenNew);

        public string Crop_MagnifierHintNew => Get(Phrases.Crop_MagnifierHintNew);

        public string FreePlan_Hyperlink => Get(Phrases.FreePlan_Hyperlink);

        public string HotkeyNotSet => Get(Phrases.HotkeyNotSet);

        public string LoginWindow_CreateAccount => Get(Phrases.LoginWindow_CreateAccount);

        public string Notify_CheckAuthData => Get(Phrases.Notify_CheckAuthData);

        public string Notify_ColorCopied => Get(Phrases.Notify_ColorCopied);

        public string Notify_FailResnapFileSize => Get(Phrases.Notify_FailResnapFileSize);

        public string Notify_FailScreenshot => Get(Phrases.Notify_FailScreenshot);

        public string Notify_FileUploadCancel => Get(Phrases.Notify_FileUploadCancel);

        public string Notify_FileUploadFail => Get(Phrases.Notify_FileUploadFail);

        public string Notify_FileUploadSuccess => Get(Phrases.Notify_FileUploadSuccess);

        public string Notify_ImageCopiedToTheClipboard => Get(Phrases.Notify_ImageCopiedToTheClipboard);

        public string Notify_LinkCopied => Get(Phrases.Notify_LinkCopied);

        public string Notify_YouHaveToLogIn => Get(Phrases.Notify_YouHaveToLogIn);

        public string UserCheck_LargeFile => Get(Phrases.UserCheck_LargeFile);

        public string UserCheck_LargeFileText => Get(Phrases.UserCheck_LargeFileText);

        public string UserCheck_LimitFiles => Get(Phrases.UserCheck_LimitFiles);

        public string UserCheck_LimitFilesText => Get(Phrases.UserCheck_LimitFilesText);

        public string UserCheck_NoAcc => Get(Phrases.UserCheck_NoAcc);

        public string UserCheck_NoAccText => Get(Phrases.UserCheck_NoAccText);

        public string UserCheck_NoStorageSpace => Get(Phrases.UserCheck_NoStorageSpace);

        public string UserCheck_NoStorageSpaceText => Get(Phrases.UserCheck_NoStorageSpaceText);

        public string UserCheck_ThirdParty => Get(Phrases.UserCheck_ThirdParty);

        public string UserCheck_ThirdPartyText => Get(Phrases.UserCheck_ThirdPartyText);

        public string UserCheck_UpgradeButton => Get(Phrases.UserCheck_UpgradeButton);

        public string UserCheck_WrongExtension => Get(Phrases.UserCheck_WrongExtension);

        public string UserCheck_WrongExtensionText => Get(Phrases.UserCheck_WrongExtensionText);

        public string Video_DefaultSound => Get(Phrases.Video_DefaultSound);

        public string Video_NoSound => Get(Phrases.Video_NoSound);

        /// <summary>
        /// The phrase's text, or its name when the file lacks it; the file is read again when the
        /// language setting changes.
        /// </summary>
        private string Get(Phrases phrase)
        {
            lock (_lock)
            {
                var language = Settings.Default.Language;
                if (_phrases == null || language != _language)
                {
                    _phrases = Load(language) ?? Load(DefaultLanguage);
                    _language = language;
                }
                return _phrases.TryGetValue(phrase.ToString(), out var text) ? text : phrase.ToString();
            }
        }

        private static Dictionary<string, string> Load(string language)
        {
            var stream = typeof(LanguageManager).Assembly.GetManifestResourceStream($"Core.Common.Language.{language}.lang");
            if (stream == null)
            {
                return null;
            }
            var phrases = new Dictionary<string, string>();
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        phrases[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }
            }
            return phrases;
        }
    }
}
