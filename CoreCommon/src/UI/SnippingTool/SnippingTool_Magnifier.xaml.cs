/*
 * Shows a small window beside the cursor while snipping, holding an enlarged 15x15-pixel patch of
 * the owner's FrozenBackground. Before a click it also shows the centre pixel's hex colour and the
 * cursor position; after a click it shows the selection size instead. The constructor hooks the
 * owner's events, and Release unhooks them and closes the window. On each move SetLocation runs
 * before SetContent, because SetLocation recomputes the owner's IsMagnifierInsideArea flag and
 * SetContent reads it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Core.Common.Helpers;
using Core.Data.Helpers;
using Core.Data.Logger;
using NativeHelpers;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using SWF = System.Windows.Forms;
using Image = System.Windows.Controls.Image;

namespace Core.Common.UI.SnippingTool
{
    public partial class SnippingTool_Magnifier : PerMonitorDPIWindow
    {
        #region Fields
        private const int MagnifierWidth = 15;
        /// <summary>
        /// Integer division gives 7, so the patch spans from 7 pixels before the cursor to 7 after,
        /// and index 7 is the cursor's pixel.
        /// </summary>
        private const int MagnifierRadius = MagnifierWidth / 2;
        /// <summary>
        /// ChangeSize keeps Width and Height between MinSize and this bound.
        /// </summary>
        private const int MaxSize = 230;
        private const int MinSize = 0;

        private readonly SnippingTool _instance;
        private Point _lastPoint;
        #endregion

        public SnippingTool_Magnifier(SnippingTool instance)
        {
            InitializeComponent();

            _instance = instance;

            // Release is attached to both release events, so whichever fires first tears the
            // window down.
            _instance.OnRelease += Release;
            _instance.OnReleaseMagnifier += Release;
            _instance.OnMouseWheel += ChangeSize;
            _instance.OnMouseMove += OnMouseMoveHandle;
        }

        #region Functions
        /// <summary>
        /// Unhooks all four handlers so the owner stops calling into a closed window, then clears
        /// the image. The finally block still closes the window if unhooking throws.
        /// </summary>
        private void Release()
        {
            try
            {
                _instance.OnRelease -= Release;
                _instance.OnReleaseMagnifier -= Release;
                _instance.OnMouseMove -= OnMouseMoveHandle;
                _instance.OnMouseWheel -= ChangeSize;

                MagnifierImage.Source = null;
            }
            catch (Exception e)
            {
                LogManager.WriteExceptionToLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, e);
            }
            finally
            {
                Close();
            }
        }

        private void OnMouseMoveHandle(Point point)
        {
            SetLocation(point);

            // Content is refreshed only if the jump is under 30 on at least one axis. For example,
            // from (0,0) to (100,10) the Y step is 10, so it refreshes, but from (0,0) to
            // (100,100) it does not. _lastPoint is still updated, so the next small step refreshes
            // again.
            if (GetDistance(_lastPoint.X, point.X) < 30 || GetDistance(_lastPoint.Y, point.Y) < 30)
            {
                SetContent(point);
            }

            _lastPoint = point;
        }

        /// <summary>
        /// Places and fills the window from the current mouse position before any move event
        /// arrives. It also seeds _lastPoint so the first move's distance check has a real baseline
        /// instead of (0,0).
        /// </summary>
        private void SnippingTool_Magnifier_OnLoaded(object sender, RoutedEventArgs e)
        {
            NativeHelper.RemoveWindowFromTaskSwitcher(this);

            var mousePt = SWF.Control.MousePosition;

            SetLocation(new Point(mousePt.X, mousePt.Y));
            SetContent(new Point(mousePt.X, mousePt.Y));
            _lastPoint = new Point(mousePt.X, mousePt.Y);
        }

        public void ChangeSize(double value)
        {
            // Any wheel step makes the window visible again, even after it was hidden at zero
            // size.
            Visibility = Visibility.Visible;
            // Steps that stay strictly inside the bounds are applied directly. For example, Width
            // 220 plus 20 gives 240, which falls to the last branch and is set to 230. Width 10
            // minus 20 gives -10, which sets the size to 0 and hides the window.
            if (Width + value > MinSize && Width + value < MaxSize && Height + value > MinSize && Height + value < MaxSize)
            {
                Width += value;
                Height += value;
            }

            else if (Width + value < MinSize && Height + value < MinSize)
            {
                Width = MinSize;
                Height = MinSize;
                Visibility = Visibility.Hidden;
            } 

            else if (Width + value > MaxSize && Height + value > MaxSize)
            {
                Width = MaxSize;
                Height = MaxSize;
            }
        }

        private void SetLocation(Point curPos)
        {
            try
            {
                var screen = ScreenHelper.GetScreenBoundsFromPoint(curPos);

                // Reset on each move and set again during selection below. SetContent hides all
                // labels only while the flag is true.
                _instance.IsMagnifierInsideArea = false;

                double left;
                double top;
                // Width and Height are scaled by the DPI factor so they can be compared with the
                // cursor and screen bounds.
                var widthMagnifier = Width * DpiHelper.CurrentScale.Width;
                var heightMagnifier = Height * DpiHelper.CurrentScale.Height;
                float magnifierMargin = SnippingTool.PopupOffset * DpiHelper.CurrentScale.Height;

                // After a click, the drag direction decides which side of the cursor the loupe
                // prefers. It flips to the other side only when the preferred side would cross the
                // screen edge.
                if (_instance.IsClicked)
                {
                    if (_instance.HorizontalCurrent == HorizontalSnippingDirection.LeftToRight)
                    {
                        // For example, with a cursor X of 1900, a screen right edge of 1920, a
                        // scaled width of 150 and a margin of 20, 1900+150+20 is greater than
                        // 1920, so left becomes 1900-150-20, which is 1730.
                        if (curPos.X + widthMagnifier + magnifierMargin > screen.Right)
                            left = curPos.X - widthMagnifier - magnifierMargin;
                        else
                            left = curPos.X + magnifierMargin;
                    }
                    else
                    {
                        if (curPos.X - widthMagnifier - magnifierMargin < screen.Left)
                            left = curPos.X + magnifierMargin;
                        else
                            left = curPos.X - widthMagnifier - magnifierMargin;
                    }

                    if (_instance.VerticalCurrent == VerticalSnippingDirection.TopToBottom)
                    {
                        if (curPos.Y + heightMagnifier + magnifierMargin > screen.Bottom)
                            top = curPos.Y - heightMagnifier - magnifierMargin;
                        else
                            top = curPos.Y + magnifierMargin;
                    }
                    else
                    {
                        if (curPos.Y - heightMagnifier - magnifierMargin < screen.Top)
                            top = curPos.Y + magnifierMargin;
                        else
                            top = curPos.Y - heightMagnifier - magnifierMargin;
                    }

                    // The flag is set again when the loupe, placed beside the cursor, lies inside the
                    // selection.
                    _instance.IsMagnifierInsideArea = _instance.CapturedArea.Contains(
                        new Rectangle((int)left, (int)top, (int)widthMagnifier, (int)heightMagnifier));

                    // SWP.NOSIZE makes the zero width and height ignored, so only the position
                    // changes.
                    NativeHelper.SetBounds(this, left, top, 0d, 0d, SWP.NOACTIVATE | SWP.NOSIZE);
                }
                else
                {
                    // Before a click, the loupe sits below and to the right of the cursor and
                    // flips only at the right or bottom screen edge.
                    if (curPos.X + widthMagnifier + magnifierMargin > screen.Right)
                        left = curPos.X - widthMagnifier - magnifierMargin;
                    else
                        left = curPos.X + magnifierMargin;

                    if (curPos.Y + heightMagnifier + magnifierMargin > screen.Bottom)
                        top = curPos.Y - heightMagnifier - magnifierMargin;
                    else
                        top = curPos.Y + magnifierMargin;

                    NativeHelper.SetBounds(this, left, top, 0d, 0d, SWP.NOACTIVATE | SWP.NOSIZE);
                }
            }
            catch (Exception e)
            {
                LogManager.WriteExceptionToLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, e);
            }
        }

        private void SetContent(Point curPos)
        {
            try
            {
                // The cropped bitmap is disposed when the block ends, after it has been converted
                // for display.
                using (var magnifier = GetMagnifierImage(curPos))
                {
                    MagnifierImage.Source = MediaHelper.ToImageSource(magnifier);

                    // There are three cases. Before a click, the colour and coordinates are shown.
                    // After a click with the loupe outside the selection, the selection size is
                    // shown. After a click with the loupe inside the selection, every label is
                    // hidden.
                    if (!_instance.IsClicked)
                    {
                        SwapVisibility(_instance.IsClicked);

                        // The patch's centre is the pixel under the cursor.
                        var color = MediaHelper.ToHexString(magnifier.GetPixel(MagnifierRadius, MagnifierRadius));
                        ColorLabel.Content = $"#{color}";
                        CoordsLabel.Content = $"{curPos.X}, {curPos.Y}";
                    }
                    else if (!_instance.IsMagnifierInsideArea)
                    {
                        SwapVisibility(_instance.IsClicked);
                        SnippingCoordsLabel.Content = $"{_instance.CapturedArea.Width} x {_instance.CapturedArea.Height}";
                    }
                    else
                        SwapVisibility(_instance.IsClicked, true);
                }
            }
            catch (Exception e)
            {
                LogManager.WriteExceptionToLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, e);
            }
        }

        private Bitmap GetMagnifierImage(Point point)
        {
            try
            {
                // Subtracting the virtual-screen origin turns a screen coordinate into an offset
                // into FrozenBackground. For example, with the virtual screen starting at X -1920
                // and the cursor at -1000, x is -1000+1920-7, which is 913.
                var x = Convert.ToInt32(point.X) - SWF.SystemInformation.VirtualScreen.X - MagnifierRadius;
                var y = Convert.ToInt32(point.Y) - SWF.SystemInformation.VirtualScreen.Y - MagnifierRadius;

                var cropArea = new Rectangle(x, y, MagnifierWidth, MagnifierWidth);

                // On any exception this method logs it and returns null.
                return MediaHelper.Crop(_instance.FrozenBackground, cropArea);
            }
            catch (Exception e)
            {
                LogManager.WriteExceptionToLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, e);
                return null;
            }
        }

        /// <summary>
        /// When hidden is true, every label is hidden whatever the value of clicked.
        /// </summary>
        private void SwapVisibility(bool clicked, bool hidden = false)
        {
            if (hidden)
            {
                SnippingCoordsBorder.Visibility = Visibility.Hidden;
                CoordsBorder.Visibility = Visibility.Hidden;
                ColorBorder.Visibility = Visibility.Hidden;
            }
            else
            {
                if (clicked)
                {
                    SnippingCoordsBorder.Visibility = Visibility.Visible;
                    CoordsBorder.Visibility = Visibility.Hidden;
                    ColorBorder.Visibility = Visibility.Hidden;
                }
                else
                {
                    SnippingCoordsBorder.Visibility = Visibility.Hidden;
                    CoordsBorder.Visibility = Visibility.Visible;
                    ColorBorder.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// This compares one axis only; the result is not a straight-line distance.
        /// </summary>
        private static double GetDistance(double first, double second)
        {
            return Math.Abs(first - second);
        }
        #endregion
    }
}
