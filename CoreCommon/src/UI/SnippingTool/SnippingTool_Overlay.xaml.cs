/*
 * Full-screen overlay window that dims the screen and lets the user drag out a capture rectangle
 * for the owning SnippingTool. The tool drives it through its OnRelease, OnReleaseMagnifier and
 * OnMouseMove events, and the overlay passes keys, clicks and wheel steps back to the tool. Mouse
 * down records StartPoint and stops window hover highlighting. While IsClicked is set, moves
 * resize the selection, and mouse up records EndPoint and hands off to ProcessSnipping. Positions
 * arrive in screen pixels and are divided by DpiHelper.CurrentScale to place elements in DIPs. The
 * final selection is written back in pixels to the tool's CapturedArea.
 */
#region

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Core.Common.Helpers;
using Core.Common.Properties;
using Core.Data.Helpers;
using Core.Data.Logger;
using NativeHelpers;
using static Core.Common.Helpers.NativeHelper;
using static Core.Common.UI.SnippingTool.SnippingTool;
using Point = System.Windows.Point;

#endregion

namespace Core.Common.UI.SnippingTool
{
	public partial class SnippingTool_Overlay
	{
		#region Public Static Fields

		/// <summary>
		/// Routed command for copying a colour; ProcessColorCopy below has the executed-handler
		/// signature and forwards to the tool.
		/// </summary>
		public static readonly RoutedCommand ColorCopyCommand = new RoutedCommand("ColorCopyCommand", typeof(SnippingTool_Overlay));

		#endregion

		#region Fields

		/// <summary>
		/// Set by ReleaseCursor and never reset here; once true, the key, button and wheel handlers
		/// ignore all input.
		/// </summary>
		private bool _isReleasing;

        /// <summary>
        /// Screen pixel positions from PointToScreen, not DIPs; Release resets both to the origin.
        /// </summary>
        public Point StartPoint;
        public Point EndPoint;
		private readonly SnippingTool _instance;

		#endregion

		#region Constructors

		public SnippingTool_Overlay(SnippingTool instance, bool isFrozen = false)
		{
			InitializeComponent();

			_instance = instance;

			// Release removes each of these subscriptions, so the tool stops calling into a closed
			// window.
			_instance.OnRelease += Release;
			_instance.OnReleaseMagnifier += ReleaseCursor;
			_instance.OnMouseMove += OnMouseMoveHandle;

			// Called with nulls because the sender/EventArgs signature is only there to allow use
			// as an event handler.
			SetPosition(this, null);

			var screenBounds = ScreenHelper.GetScreenBounds();

			// May add HighlightWindow as a fourth OnMouseMove subscriber, depending on a setting.
			SetHighlighter();

			if (isFrozen)
			{
				// The frozen background is cropped to the screen bounds so the overlay shows a
				// still image of what it covers.
				var rect = new System.Drawing.Rectangle(screenBounds.Left, screenBounds.Top, screenBounds.Width, screenBounds.Height);
				using var croppedImage = MediaHelper.Crop(_instance.FrozenBackground, rect);
				GridImage.Source = croppedImage.ToImageSource();
			}

		}

		#endregion

		#region Methods

		/// <summary>
		/// Also removes HighlightWindow, even if a click already removed it. Close sits in finally,
		/// so the window closes even when cleanup throws.
		/// </summary>
		private void Release()
		{
			try
			{
				_instance.OnRelease -= Release;
				_instance.OnReleaseMagnifier -= ReleaseCursor;
				_instance.OnMouseMove -= OnMouseMoveHandle;
				_instance.OnMouseMove -= HighlightWindow;
				GridImage = null;
				StartPoint = new Point(0, 0);
				EndPoint = new Point(0, 0);
			}
			catch (Exception ex)
			{
				LogManager.WriteExceptionToLog(nameof(SnippingTool_Overlay), nameof(Release), ex);
			}
			finally
			{
				Close();
			}
		}

