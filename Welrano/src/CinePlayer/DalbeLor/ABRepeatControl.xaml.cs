/*
 * Draws a seek track with a playhead button and two A-B repeat marker buttons on a canvas, and
 * keeps each button's left offset matched to a value on a 0..Total scale through value / Total *
 * width. Mouse-down on a button records where a drag began, mouse-move turns the pointer's
 * movement into a new value, and mouse-up ends the drag; each stage raises an event carrying a
 * value. The public value setters and the drag code both go through UpdateButtonPosition, which
 * clamps the playhead between the markers and moves it along when a marker moves. Nothing is
 * placed while Total is 0, so Total needs setting before the values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Welrano.CinePlayer.DalbeLor
{
	public partial class ABRepeatControl : UserControl
	{
		/// <summary>
		/// Set on a button's mouse-down and cleared on mouse-up; while it is false, mouse-move
		/// changes nothing.
		/// </summary>
		private bool isDragInProgress = false;
		/// <summary>
		/// Pointer position and button left at mouse-down; during a move the button's new left is
		/// startPointLeft plus the pointer's movement since startDragPoint.
		/// </summary>
		private Point startDragPoint;
		private double startPointLeft;
		// A delegate for transfering the position of CurrentButton
		public event ClickToDelegate ABRepeatClickTo;
		public event DraggingDelegate ABRepeatDragging;
		public event EndDelegate EndButtonMouseUp;
		public event DragStartedDelegate DragStarted;
		public event DragOverDelegate DragOver;
		public event ResizeDelegate Resize;

		public bool IsDragInProgress
		{
			get { return isDragInProgress; }
			set { isDragInProgress = value; }
		}
		private bool isSeekable = true;
		public bool IsSeekable
		{
			set { isSeekable = value; }
			get { return isSeekable; }
		}

		public ABRepeatControl()
		{
			InitializeComponent();
			startValue = 0;
			this.SizeChanged += new SizeChangedEventHandler(ABRepeatControl_SizeChanged);
		}

		/// <summary>
		///  Save the start position of mouse and left location of button.
		/// </summary>
		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Call the base class event invocation method.
			base.OnPreviewMouseLeftButtonDown(e);

			Button b = sender as Button;

			// Record the starting point.
			startDragPoint = e.GetPosition(this);
			startPointLeft = Canvas.GetLeft(b);
			// DragStarted reports the value stored before the drag, chosen by the button's name; a
			// button with any other name starts the drag but raises nothing.
			isDragInProgress = true;
			// transfer the value to outside
			if (DragStarted != null)
				if (b.Name.Equals("CurrentButton"))
					DragStarted.Invoke(currentValue);
				else if (b.Name.Equals("StartButton"))
					DragStarted.Invoke(startValue);
				else if (b.Name.Equals("EndButton"))
					DragStarted.Invoke(endValue);
		}

		/// <summary>
		/// Hides the base ActualWidth, so every value-to-pixel conversion in this class uses the
		/// width without horizontal margins; e.g. a 220-wide control with a margin of 10 on each
		/// side maps values over 200 pixels.
		/// </summary>
		public double ActualWidth
		{
			get
			{
				return base.ActualWidth - this.Margin.Left - this.Margin.Right;
			}
		}

		/// <summary>
		/// Raises Resize, gives an unset end value the value Total, then places all three buttons
		/// by plain proportion for the new width.
		/// </summary>
		private void ABRepeatControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
            if (Resize != null)
            {
                Resize();
            }
			// Through the clamping setter, EndValue = Total puts the end marker at the right edge.
			if (endValue == 0)
				EndValue = Total;
			UpdateButtonPosition_Resize(StartButton, startValue);
			UpdateButtonPosition_Resize(EndButton, endValue);
			UpdateButtonPosition_Resize(CurrentButton, currentValue);
		}

		private void MouseLeftButtonDown_ClickToRect(object sender, MouseButtonEventArgs e)
		{
			if (!isSeekable)
				return;
			// A click on the track rectangle moves the playhead; e.g. X 50 on a 200-wide track
			// with Total 100 gives 25. The reported value is read back from the canvas after
			// clamping, so it can differ from the click.
			if (sender is System.Windows.Shapes.Rectangle)
			{
				this.UpdateButtonPosition(CurrentButton, e.GetPosition(this).X / this.ActualWidth * total);
				if (ABRepeatClickTo != null)
					ABRepeatClickTo.Invoke((Canvas.GetLeft(CurrentButton) / this.ActualWidth) * total);
			}
		}

		/// <summary>
		/// Only when the left mouse is pressed would change the button position in time.
		/// </summary>
		private void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (!isSeekable)
				return;
			// We're only interested in the mouse events when 
			// the left mouse button is pressed down.
			Button b = sender as Button;
			if (b == null)
			{
				return;
			}
			if (!isDragInProgress)
			{
				// No drag has started.
				return;
			}

			// Call the base class event invocation method.
			base.OnPreviewMouseMove(e);

			Point p = e.GetPosition(this);
			// pointX is the new left in pixels, turned back into a value for clamping; e.g. left
			// 40, pointer moved 20 right, width 200 and Total 100 give 30.
			double pointX = startPointLeft + p.X - startDragPoint.X;
			// Change position of the button.
			this.UpdateButtonPosition(b, pointX * Total / ActualWidth);

			// Set the offset of the element.
			if (ABRepeatDragging != null)
				if (b.Name.Equals("StartButton"))
					ABRepeatDragging.Invoke(Canvas.GetLeft(StartButton) / ActualWidth * total);
				else
					ABRepeatDragging.Invoke(Canvas.GetLeft(CurrentButton) / ActualWidth * Total);

			
		}

		/// <summary>
		/// when the Mouse is up, 
		/// </summary>
		private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Call the base class event invocation method.
			base.OnPreviewMouseUp(e);

			Button b = sender as Button;
			if (b == null)
				return;
			// Cleared before DragOver runs, so its handlers see no drag in progress.
			isDragInProgress = false;
			// transfer the value to outside
			if (DragOver != null)
			{
				if (b.Name.Equals("CurrentButton"))
					DragOver.Invoke(ButtonID.Current, (Canvas.GetLeft(CurrentButton) / ActualWidth) * Total);
				else if (b.Name.Equals("StartButton"))
					DragOver.Invoke(ButtonID.Start, (Canvas.GetLeft(StartButton) / ActualWidth) * Total);
				else if (b.Name.Equals("EndButton"))
					DragOver.Invoke(ButtonID.End, (Canvas.GetLeft(EndButton) / ActualWidth) * Total);
			}
			if (b.Name.Equals("EndButton") && EndButtonMouseUp != null)
			{
				EndButtonMouseUp.Invoke();
			}
		}

		#region setter and getter

		private double currentValue;
		private double startValue;
		private double endValue;
		private double total;

		public double CurrentValue
		{
			get { return currentValue; }
			set
			{
				currentValue = value;
				this.UpdateButtonPosition(CurrentButton, currentValue);
			}
		}
		public double StartValue
		{
			get { return startValue; }
			set
			{
				startValue = value;
				this.UpdateButtonPosition(StartButton, startValue);
			}
		}
		public double EndValue
		{
			get { return endValue; }
			set
			{
				endValue = value;
				this.UpdateButtonPosition(EndButton, endValue);
			}
		}
		public double Total
		{
			get { return total; }
			set { total = value; }
		}
		#endregion

		/// <summary>
		/// Update value of button position
		/// </summary>
		private void UpdateButtonPosition(Button btn, double newValue)
		{
			if (total == 0)
				return;
			// With both A-B markers hidden, the markers do not move; the playhead still does.
			if (btn != CurrentButton && (StartButton.Visibility == Visibility.Hidden) && (EndButton.Visibility == Visibility.Hidden))
				return;
			// e.g. value 25, Total 100 and width 200 give an offset of 50.
			double offset = (newValue / total) * ActualWidth;
			switch (btn.Name)
			{
				case "StartButton":
					{
						// The start marker stays between 0 and the end marker's left; inside that
						// range the playhead jumps to it.
						if (offset <= 0)
						{
							Canvas.SetLeft(btn, 0);
							startValue = 0;
						}
						else if (offset >= Canvas.GetLeft(EndButton))
						{
							Canvas.SetLeft(btn, Canvas.GetLeft(EndButton));
							startValue = (Canvas.GetLeft(EndButton)/ActualWidth) * total;
						}
						else
						{
							Canvas.SetLeft(CurrentButton, offset);
							currentValue = newValue;
							Canvas.SetLeft(btn, offset);
							startValue = newValue;
						}
						break;
					}
				case "CurrentButton":
					{
						// The playhead stays between the start marker and 30 pixels before the end
						// marker, checked in that order; e.g. with the end marker at 180, width
						// 200 and Total 100, an offset of 160 becomes 150, value 75. Reaching that
						// limit raises EndButtonMouseUp while the end marker is visible.
						if (offset <= Canvas.GetLeft(StartButton))
						{
							Canvas.SetLeft(btn, Canvas.GetLeft(StartButton));
							currentValue = (Canvas.GetLeft(StartButton) / ActualWidth) * total;
						}
						else if (offset >= (Canvas.GetLeft(EndButton) - 30))
						{
							Canvas.SetLeft(btn, (Canvas.GetLeft(EndButton)-30));
							currentValue = ((Canvas.GetLeft(EndButton)-30) / ActualWidth) * total;
							if (EndButtonMouseUp != null && EndButton.Visibility == Visibility.Visible)
								EndButtonMouseUp.Invoke();
						}
						else if (offset >= ActualWidth)
						{
							Canvas.SetLeft(btn, ActualWidth);
							currentValue = total;
						}
						else if (offset <= 0)
						{
							Canvas.SetLeft(btn, 0);
							currentValue = 0;
						}
						else
						{
							Canvas.SetLeft(btn, offset);
							currentValue = newValue;
						}
						break;
					}
				case "EndButton":
					{
						// The end marker stays between the start marker and the full width; inside
						// that range the playhead is put 30 pixels before it.
						if (offset <= Canvas.GetLeft(StartButton))
						{
							Canvas.SetLeft(btn, Canvas.GetLeft(StartButton));
							endValue = (Canvas.GetLeft(StartButton) / ActualWidth) * total;
						}
						else if (offset >= ActualWidth)
						{
							Canvas.SetLeft(btn, ActualWidth);
							endValue = total;
						}
						else
						{
							Canvas.SetLeft(btn, offset);
							Canvas.SetLeft(CurrentButton, offset - 30);
							currentValue = ((offset - 30) / ActualWidth) * total;
							endValue = newValue;
						}
						break;
					}
			}
		}

		/// <summary>
		/// Places the button by plain proportion without clamping or changing stored values; while
		/// both markers are hidden it skips every button, the playhead included.
		/// </summary>
		private void UpdateButtonPosition_Resize(Button btn, double newValue)
		{
			if (total == 0)
				return;
			if ((StartButton.Visibility == Visibility.Hidden) && (EndButton.Visibility == Visibility.Hidden))
				return;
			double offset = (newValue / total) * ActualWidth;
			Canvas.SetLeft(btn, offset);
		}

		/// <summary>
		/// The method invoked by outside app.
		/// </summary>
		public void SetRepeatButtonState(Boolean enable)
		{
			if (enable)
			{
				StartButton.Visibility = Visibility.Visible;
				EndButton.Visibility = Visibility.Visible;
			}
			else
			{
				StartButton.Visibility = Visibility.Hidden;
				EndButton.Visibility = Visibility.Hidden;
				this.Reset();
			}

		}
		/// <summary>
		/// Puts the markers back at 0 and Total; the playhead and currentValue stay where they are.
		/// </summary>
		public void Reset()
		{
			Canvas.SetLeft(StartButton, 0);
			startValue = 0;
			Canvas.SetLeft(EndButton, this.ActualWidth);
			endValue = total;
		}
     }
}
