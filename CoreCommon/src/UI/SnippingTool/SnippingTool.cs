/*
 * Runs an interactive screen-region capture. StartSnip freezes a copy of the whole virtual screen,
 * opens an overlay window with optional magnifier and hint windows that subscribe to the shared
 * callback fields, and installs a global mouse hook that feeds clamped cursor positions back
 * through OnMouseMove. A mouse button event on the overlay reaches ProcessSnipping. It takes the
 * dragged CapturedArea or, for a click without a drag, snaps to the window or monitor under the
 * cursor, then crops from the frozen image or the live screen and passes the result to the
 * caller's callback. Escape, a color copy, a finished capture and a caught exception all end in
 * Abort, which sends a null result, unhooks the mouse and resets the shared state so the next
 * StartSnip starts clean.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Core.Common.Helpers;
using Core.Common.Language;
using Core.Common.Managers;
using Core.Common.Properties;
using Core.Common.Screenshot;
using Core.Data;
using Core.Data.Commands;
using Core.Data.Helpers;
using Core.Data.Logger;
using Core.Data.Managers;
using EventHook;
using EventHook.Hooks;
using Point = System.Windows.Point;

namespace Core.Common.UI.SnippingTool
{
    public class SnippingTool
    {
        /// <summary>
        /// Set for each session by StartSnip. When true the crop is cut from FrozenBackground
        /// instead of the live screen, and both window snapping and the Alt countdown are skipped.
        /// </summary>
        private bool _isFrozen;

        /// <summary>
        /// Last position passed to OnMouseMove, in physical pixels after CorrectPoint has clamped
        /// it; used to drop hook events that do not move the point.
        /// </summary>
        private Point _currentPoint;

        /// <summary>
        /// Makes StartSnip return early while a session is open; Abort clears it as its very last
        /// step.
        /// </summary>
        public bool IsSnipping;

        public bool Loaded;

        internal bool IsMagnifierInsideArea;

        internal bool IsClicked;

        internal HorizontalSnippingDirection HorizontalCurrent;

        internal VerticalSnippingDirection VerticalCurrent;

        /// <summary>
        /// Selection in physical screen pixels; GetImage crops exactly this rectangle and Abort
        /// resets it to empty.
        /// </summary>
        internal Rectangle CapturedArea;

        /// <summary>
        /// Snapshot of the whole virtual screen whose pixel (0,0) is the virtual-screen origin, so
        /// screen coordinates must subtract VirtualScreen.X/Y first; with a monitor left of the
        /// primary at X = -1920, screen x 0 is bitmap x 1920.
        /// </summary>
        internal Bitmap FrozenBackground;

        internal const int PopupOffset = 10;

        internal SnippingTool_Overlay Selector;

        /// <summary>
        /// Caller's result callback; it receives the cropped image, and Abort later calls it again
        /// with null and an empty rect.
        /// </summary>
        internal Action<BitmapSource, Int32Rect> OnCropResult;

        internal Action<Point> OnMouseMove;

        internal Action<Point> OnMouseLeftButtonDown;

        internal Action OnRelease;

        internal Action OnReleaseMagnifier;

        internal Action<double> OnMouseWheel;

        /// <summary>
        /// Created on the first GetInstance call and kept for the life of the process.
        /// </summary>
        private static SnippingTool _instance;

        private MouseWatcher _watcher;

        /// <summary>
        /// Recreated for each session, because DeleteGlobalMouseHook disposes it and sets it to
        /// null.
        /// </summary>
        private EventHookFactory _factory;

        public static SnippingTool GetInstance()
        {
            return _instance ?? (_instance = new SnippingTool());
        }

        private SnippingTool()
        {
        }

        /// <summary>
        /// Converts the overlay's bounds from device-independent units to physical pixels by
        /// multiplying by the DPI scale; at 150% a 1280-wide overlay becomes 1920. The point
        /// argument is ignored and exists only to match OnMouseLeftButtonDown.
        /// </summary>
        private void ClipCursorToOverlay(Point point)
        {
            var scale = DpiHelper.CurrentScale;
            NativeHelper.ClipCursor(Selector.Left * scale.Width, Selector.Top * scale.Height, Selector.Width * scale.Width, Selector.Height * scale.Height);
        }

        /// <summary>
        /// The window list is refreshed for click-snapping, and the background is captured before
        /// the overlay is shown, so the overlay is not part of the frozen snapshot. The magnifier
        /// and hint are owned by the overlay so that they stay above it. Any exception ends the
        /// session through Abort.
        /// </summary>
        public void StartSnip(Action<BitmapSource, Int32Rect> onCropResult, bool isFrozen = false)
        {
            if (IsSnipping)
            {
                return;
            }
            try
            {
                IsSnipping = true;
                _isFrozen = isFrozen;
                OnCropResult = onCropResult;
                NativeHelper.UpdateTopLvlWindows();
                SetBackground();
                Selector = new SnippingTool_Overlay(this, isFrozen);
                Selector.Show();
                if (Settings.Default.CropProperties.IsShowMagnifier)
                {
                    var magnifier = new SnippingTool_Magnifier(this);
                    magnifier.Owner = Selector;
                    magnifier.Show();
                }
                if (Settings.Default.CropProperties.IsShowTooltip)
                {
                    var hint = new SnippingTool_Hint(this, isFrozen);
                    hint.Owner = Selector;
                    hint.Show();
                }
                OnMouseLeftButtonDown += ClipCursorToOverlay;
                SetupGlobalMouseHook();
                // Seeds the last-known point with the real cursor, so the first hook event is
                // forwarded only if the cursor has moved.
                var mousePosition = Control.MousePosition;
                _currentPoint = new Point(mousePosition.X, mousePosition.Y);
                Loaded = true;
            }
            catch (Exception exception)
            {
                Abort(exception);
            }
        }

        /// <summary>
        /// One-shot capture of a given physical-pixel rectangle with no overlay; it reads and
        /// changes no session state.
        /// </summary>
        public void CaptureArea(Action<BitmapSource, Int32Rect> onCropResult, Int32Rect area)
        {
            using (var bitmap = CopyFromScreenRect(area))
            {
                var source = bitmap.ToImageSource() as BitmapSource;
                onCropResult?.Invoke(source, area);
            }
        }

        /// <summary>
        /// A failure here is only logged, which leaves FrozenBackground as it was; a frozen crop or
        /// a color copy would then fail later and end in Abort.
        /// </summary>
        private void SetBackground()
        {
            try
            {
                var area = new Int32Rect(System.Windows.Forms.SystemInformation.VirtualScreen.X, System.Windows.Forms.SystemInformation.VirtualScreen.Y, System.Windows.Forms.SystemInformation.VirtualScreen.Width, System.Windows.Forms.SystemInformation.VirtualScreen.Height);
                FrozenBackground = CopyFromScreenRect(area);
            }
            catch (Exception exception)
            {
                LogManager.WriteExceptionToLog("SnippingTool", "SetBackground", exception, "");
            }
        }

        /// <summary>
        /// Equal start and end points mean a click without a drag, which turns on Window mode.
        /// </summary>
        internal void ProcessSnipping(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!(sender is Window window))
                {
                    throw new ArgumentException($"<{sender.GetType()}> is not a window object", "sender");
                }
                var point = e.GetPosition(window);
                // Focuses the overlay, releases the magnifier and unclips the cursor before any
                // capture work starts.
                ActivateOverlay();
                var snippingMode = SnippingMode.None;
                if (Selector.StartPoint == Selector.EndPoint)
                {
                    snippingMode |= SnippingMode.Window;
                }
                if (_isFrozen)
                {
                    snippingMode |= SnippingMode.Freeze;
                }
                // Only in live mode: the windows whose stored rectangle contains the cursor are
                // collected, the topmost of them is brought to the front and the overlay grid is
                // resized to its rectangle. If no window matches, the whole monitor under the
                // click is used.
                if (!snippingMode.HasFlag(SnippingMode.Freeze) && snippingMode.HasFlag(SnippingMode.Window))
                {
                    var list = (from r in NativeHelper.TopLvlWindows
                                where r.Value.Contains(System.Windows.Forms.Cursor.Position)
                                select r.Key).ToList();
                    if (list.Any())
                    {
                        var topmostHwnd = NativeHelper.GetTopmostHwnd(list);
                        var rect = NativeHelper.TopLvlWindows[topmostHwnd];
                        NativeHelper.SetForegroundWindow(topmostHwnd);
                        Selector.ResizeGrid(rect, Settings.Default.CropProperties.IsHighlightWindow);
                    }
                    else
                    {
                        var screenBoundsFromPoint =
                            ScreenHelper.GetScreenBoundsFromPoint(window.PointToScreen(point));
                        Selector.ResizeGrid((NativeHelper.RECT)screenBoundsFromPoint,
                            Settings.Default.CropProperties.IsHighlightWindow);
                    }
                }
                // Holding Alt in live mode starts a countdown instead of capturing at once; in
                // frozen mode Alt is ignored.
                if (System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && !snippingMode.HasFlag(SnippingMode.Freeze))
                {
                    GetImageOnTimer();
                }
                else
                {
                    GetImage();
                    Abort();
                }
            }
            catch (Exception exception)
            {
                Abort(exception);
            }
        }

        /// <summary>
        /// The timer gets the overlay and the selection. Its Abort event cancels the session, and
        /// its Complete event captures and then ends it. Errors are caught inside the handler
        /// because it runs after ProcessSnipping's try block has already returned.
        /// </summary>
        private void GetImageOnTimer()
        {
            var timer = new CountdownTimer(Selector, CapturedArea);
            timer.Abort += delegate
            {
                Abort();
            };
            timer.Complete += delegate
            {
                try
                {
                    GetImage();
                    Abort();
                }
                catch (Exception exception)
                {
                    Abort(exception);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Arrow keys move the real cursor by one physical pixel and report the new point to
        /// OnMouseMove directly. Ctrl+C copies the pixel color only when Control is the sole
        /// modifier; C is marked handled in either case.
        /// </summary>
        internal void ProcessKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Abort();
                    e.Handled = true;
                    break;
                case Key.Left:
                    {
                        var position = System.Windows.Forms.Cursor.Position;
                        NativeHelper.SetCursorPos(position.X - 1, position.Y);
                        OnMouseMove?.Invoke(new Point(position.X - 1, position.Y));
                        e.Handled = true;
                        break;
                    }
                case Key.Up:
                    {
                        var position = System.Windows.Forms.Cursor.Position;
                        NativeHelper.SetCursorPos(position.X, position.Y - 1);
                        OnMouseMove?.Invoke(new Point(position.X, position.Y - 1));
                        e.Handled = true;
                        break;
                    }
                case Key.Right:
                    {
                        var position = System.Windows.Forms.Cursor.Position;
                        NativeHelper.SetCursorPos(position.X + 1, position.Y);
                        OnMouseMove?.Invoke(new Point(position.X + 1, position.Y));
                        e.Handled = true;
                        break;
                    }
                case Key.Down:
                    {
                        var position = System.Windows.Forms.Cursor.Position;
                        NativeHelper.SetCursorPos(position.X, position.Y + 1);
                        OnMouseMove?.Invoke(new Point(position.X, position.Y + 1));
                        e.Handled = true;
                        break;
                    }
                case Key.C:
                    if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        ProcessColorCopy();
                    }
                    e.Handled = true;
                    break;
                // Any other key is marked handled when exactly one of Alt, Control or Shift is
                // held, so those shortcuts stop at the overlay.
                default:
                    if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt || System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control || System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the pixel under the cursor from the frozen snapshot (offset by the virtual-screen
        /// origin), puts its hex text on the clipboard and shows a notice. The finally block ends
        /// the session whether the copy succeeds or fails.
        /// </summary>
        internal void ProcessColorCopy()
        {
            try
            {
                var position = System.Windows.Forms.Cursor.Position;
                var text = FrozenBackground.GetPixel(position.X - System.Windows.Forms.SystemInformation.VirtualScreen.X, position.Y - System.Windows.Forms.SystemInformation.VirtualScreen.Y).ToHexString();
                System.Windows.Clipboard.SetText(text);
                NotificationManager.ShowSimpleText(string.Format(LanguageManager.Instance.Notify_ColorCopied, text));
            }
            catch (Exception exception)
            {
                LogManager.WriteExceptionToLog("SnippingTool", "ProcessColorCopy", exception, "");
                NotificationManager.ShowSimpleText("Failed to copy color");
            }
            finally
            {
                Abort();
            }
        }

        /// <summary>
        /// ReleaseAll runs first so that the overlay and the helper windows are closed and the hook
        /// is removed before the live screen is copied; otherwise the overlay could appear in the
        /// image.
        /// </summary>
        private void GetImage()
        {
            ReleaseAll();
            var area = GetInt32Rect();
            if (_isFrozen)
            {
                using (var bitmap = new Bitmap(area.Width, area.Height, PixelFormat.Format32bppArgb))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        // Maps the selection into snapshot coordinates and copies it 1:1; area
                        // (100,50) with virtual origin (-1920,0) reads from (2020,50).
                        var sourceRect = new Rectangle(area.X - System.Windows.Forms.SystemInformation.VirtualScreen.X, area.Y - System.Windows.Forms.SystemInformation.VirtualScreen.Y, area.Width, area.Height);
                        graphics.DrawImage(FrozenBackground, new Rectangle(0, 0, bitmap.Width, bitmap.Height), sourceRect, GraphicsUnit.Pixel);
                    }
                    var source = bitmap.ToImageSource() as BitmapSource;
                    OnCropResult?.Invoke(source, area);
                    return;
                }
            }
            using (var bitmap = CopyFromScreenRect(area))
            {
                var source = bitmap.ToImageSource() as BitmapSource;
                OnCropResult?.Invoke(source, area);
            }
        }

        /// <summary>
        /// The finally block unclips the cursor even if activation or the magnifier release throws.
        /// </summary>
        private void ActivateOverlay()
        {
            try
            {
                Selector.Activate();
                OnReleaseMagnifier();
            }
            finally
            {
                NativeHelper.UnClipCursor();
            }
        }

        /// <summary>
        /// The finally block always unclips the cursor and removes the mouse hook, even when
        /// closing the overlay or a release subscriber throws. It can run twice per session: once
        /// from GetImage and once from Abort.
        /// </summary>
        private void ReleaseAll()
        {
            try
            {
                Selector?.Close();
                OnRelease?.Invoke();
            }
            finally
            {
                NativeHelper.UnClipCursor();
                DeleteGlobalMouseHook();
            }
        }

        /// <summary>
        /// When an exception is given, the user is notified and the calling method's name, found
        /// one stack frame up, is logged.
        /// </summary>
        internal void Abort(Exception exception = null)
        {
            if (exception != null)
            {
                NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_FailScreenshot);
                var name = new StackFrame(1).GetMethod().Name;
                LogManager.WriteExceptionToLog("SnippingTool_Overlay", name, exception, "");
            }
            _isFrozen = false;
            Loaded = false;
            IsClicked = false;
            IsMagnifierInsideArea = false;
            HorizontalCurrent = HorizontalSnippingDirection.LeftToRight;
            VerticalCurrent = VerticalSnippingDirection.TopToBottom;
            // Selector is cleared before ReleaseAll, so the Close call there is skipped; OnRelease
            // still runs because the handlers are only cleared afterwards.
            Selector = null;
            CapturedArea = Rectangle.Empty;
            // Tells the caller that the session ended, with a null image and an empty rect. This
            // happens even after a successful result has already been delivered.
            OnCropResult?.Invoke(null, Int32Rect.Empty);
            ReleaseAll();
            OnCropResult = null;
            OnMouseMove = null;
            OnMouseLeftButtonDown = null;
            OnRelease = null;
            OnReleaseMagnifier = null;
            OnMouseWheel = null;
            _currentPoint = new Point(0.0, 0.0);
            FrozenBackground?.Dispose();
            IsSnipping = false;
        }

        /// <summary>
        /// Copies the rectangle from the desktop device context with BitBlt. The rectangle is in
        /// physical screen coordinates. Image.FromHbitmap makes a managed copy, so the GDI bitmap
        /// and DCs can then be released in reverse order of creation. The cursor is drawn on top
        /// only when captureCursor is true, offset by the rectangle's origin.
        /// </summary>
        private Bitmap CopyFromScreenRect(Int32Rect rect, bool captureCursor = false)
        {
            var desktopWindow = NativeHelper.GetDesktopWindow();
            var windowDC = NativeHelper.GetWindowDC(desktopWindow);
            var memoryDC = NativeHelper.CreateCompatibleDC(windowDC);
            var hBitmap = NativeHelper.CreateCompatibleBitmap(windowDC, rect.Width, rect.Height);
            var oldObject = NativeHelper.SelectObject(memoryDC, hBitmap);
            NativeHelper.BitBlt(memoryDC, 0, 0, rect.Width, rect.Height, windowDC, rect.X, rect.Y, CopyPixelOperation.SourceCopy);
            var bitmap = Image.FromHbitmap(hBitmap);
            NativeHelper.SelectObject(memoryDC, oldObject);
            NativeHelper.DeleteObject(hBitmap);
            NativeHelper.DeleteDC(memoryDC);
            NativeHelper.ReleaseDC(desktopWindow, windowDC);
            if (!captureCursor)
            {
                return bitmap;
            }
            var position = System.Windows.Forms.Cursor.Position;
            position.X -= rect.X;
            position.Y -= rect.Y;
            var smallBmp = CaptureCursor();
            return Superimpose(bitmap, smallBmp, position);
        }

        /// <summary>
        /// Returns null when the cursor info cannot be read, the cursor is not showing (flags other
        /// than 1), or the icon cannot be copied or inspected.
        /// </summary>
        private Bitmap CaptureCursor()
        {
            var cursorInfo = default(NativeHelper.CURSORINFO);
            cursorInfo.cbSize = Marshal.SizeOf(cursorInfo);
            if (!NativeHelper.GetCursorInfo(out cursorInfo))
            {
                return null;
            }
            if (cursorInfo.flags != 1)
            {
                return null;
            }
            var iconHandle = NativeHelper.CopyIcon(cursorInfo.hCursor);
            if (iconHandle == IntPtr.Zero)
            {
                return null;
            }
            if (!NativeHelper.GetIconInfo(iconHandle, out var iconInfo))
            {
                return null;
            }
            using (var image = Image.FromHbitmap(iconInfo.hbmMask))
            {
                // A monochrome cursor stores a mask twice as tall as it is wide: the AND mask in
                // the top half and the XOR mask in the bottom half. A white AND pixel with a black
                // XOR pixel becomes transparent, a black AND pixel takes the XOR color, and the
                // rest become the opposite of the XOR pixel. The loop reads a fixed 32×32 area.
                if (image.Height == image.Width * 2)
                {
                    var bitmap = new Bitmap(32, 32, PixelFormat.Format32bppArgb);
                    var black = Color.FromArgb(255, 0, 0, 0);
                    var white = Color.FromArgb(255, 255, 255, 255);
                    for (var i = 0; i < 32; i++)
                    {
                        for (var j = 0; j < 32; j++)
                        {
                            var andPixel = image.GetPixel(j, i);
                            var xorPixel = image.GetPixel(j, i + 32);
                            if (andPixel == white && xorPixel == black)
                            {
                                bitmap.SetPixel(j, i, Color.Transparent);
                            }
                            else if (andPixel == black)
                            {
                                bitmap.SetPixel(j, i, xorPixel);
                            }
                            else
                            {
                                bitmap.SetPixel(j, i, (xorPixel == black) ? white : black);
                            }
                        }
                    }
                    return bitmap;
                }
            }
            // Color cursors, whose mask is not twice as tall as wide, are converted straight from
            // the icon.
            return Icon.FromHandle(iconHandle).ToBitmap();
        }

        /// <summary>
        /// Draws the cursor onto largeBmp in place and returns that same bitmap.
        /// </summary>
        private Bitmap Superimpose(Bitmap largeBmp, Bitmap smallBmp, System.Drawing.Point point)
        {
            var graphics = Graphics.FromImage(largeBmp);
            graphics.CompositingMode = CompositingMode.SourceOver;
            smallBmp.MakeTransparent();
            graphics.DrawImage(smallBmp, point);
            return largeBmp;
        }

        private Int32Rect GetInt32Rect()
        {
            return new Int32Rect(CapturedArea.X, CapturedArea.Y, CapturedArea.Width, CapturedArea.Height);
        }

        /// <summary>
        /// Hook points are in physical pixels. They are divided by the DPI scale, clamped to the
        /// overlay's bounds and scaled back. At scale 1.5 with the overlay at Left 0 and width
        /// 1920, hook x 3000 becomes 2000, is clamped to 1920 and returns as 2880.
        /// </summary>
        private Point CorrectPoint(EventHook.Hooks.Point hookPoint)
        {
            var scale = DpiHelper.CurrentScale;
            var result = new Point(hookPoint.x, hookPoint.y);
            result.X /= scale.Width;
            result.Y /= scale.Height;
            var right = Selector.ActualWidth + Selector.Left;
            var bottom = Selector.ActualHeight + Selector.Top;
            if (result.X > right)
            {
                result.X = right;
            }
            if (result.X < Selector.Left)
            {
                result.X = Selector.Left;
            }
            if (result.Y > bottom)
            {
                result.Y = bottom;
            }
            if (result.Y < Selector.Top)
            {
                result.Y = Selector.Top;
            }
            result.X *= scale.Width;
            result.Y *= scale.Height;
            return result;
        }

        /// <summary>
        /// A failure is only logged; the session then continues without position updates from the
        /// hook.
        /// </summary>
        private void SetupGlobalMouseHook()
        {
            try
            {
                if (_factory == null)
                {
                    _factory = new EventHookFactory();
                }
                _watcher = _factory.GetMouseWatcher();
                _watcher.Start();
                _watcher.OnMouseInput += OnMouseEvents;
            }
            catch (Exception exception)
            {
                LogManager.WriteExceptionToLog("SnippingTool_Overlay", "SetupGlobalMouseHook", exception, "");
            }
        }

        /// <summary>
        /// Only mouse-move messages are used. The work runs on the main thread because CorrectPoint
        /// reads the overlay's WPF properties, and repeated identical points are dropped.
        /// </summary>
        private void OnMouseEvents(object s, EventHook.MouseEventArgs e)
        {
            if (e.Message != MouseMessages.WM_MOUSEMOVE)
            {
                return;
            }
            MainCommand.ExecuteInMainThread(delegate
            {
                var point = CorrectPoint(e.Point);
                if (point != _currentPoint)
                {
                    _currentPoint = point;
                    OnMouseMove?.Invoke(_currentPoint);
                }
            });
        }

        /// <summary>
        /// Stops and detaches the watcher, then disposes the factory and clears it so that the next
        /// SetupGlobalMouseHook builds a new one.
        /// </summary>
        private void DeleteGlobalMouseHook()
        {
            _watcher?.Stop();
            if (_watcher != null)
            {
                _watcher.OnMouseInput -= OnMouseEvents;
            }
            _factory?.Dispose();
            _factory = null;
        }
    }
}