		private void ReleaseCursor()
		{
			// Drops the local cursor, blocks further input and makes the capture area and window
			// background fully transparent.
			ClearValue(CursorProperty);
			_isReleasing = true;
			CaptureArea.Fill = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
			Background = Brushes.Transparent;
		}

		private void OnMouseMoveHandle(Point point)
		{
			// IsClicked is set on left-button down and cleared on up, so only moves made while
			// dragging resize the selection.
			if (!_instance.IsClicked)
			{
				return;
			}

			ResizeGrid(StartPoint, point);
		}

		private void SnippingTool_Overlay_OnLoaded(object sender, RoutedEventArgs e)
		{
			RemoveWindowFromTaskSwitcher(this);
			RemoveWindowMainMenu(this);
		}

		private void SnippingTool_Overlay_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (_isReleasing || !_instance.Loaded)
			{
				return;
			}

			// The tool sees the key first, then the base WPF preview handling runs.
			_instance.ProcessKeyDown(sender, e);

			OnPreviewKeyDown(e);
		}

		private void SnippingTool_Overlay_OnMouseEnter(object sender, MouseEventArgs e)
		{
			Activate();
		}

		private void SnippingTool_Overlay_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_isReleasing || !_instance.Loaded)
			{
				return;
			}

			// Hover highlighting is switched off once a drag starts, so later moves only resize
			// the drag rectangle. IsClicked is set last, after the tool's callback.
			StartPoint = PointToScreen(e.GetPosition(this));
			_instance.OnMouseMove -= HighlightWindow;

			PrepareGrid(StartPoint);

			_instance.OnMouseLeftButtonDown?.Invoke(StartPoint);
			_instance.IsClicked = true;
		}

		private void SnippingTool_Overlay_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (_isReleasing || !_instance.Loaded)
			{
				return;
			}

			EndPoint = PointToScreen(e.GetPosition(this));
			// Cleared before ProcessSnipping so any later moves no longer resize the selection.
			_instance.IsClicked = false;

			_instance.ProcessSnipping(sender, e);
		}

		private void SnippingTool_Overlay_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (_isReleasing || !_instance.Loaded)
			{
				return;
			}

			// Right-click cancels the whole snip.
			_instance.Abort(null);
		}

		private void SnippingTool_Overlay_OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (_isReleasing || !_instance.Loaded)
			{
				return;
			}

			// Any wheel delta maps to a fixed step of ±10 whatever its size; a zero delta sends
			// nothing.
			if (e.Delta > 0)
			{
				_instance.OnMouseWheel?.Invoke(10);
			}
			else if (e.Delta < 0)
			{
				_instance.OnMouseWheel?.Invoke(-10);
			}
		}

		private void SetPosition(object sender, EventArgs e)
		{
			var screenBounds = ScreenHelper.GetScreenBounds();

			// Pixel bounds divided by scale give DIPs, e.g. a screen 3840 px wide at scale 1.5
			// gives Width 2560.
			Left = screenBounds.Left / DpiHelper.CurrentScale.Width;
			Top = screenBounds.Top / DpiHelper.CurrentScale.Height;
			Width = screenBounds.Width / DpiHelper.CurrentScale.Width;
			Height = screenBounds.Height / DpiHelper.CurrentScale.Height;

			GridImage.Width = Width;
			GridImage.Height = Height;
		}

		private void PrepareGrid(Point startPoint)
		{
			try
			{
                // Start point in DIPs is measured from the window edges, e.g. Left 0 and pixel X
                // 300 at scale 1.5 give a left offset of 200.
                startPoint.X = startPoint.X / DpiHelper.CurrentScale.Width;
                startPoint.Y = startPoint.Y / DpiHelper.CurrentScale.Height;

                var left = GetDistance(Left, startPoint.X);
                var top = GetDistance(Top, startPoint.Y);
                var bottom = GetDistance(Top + ActualHeight, startPoint.Y);

                Canvas.SetLeft(CaptureHighLighter, left);
				Canvas.SetTop(CaptureHighLighter, top);
				// The selection starts at zero size. The top strip spans the full width above the
				// start, and the bottom strip runs to the window bottom. Left and right strip
				// widths are left for ResizeGrid to set.
				CaptureArea.Width = 0;
				CaptureArea.Height = 0;

				Canvas.SetLeft(TopRect, 0);
				Canvas.SetTop(TopRect, 0);
				TopRect.Width = ActualWidth;
				TopRect.Height = top;

				Canvas.SetLeft(LeftRect, 0);
				Canvas.SetTop(LeftRect, top);

				Canvas.SetLeft(RightRect, left);
				Canvas.SetTop(RightRect, top);

				Canvas.SetLeft(BottomRect, 0);
				Canvas.SetTop(BottomRect, top);
				BottomRect.Width = ActualWidth;
				BottomRect.Height = bottom;
				var brush = new SolidColorBrush(Color.FromArgb(112, 0, 0, 0));

				// Removes the 1-unit border that hover highlighting adds.
				CaptureHighLighter.ClearValue(Border.BorderThicknessProperty);

				// Alpha 1 keeps the capture area almost invisible while giving it a non-null fill,
				// unlike the alpha 0 that ReleaseCursor sets.
				CaptureArea.Fill = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
				TopRect.Fill = brush;
				LeftRect.Fill = brush;
				RightRect.Fill = brush;
				BottomRect.Fill = brush;
			}
			catch (Exception ex)
			{
				LogManager.WriteExceptionToLog(nameof(SnippingTool_Overlay), nameof(PrepareGrid), ex);
			}
		}

		private void ResizeGrid(Point startPoint, Point currentPoint)
		{
			try
			{
				currentPoint.X = currentPoint.X / DpiHelper.CurrentScale.Width;
                currentPoint.Y = currentPoint.Y / DpiHelper.CurrentScale.Height;
                startPoint.X = startPoint.X / DpiHelper.CurrentScale.Width;
                startPoint.Y = startPoint.Y / DpiHelper.CurrentScale.Height;
                // With Shift held, the current point is squared in DIPs and the OS cursor is moved
                // back to the matching pixel position, so the pointer follows the adjusted corner.
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
				{
					GetSquarePoint(startPoint, ref currentPoint);
					SetCursorPos(Convert.ToInt32(currentPoint.X * DpiHelper.CurrentScale.Width), Convert.ToInt32(currentPoint.Y * DpiHelper.CurrentScale.Height));
				}

				var right = ActualWidth + Left;
				var bottom = ActualHeight + Top;
				var width = GetDistance(startPoint.X, currentPoint.X);
				var height = GetDistance(startPoint.Y, currentPoint.Y);

				double left;
				double top;
				double bottomGrid;
				double rightGrid;

				// The smaller X becomes the selection's left edge, whichever way the drag goes.
				// For example, start 200, current 120 and Left 0 give left 120, width 80, and a
				// right strip from 200 to the window's right.
				if (currentPoint.X > startPoint.X)
				{
					left = GetDistance(Left, startPoint.X);
					rightGrid = GetDistance(right, currentPoint.X);
					_instance.HorizontalCurrent = HorizontalSnippingDirection.LeftToRight;
				}
				else
				{
					left = GetDistance(Left, currentPoint.X);
					rightGrid = GetDistance(right, startPoint.X);
					_instance.HorizontalCurrent = HorizontalSnippingDirection.RightToLeft;
				}

				if (currentPoint.Y > startPoint.Y)
				{
					top = GetDistance(Top, startPoint.Y);
					bottomGrid = GetDistance(bottom, currentPoint.Y);
					_instance.VerticalCurrent = VerticalSnippingDirection.TopToBottom;
				}
				else
				{
					top = GetDistance(Top, currentPoint.Y);
					bottomGrid = GetDistance(bottom, startPoint.Y);
					_instance.VerticalCurrent = VerticalSnippingDirection.BottomToTop;
				}

				Canvas.SetLeft(CaptureHighLighter, left);
				Canvas.SetTop(CaptureHighLighter, top);
				CaptureArea.Width = width;
				CaptureArea.Height = height;

				// Four dim strips surround the selection: top above, left and right beside it at
				// its height, and bottom below it.
				TopRect.Height = top;

				Canvas.SetTop(LeftRect, top);
				LeftRect.Width = left;
				LeftRect.Height = height;

				Canvas.SetLeft(RightRect, left + width);
				Canvas.SetTop(RightRect, top);
				RightRect.Width = rightGrid;
				RightRect.Height = height;

				Canvas.SetTop(BottomRect, top + height);
				BottomRect.Height = bottomGrid;

				// Converted back to pixels, e.g. Left 0, canvas offset 120 and scale 1.5 give X
				// 180.
				_instance.CapturedArea.X = Convert.ToInt32((Left + Canvas.GetLeft(CaptureHighLighter)) * DpiHelper.CurrentScale.Width);
				_instance.CapturedArea.Y = Convert.ToInt32((Top + Canvas.GetTop(CaptureHighLighter)) * DpiHelper.CurrentScale.Height);
				_instance.CapturedArea.Width = Convert.ToInt32(CaptureArea.Width * DpiHelper.CurrentScale.Width);
				_instance.CapturedArea.Height = Convert.ToInt32(CaptureArea.Height * DpiHelper.CurrentScale.Height);
			}
			catch (Exception ex)
			{
				LogManager.WriteExceptionToLog(nameof(SnippingTool_Overlay), nameof(ResizeHighLighter), ex);
			}
		}

		private void ResizeHighLighter(RECT nativeRect)
		{
			try
			{
				// Hover mode moves only the highlighter and capture area and adds a border; the
				// dimming strips keep their last layout.
				var correctedRect = CorrectPosition(nativeRect);

				var left = GetDistance(Left, correctedRect.Left / DpiHelper.CurrentScale.Width);
				var top = GetDistance(Top, correctedRect.Top / DpiHelper.CurrentScale.Height);
				var width = correctedRect.Width / DpiHelper.CurrentScale.Width;
				var height = correctedRect.Height / DpiHelper.CurrentScale.Height;

				Canvas.SetLeft(CaptureHighLighter, left);
				Canvas.SetTop(CaptureHighLighter, top);
				CaptureArea.Width = width;
				CaptureArea.Height = height;
				CaptureHighLighter.BorderThickness = new Thickness(1);
			}
			catch (Exception ex)
			{
				LogManager.WriteExceptionToLog(nameof(SnippingTool_Overlay), nameof(ResizeHighLighter), ex);
			}
		}

		public void ResizeGrid(RECT nativeRect, bool highlight)
		{
			// Passes clipped pixel corners to the point overload, which converts them to DIPs
			// itself. StartPoint is not changed.
			var correctedRect = CorrectPosition(nativeRect);
			ResizeGrid(new Point(correctedRect.Left, correctedRect.Top), new Point(correctedRect.Right, correctedRect.Bottom));
			if (highlight)
			{
				CaptureHighLighter.BorderThickness = new Thickness(1);
			}
		}

		/// <summary>
		/// Clips a native rect to the overlay so a window that hangs off screen is not highlighted
		/// beyond the dimmed area. Each edge is compared in DIPs and set back in pixels.
		/// </summary>
		private RECT CorrectPosition(RECT rect)
		{
			// Example at scale 1.25 with Left 0: rect.Left −10 is −8 DIP, which is below 0, so it
			// becomes 0. A right edge past a 1536 DIP overlay is set to 1920 px.
			if (rect.Left / DpiHelper.CurrentScale.Width < Left)
			{
				rect.Left = (int)(Left * DpiHelper.CurrentScale.Width);
			}

			if (rect.Top / DpiHelper.CurrentScale.Height < Top)
			{
				rect.Top = (int)(Top * DpiHelper.CurrentScale.Height);
			}

			if (rect.Right / DpiHelper.CurrentScale.Width > Left + ActualWidth)
			{
				rect.Right = (int)((Left + ActualWidth) * DpiHelper.CurrentScale.Width);
			}

			if (rect.Bottom / DpiHelper.CurrentScale.Height > Top + ActualHeight)
			{
				rect.Bottom = (int)((Top + ActualHeight) * DpiHelper.CurrentScale.Height);
			}

			return rect;
		}

		/// <summary>
		/// Absolute difference, so argument order does not matter.
		/// </summary>
		private static double GetDistance(double first, double second)
		{
			return Math.Abs(first - second);
		}

		private void GetSquarePoint(Point p1, ref Point p2)
		{
			// The shorter side is extended by the difference, moving p2 away from p1. With p1
			// (0,0) and p2 (100,40), difference 60 moves p2.Y to 100. If that would cross the
			// overlay edge, the coordinate is set to the edge and the other one is pulled back by
			// the difference toward p1.
			var width = GetDistance(p1.X, p2.X);
			var height = GetDistance(p1.Y, p2.Y);
			var difference = Math.Max(width, height) - Math.Min(width, height);

			if (width > height)
			{
				if (p2.Y > p1.Y)
				{
					if (p2.Y + difference > Top + ActualHeight)
					{
						p2.Y = Top + ActualHeight;
						if (p2.X > p1.X)
						{
							p2.X -= difference;
						}
						else
						{
							p2.X += difference;
						}
					}
					else
					{
						p2.Y += difference;
					}
				}
				else
				{
					if (p2.Y - difference < Top)
					{
						p2.Y = Top;
						if (p2.X > p1.X)
						{
							p2.X -= difference;
						}
						else
						{
							p2.X += difference;
						}
					}
					else
					{
						p2.Y -= difference;
					}
				}
			}
			else
			{
				if (p2.X > p1.X)
				{
					if (p2.X + difference > Left + ActualWidth)
					{
						p2.X = Left + ActualWidth;
						if (p2.Y > p1.Y)
						{
							p2.Y -= difference;
						}
						else
						{
							p2.Y += difference;
						}
					}
					else
					{
						p2.X += difference;
					}
				}
				else
				{
					if (p2.X - difference < Left)
					{
						p2.X = Left;
						if (p2.Y > p1.Y)
						{
							p2.Y -= difference;
						}
						else
						{
							p2.Y += difference;
						}
					}
					else
					{
						p2.X -= difference;
					}
				}
			}
		}

		/// <summary>
		/// Only forwards to the tool.
		/// </summary>
		private void ProcessColorCopy(object sender, ExecutedRoutedEventArgs e) => _instance.ProcessColorCopy();

		private void SetHighlighter()
		{
			// Window hover highlighting is controlled by this crop setting.
			if (!Settings.Default.CropProperties.IsHighlightWindow)
			{
				return;
			}

			_instance.OnMouseMove += HighlightWindow;
		}

		private void HighlightWindow(Point point)
		{
			try
			{
				// Keeps the top-level windows whose rect contains the point. GetTopmostHwnd
				// chooses among them, and with no match the screen bounds at that point are
				// highlighted instead.
				var hwnds = TopLvlWindows
						.Where(r => r.Value.Contains(point))
						.Select(r => r.Key)
						.ToList();

				RECT rect;

				if (hwnds.Any())
				{
					var hwnd = GetTopmostHwnd(hwnds);
					rect = TopLvlWindows[hwnd];
				}
				else
				{
					rect = (RECT)ScreenHelper.GetScreenBoundsFromPoint(point);
				}

				ResizeHighLighter(rect);
			}
			catch (Exception ex)
			{
				LogManager.WriteExceptionToLog(nameof(SnippingTool_Overlay), nameof(HighlightWindow), ex);
			}
		}
		#endregion
	}
}
