/*
 * Shows a small hint window that follows the cursor during a snipping session, with localized text
 * that can contain bold segments. The constructor subscribes to the tool's two release events and
 * its mouse-move event. Either release event unsubscribes all three handlers and closes the
 * window. On load and on each mouse move, SetLocation places the window above and to the left of
 * the cursor, or hides it when it would share a quadrant with the magnifier or the tool reports a
 * click.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Core.Common.Helpers;
using Core.Common.Language;
using Core.Common.Properties;
using Core.Data.Helpers;
using Core.Data.Logger;
using NativeHelpers;
using NativeHelper = Core.Common.Helpers.NativeHelper;
using Point = System.Windows.Point;
using ScreenHelper = Core.Common.Helpers.ScreenHelper;
using SWP = Core.Common.Helpers.SWP;

namespace Core.Common.UI.SnippingTool
{
    public partial class SnippingTool_Hint : PerMonitorDPIWindow
    {
        private readonly SnippingTool _instance;

        public SnippingTool_Hint(SnippingTool instance, bool isFrozen = false)
        {
            InitializeComponent();
            _instance = instance;
            _instance.OnRelease += Release;
            _instance.OnReleaseMagnifier += Release;
            _instance.OnMouseMove += OnMouseMoveHandle;
            MagnifierHint.Text = (isFrozen)
                ? LanguageManager.Instance.Crop_MagnifierHintFrozenNew
                : LanguageManager.Instance.Crop_MagnifierHintNew;
            // ChangeText reads the text just assigned and rebuilds it as inline runs, so the plain
            // assignment only serves as its input.
            ChangeText(MagnifierHint.Text);
        }

        private void Release()
        {
            try
            {
                _instance.OnRelease -= Release;
                _instance.OnReleaseMagnifier -= Release;
                _instance.OnMouseMove -= OnMouseMoveHandle;
            }
            catch (Exception e)
            {
                // A logged failure here still reaches the finally block, so the window closes
                // regardless.
                LogManager.WriteExceptionToLog(GetType().Name, MethodBase.GetCurrentMethod().Name, e);
            }
            finally
            {
                this.Close();
            }
        }

        private void OnMouseMoveHandle(Point point)
        {
            SetLocation(point);
        }

        private void SnippingTool_Hint_OnLoaded(object sender, RoutedEventArgs e)
        {
            NativeHelper.RemoveWindowFromTaskSwitcher(this);

            System.Drawing.Point pos = System.Windows.Forms.Control.MousePosition;
            SetLocation(new Point(pos.X, pos.Y));
        }

        private void ChangeText(string text)
        {
            // Splitting on both tags makes segments alternate plain and bold: "a <b>b</b> c" gives
            // ["a ", "b", " c"]. A leading tag yields an empty first part, which keeps the
            // alternation aligned.
            string[] parts = text.Split(new[] { "<b>", "</b>" }, StringSplitOptions.None);
            bool isBold = false;

            // Clearing Text empties the existing inlines, so the new runs replace the content
            // rather than append to it.
            MagnifierHint.Text = null;

            foreach (string part in parts)
            {
                if (isBold)
                {
                    MagnifierHint.Inlines.Add(new Bold(new Run(part)));
                }
                else
                {
                    MagnifierHint.Inlines.Add(new Run(part));
                }

                isBold = !isBold;
            }
        }

        private void SetLocation(Point curPos)
        {

            try
            {
                if (IsPopupSameQuarters(curPos) || _instance.IsClicked)
                {
                    this.Hide();
                    return;
                }

                Rectangle curScreen = ScreenHelper.GetScreenBoundsFromPoint(curPos);

                double curTop,
                       curLeft;

                // Window size is in device-independent units and the cursor is in physical pixels.
                // A width of 200 at scale 1.5 becomes 300.
                double width = this.Width * DpiHelper.CurrentScale.Width;
                double height = this.Height * DpiHelper.CurrentScale.Height;
                float formOffset = SnippingTool.PopupOffset * DpiHelper.CurrentScale.Height;

                // With cursor X 500, width 300 and offset 15, the left edge is 185. At cursor X
                // 100 the result would fall off-screen, so the hint moves to X 115 on the cursor's
                // right.
                if (curPos.X - width - formOffset > curScreen.Left)
                {
                    curLeft = curPos.X - width - formOffset;
                }
                else
                {
                    curLeft = curPos.X + formOffset;
                }

                if (curPos.Y - height - formOffset > curScreen.Top)
                {
                    curTop = curPos.Y - height - formOffset;
                }
                else
                {
                    curTop = curPos.Y + formOffset;
                }

                // NOSIZE makes the zero width and height ignored, and NOACTIVATE keeps focus away
                // from the hint.
                NativeHelper.SetBounds(this, curLeft, curTop, 0, 0, SWP.NOACTIVATE | SWP.NOSIZE);
                this.Show();
            }
            catch (Exception e)
            {
                LogManager.WriteExceptionToLog(GetType().Name, MethodBase.GetCurrentMethod().Name, e);
            }
        }

        private bool IsPopupSameQuarters(Point curPos)
        {
            if (!Settings.Default.CropProperties.IsShowMagnifier)
            {
                return false;
            }

            Window magnifier = _instance.Selector?
                .OwnedWindows
                .Cast<Window>()
                .FirstOrDefault(r => r is SnippingTool_Magnifier);

            if (magnifier == null)
            {
                return false;
            }

            // This converts the cursor back to device-independent units, so it is comparable with
            // the Left and Top of both windows.
            double x = curPos.X / DpiHelper.CurrentScale.Width;
            double y = curPos.Y / DpiHelper.CurrentScale.Height;
            
            Vector hint = new Vector(Left - x, y - Top);
            Vector popup = new Vector(magnifier.Left - x, y - magnifier.Top);

            // Positive products mean both windows lie on the same side of the cursor on each axis,
            // which puts them in the same quadrant. Negating Y in both vectors leaves the signs of
            // the products unchanged.
            return hint.X * popup.X > 0 && hint.Y * popup.Y > 0;
        }
    }
}
