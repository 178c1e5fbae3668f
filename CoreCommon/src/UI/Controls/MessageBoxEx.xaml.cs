/*
 * A modal message dialog whose answer can be remembered in a settings property. When propertyName
 * names a property on the given settings instance, or on Properties.Settings.Default, Show reads
 * its stored value first and returns any value but None without showing the dialog. Otherwise the
 * dialog runs. OK, Yes or No write the chosen result into the property and save the settings when
 * the do-not-show-again box is checked; Cancel never writes. The property must hold a
 * MessageBoxResult, since its value is cast to one and written back as one.
 */
using System.Configuration;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using NativeHelpers;
using System.Reflection;
using Core.Common.Managers;
using Core.Data.Helpers;
using Core.Common.Language;
using Core.Data.Extensions;

namespace Core.Common.UI.Controls
{
    public partial class MessageBoxEx
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image",
            typeof(Icon), typeof(MessageBoxEx), new PropertyMetadata(SystemIcons.Information));

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message",
            typeof(string), typeof(MessageBoxEx));

        public static readonly DependencyProperty PropertyInfoProperty = DependencyProperty.Register("PropertyInfo",
            typeof(PropertyInfo), typeof(MessageBoxEx));

        public static readonly DependencyProperty MessageBoxButtonProperty = DependencyProperty.Register("MessageBoxButton",
            typeof(MessageBoxButton), typeof(MessageBoxEx), new PropertyMetadata(MessageBoxButton.OKCancel));

        /// <summary>
        /// Defaults to None, so closing the window without a button returns None.
        /// </summary>
        private MessageBoxResult Result { get; set; }

        private ApplicationSettingsBase Instance { get; set; }

        public Icon Image
        {
            get
            {
                return (Icon)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        public PropertyInfo PropertyInfo
        {
            get
            {
                return (PropertyInfo)GetValue(PropertyInfoProperty);
            }
            set
            {
                SetValue(PropertyInfoProperty, value);
            }
        }

        public MessageBoxButton MessageBoxButton
        {
            get
            {
                return (MessageBoxButton)GetValue(MessageBoxButtonProperty);
            }
            set
            {
                SetValue(MessageBoxButtonProperty, value);
            }
        }

        private MessageBoxEx(string message, Icon image, MessageBoxButton buttons, string propertyName, ApplicationSettingsBase instance)
        {
            MessageBoxButton = buttons;
            // A null image keeps the registered default, SystemIcons.Information.
            if (image != null)
            {
                Image = image;
            }
            if (!string.IsNullOrEmpty(propertyName))
            {
                // Instance is set only when a property name is given. An unknown name leaves
                // PropertyInfo null, and the answer is never remembered.
                Instance = instance ?? Properties.Settings.Default;
                PropertyInfo propInfo = Instance.GetType().GetProperty(propertyName);
                if (propInfo != null)
                {
                    PropertyInfo = propInfo;
                }
            }

            InitializeComponent();
            Title = AssemblyHelper.GetAppName;
            Icon = CommonResourceManager.GetResource<Icon>(CommonResource.LargeIcon).ToImageSource();
            Message = message;
        }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            SavePropertyInfo();
            Close();
        }

        private void BtnYes_OnClick(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            SavePropertyInfo();
            Close();
        }

        private void BtnNo_OnClick(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            SavePropertyInfo();
            Close();
        }

        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Skips SavePropertyInfo, so cancelling never becomes the remembered answer.
            Result = MessageBoxResult.Cancel;
            Close();
        }

        private void SavePropertyInfo()
        {
            if (PropertyInfo != null)
            {
                // IsChecked is a nullable bool, so the indeterminate null state counts as
                // unchecked.
                if (cbIsDoNotShowAgain.IsChecked == true)
                {
                    PropertyInfo.SetValue(Instance, Result);
                    Instance.Save();
                }
            }
        }

        public static MessageBoxResult Show(string message, Icon image = null, MessageBoxButton buttons = MessageBoxButton.OKCancel, string propertyName = null, ApplicationSettingsBase instance = null)
        {
            MessageBoxEx window = new MessageBoxEx(message, image, buttons, propertyName, instance);
            // A remembered result other than None closes the window unshown, so the saved answer
            // stands in for the user.
            MessageBoxResult? propertyValue = (MessageBoxResult?)window.PropertyInfo?.GetValue(window.Instance);
            // A null value, from no property or a null stored value, falls through to showing the
            // dialog.
            if (propertyValue != null)
            {
                if (propertyValue != MessageBoxResult.None)
                {
                    window.Close();
                    return propertyValue.Value;
                }
            }

            window.ShowDialog();
            // The button handlers set Result before Close, so it is final once ShowDialog returns.
            return window.Result;
        }
    }
}
