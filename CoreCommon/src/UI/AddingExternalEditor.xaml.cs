/*
 * Lets the user pick an installed application, or browse for any .exe, and register it as the
 * default external editor in the settings. The window binds to itself and lists Apps, and
 * Window_Loaded preselects the first entry. The Add button appends a browsed executable to that
 * list. OK builds an ApplicationInfo from the name and command boxes plus the selected entry's
 * component path, stores it and closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using Core.Common.Entities.Settings;
using Core.Common.Helpers;
using Core.Common.Managers;
using Core.Common.Properties;
using Core.Data.Helpers;

namespace Core.Common.UI
{
    public partial class AddingExternalEditor
    {
        /// <summary>
        /// Backs the AppsList binding; because it is an ObservableCollection, items added by
        /// ButtonAdd_Click appear without rebinding.
        /// </summary>
        public ObservableCollection<ApplicationInfo> Apps
        {
            get { return (ObservableCollection<ApplicationInfo>)GetValue(AppsProperty); }
            set { SetValue(AppsProperty, value); }
        }

        public static readonly DependencyProperty AppsProperty =
            DependencyProperty.Register("Apps", typeof(ObservableCollection<ApplicationInfo>), typeof(AddingExternalEditor), null);

        public AddingExternalEditor()
        {
            InitializeComponent();

            Icon = CommonResourceManager.GetResource<System.Drawing.Icon>(CommonResource.LargeIcon).ToImageSource();
            Apps = new ObservableCollection<ApplicationInfo>(ApplicationInfoHelper.GetInstalledApps);
            // With the window as its own DataContext, XAML bindings resolve Apps directly.
            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Preselecting the first entry gives ButtonOk_Click a SelectedValue to read; an empty
            // list leaves nothing selected.
            if (AppsList.Items.Count > 0)
            {
                AppsList.SelectedIndex = 0;
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "Executable (*.exe)|*.exe";
                ofd.CheckPathExists = true;
                ofd.CheckFileExists = true;

                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Apps.Add(new ApplicationInfo(ofd.FileName));
                    // The new item is always last, so index Count - 1 selects it.
                    AppsList.SelectedIndex = Apps.Count - 1;
                    AppsList.ScrollIntoView(AppsList.SelectedItem);
                }
            }
            catch
            {

            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // PathConverter shows C:\Tools\edit.exe as C:\Tools\edit.exe "%1"; replacing %1
                // gives C:\Tools\edit.exe "{0}", a format string for the file argument. With no
                // selection the cast yields null, the exception is swallowed and the window stays
                // open.
                var app = new ApplicationInfo(tbName.Text, tbCommand.Text.Replace("%1", "{0}"), (AppsList.SelectedValue as ApplicationInfo).ComponentPath);
                Settings.Default.ExternalEditorCollection.AppCollection.Add(app);
                Settings.Default.ExternalEditorCollection.DefaultApp = app;
                // Assigning the collection back to itself runs the property setter, which the
                // in-place Add and DefaultApp changes do not.
                Settings.Default.ExternalEditorCollection = Settings.Default.ExternalEditorCollection;

                this.Close();
            }
            catch
            {
            }
        }
    }

    [ValueConversion(typeof(string), typeof(string))]
    public class PathConverter : IValueConverter
    {
        /// <summary>
        /// Non-string values pass through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string path)
            {
                return path + " \"%1\"";
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    [ValueConversion(typeof(System.Drawing.Icon), typeof(System.Windows.Media.Imaging.BitmapSource))]
    public class IconToBitmapSurceConverter : IValueConverter
    {
        /// <summary>
        /// Builds a WPF image from the icon's native handle at its own size; the binding is
        /// one-way, since ConvertBack throws.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon((value as System.Drawing.Icon).Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo info)
        {
            throw new System.NotSupportedException();
        }
    }
}
