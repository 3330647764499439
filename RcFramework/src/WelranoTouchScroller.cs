/*
 * Horizontal carousel panel that lays its children in one row of equal ChildSize slots and slides
 * them so that the child at CurrentItem sits centred in the visible width. Each child carries two
 * attached points, a drawn ChildLocation and a ChildTargetLocation. Input handlers and the
 * item-editing methods only rewrite targets, while a per-frame CompositionTarget.Rendering
 * callback eases every drawn location toward its target, which re-arranges the panel. Dragging
 * moves targets with the pointer, and on release a decaying _speed decides how many items to
 * throw. Clicks, the wheel and keys pick a target index directly. That index sits in _targetItem
 * until motion dies down and is then copied into CurrentItem, after which the resting current
 * child gets IsSelected and Return raises Launch for it.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace PelvaNia.Framework
{
    public class WelranoTouchScroller : Panel
    {
        /// <summary>
        /// Fraction of _speed removed on every rendered frame; with .9 only a tenth survives each
        /// frame, e.g. 50 → 5 → 0.5 → 0.05, which then falls under the .1 cutoff in
        /// UpdateElementPositions.
        /// </summary>
        private double _speedFalloff = .9;
        private double _speedModifier = 75;
        /// <summary>
        /// Index the strip is heading for, -1 until the first measure with children; CurrentItem
        /// lags behind it while the strip moves.
        /// </summary>
        private int _targetItem = -1;
        private DateTime dtRender1 = DateTime.MinValue;
        private DateTime dtRender2 = DateTime.MinValue;

        /// <summary>
        /// Left x a child needs to appear centred; computed in MeasureOverride and the anchor of
        /// every target layout.
        /// </summary>
        double _centerOffset;
        double _visibleWidth;
        /// <summary>
        /// Pointer position of the previous drag step; each move only adds the difference from it.
        /// </summary>
        Point _previousLoc;
        /// <summary>
        /// Share of the remaining gap each child covers per frame: Inertia while the button is
        /// held, ThrownInertia after release and for programmatic moves.
        /// </summary>
        double _currentInertia;
        /// <summary>
        /// Drag distance summed per move and shrunk every frame, so at release it mostly reflects
        /// the last few frames of motion and acts as a throw velocity.
        /// </summary>
        double _speed;
        /// <summary>
        /// Set once |_speed| passes 10 during a drag; on release it tells a throw from a click.
        /// </summary>
        bool _mouseMoved;
        /// <summary>
        /// A single delegate instance is kept so the handler added to CompositionTarget.Rendering
        /// is the same one removed again.
        /// </summary>
        readonly EventHandler CompositionTarget_RenderingHandler;

        public WelranoTouchScroller()
        {
            CompositionTarget_RenderingHandler = new EventHandler(CompositionTarget_Rendering);

            // ClipToBounds hides children slid outside the strip; Focusable lets the Focus call in
            // the mouse-down handler route key presses here.
            this.ClipToBounds = true;
            this.Focusable = true;
            this.Loaded += new RoutedEventHandler(TouchScroller_Loaded);
            this.Unloaded += new RoutedEventHandler(TouchScroller_Unloaded);
            // Preview (tunnelling) events reach the panel before its children, so a drag is
            // tracked even over children that handle the mouse.
            this.PreviewMouseMove += new MouseEventHandler(TouchScroller_MouseMove);
            this.PreviewMouseDown += new MouseButtonEventHandler(TouchScroller_MouseDown);
            this.PreviewMouseUp += new MouseButtonEventHandler(TouchScroller_MouseUp);
            this.MouseLeave += new MouseEventHandler(TouchScroller_MouseLeave);
            this.MouseEnter += new MouseEventHandler(TouchScroller_MouseEnter);
            this.MouseWheel += new MouseWheelEventHandler(WelranoTouchScroller_MouseWheel);
            this.PreviewKeyDown += new KeyEventHandler(WelranoTouchScroller_PreviewKeyDown);
        }

        void WelranoTouchScroller_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled is set first and cleared only for keys without an action, so every listed
            // key is consumed even when nothing moves.
            if (e != null)
            {
                e.Handled = true;
                if (e.Key == System.Windows.Input.Key.Left)
                {
                    AutoScroll(-1, 1);
                }
                else if (e.Key == System.Windows.Input.Key.Right)
                {
                    AutoScroll(1, 1);
                }
                else if (e.Key == System.Windows.Input.Key.Return)
                {
                    // Return launches only when CurrentItem indexes an existing child, which
                    // excludes -1 and indices left stale by removals.
                    if (CurrentItem >= 0 && CurrentItem < this.InternalChildren.Count)
                        InitiateLaunchSequence(this.InternalChildren[CurrentItem]);
                }
                else if (e.Key == System.Windows.Input.Key.Home)
                {
                    // The current position is passed as a fraction of the strip, e.g. item 2 of 5
                    // gives 2/4 = .5, and Scroll is asked for 0 (first item centred) or 1 (last
                    // item centred).
                    this.Scroll((double)CurrentItem / (this.InternalChildren.Count - 1), 0);
                }
                else if (e.Key == System.Windows.Input.Key.End)
                {
                    this.Scroll((double)CurrentItem / (this.InternalChildren.Count - 1), 1);
                }
                else if (e.Key == System.Windows.Input.Key.Prior)
                {
                    // Key.Prior and Key.Next are Page Up and Page Down; they move by PageSize
                    // items.
                    this.PageUp();
                }
                else if (e.Key == System.Windows.Input.Key.Next)
                {
                    this.PageDown();
                }
                else
                    e.Handled = false;
            }
        }

        #region events

        void TouchScroller_Loaded(object sender, RoutedEventArgs e)
        {
            // The strip starts with the slower thrown easing.
            _currentInertia = this.ThrownInertia;
            // A transparent background makes empty areas hit-testable, so a drag can start between
            // or beside children.
            this.Background = Brushes.Transparent;
            // Per-frame animation runs only while loaded; Unloaded removes the same delegate.
            CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
        }

        void TouchScroller_Unloaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
        }

        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            this.UpdateElementPositions();
        }

        void TouchScroller_MouseMove(object sender, MouseEventArgs e)
        {
            // Only left-button drags move the strip.
            if ((e != null) && (e.LeftButton == MouseButtonState.Pressed))
            {
                e.Handled = true;
                Point position = e.GetPosition(this);
                // _speed and the target shift both use the raw step from _previousLoc; a 15 px
                // step right adds 15 to _speed and moves the targets 15 px right.
                _speed += e.GetPosition(this).X - _previousLoc.X;

                if (Math.Abs(_speed) > 10)
                    _mouseMoved = true;

                if (this.InternalChildren.Count > 0)
                {
                    // A drag clears IsSelected from the current child; UpdateElementPositions sets
                    // it again once the strip rests and the button is up.
                    if (CurrentItem >= 0 && CurrentItem < this.InternalChildren.Count)
                        SetIsSelected(this.InternalChildren[CurrentItem], false);

                    // Only the first and last targets are shifted here, to test the move before
                    // applying it to every child.
                    Point firstLoc = (Point)this.InternalChildren[0].GetValue(ChildTargetLocationProperty);
                    firstLoc.X = firstLoc.X + (e.GetPosition(this).X - _previousLoc.X);
                    Point lastLoc = (Point)this.InternalChildren[this.InternalChildren.Count - 1].GetValue(ChildTargetLocationProperty);
                    lastLoc.X = lastLoc.X + (e.GetPosition(this).X - _previousLoc.X);

                    // The move is accepted only while the strip still spans the centre: the first
                    // target must stay left of _centerOffset and the last right of it. With
                    // CurrentItem 0 the first target equals _centerOffset, so any drag to the
                    // right is refused; with a single child both conditions can't hold and
                    // dragging does nothing.
                    if (firstLoc.X < _centerOffset && lastLoc.X > _centerOffset)
                    {
                        // Targets are rebuilt contiguously from the shifted first x, one
                        // ChildSize.Width apart.
                        Double x = firstLoc.X;
                        foreach (UIElement child in this.InternalChildren)
                        {
                            child.SetValue(ChildTargetLocationProperty, new Point(x, 0));
                            x += ChildSize.Width;
                        }
                    }
                }

                // Updated even when the move was refused, so refused distance is not carried into
                // the next step.
                _previousLoc = e.GetPosition(this);
            }
        }

        void TouchScroller_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((e != null) && (e.ChangedButton == MouseButton.Left))
            {
                _speed = 0;
                // While the button is held, children close Inertia (default .8) of their gap each
                // frame, so the strip follows the pointer closely.
                _currentInertia = this.Inertia;
                _mouseMoved = false;
                _previousLoc = e.GetPosition(this);
                e.Handled = true;
                // Focus is taken so the PreviewKeyDown handler receives later key presses.
                this.Focus();
            }
        }

        void TouchScroller_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A null e comes from the mouse-leave handler and is treated as a left-button release
            // at an unknown point.
            if ((e != null) && (e.ChangedButton != MouseButton.Left))
                return;

            if (e != null)
            {
                Point loc = e.GetPosition(this);
            }

            if (this.IsEnabled)
            {
                if (_mouseMoved)
                {
                    // After release children glide with ThrownInertia (default .22).
                    _currentInertia = this.ThrownInertia;
                    // Each 10.66 pixels of drag counts as one item; for example a drag of +32
                    // gives itemShift 3, so the target moves three items left of CurrentItem.
                    if (Math.Abs(_speed) >= 10.66)
                    {
                        int itemShift = (int)(_speed / 10.66);
                        // Clamps the shift so the target stays in range: with CurrentItem 1 and
                        // itemShift 4 the shift becomes 1 and the target 0; a large negative shift
                        // is cut down to reach the last index.
                        if (CurrentItem - itemShift < 0)
                            itemShift = CurrentItem;
                        else if (CurrentItem - itemShift >= this.InternalChildren.Count)
                            itemShift = -(this.InternalChildren.Count - 1 - CurrentItem);
                        // A throw never moves more than PageSize items, e.g. 3 when a 1200 px view
                        // shows 400 px children.
                        if (itemShift < -PageSize)
                            itemShift = -PageSize;
                        else if (itemShift > PageSize)
                            itemShift = PageSize;
                        // The throw is counted from CurrentItem, which stays at its pre-drag value
                        // during the drag, not from where the strip was dragged to.
                        SetNewTarget(CurrentItem - itemShift);
                    }
                    else
                        this.SnapToClosestItem();
                }
                else
                {
                    try
                    {
                        if (e != null)
                        {
                            // A click without dragging hit-tests the drawn locations, and the
                            // child under the pointer becomes the new target.
                            int index = IndexFromPoint(e.GetPosition(this));
                            if (index > -1)// item found
                            {
                                _currentInertia = this.ThrownInertia;
                                if (index != CurrentItem)
                                    this.SetNewTarget(index);
                            }
                        }
                        else
                        {
                            // With a null e, a release outside the panel without a throw, the
                            // strip snaps to whichever target lies nearest the centre.
                            this.SnapToClosestItem();
                        }
                    }
                    catch (Exception)
                    {
                        // happen sometimes but isnt a problem
                    }
                }
                // Drag state is reset only while enabled; a disabled panel keeps it until the next
                // mouse-down.
                _mouseMoved = false;
                _speed = 0;
                if (e != null)
                    e.Handled = true;
            }
        }

        private void SetNewTarget(int index)
        {
            // Out-of-range indices, including -1, leave every target untouched.
            if ((index >= 0) && (index < this.InternalChildren.Count))
            {
                if (CurrentItem >= 0 && CurrentItem < this.InternalChildren.Count)
                    SetIsSelected(this.InternalChildren[CurrentItem], false);

                _targetItem = index;

                // Targets are laid out so the child at index starts at _centerOffset: with centre
                // 400, width 400 and index 2 the children start at -400, 0, 400, 800 and so on.
                double x = _centerOffset - ((double)index * ChildSize.Width);

                foreach (UIElement child in this.InternalChildren)
                {
                    child.SetValue(ChildTargetLocationProperty, new Point(x, 0));
                    x += ChildSize.Width;
                }
            }
        }

        private int IndexFromPoint(Point point)
        {
            // The x is clamped to [0, Width] and then mapped onto the drawn strip, from the first
            // child's left edge to the last child's right edge; outside that span -1 is returned.
            if (point.X < 0)
            {
                point.X = 0;
            }
            else if (point.X > this.Width)
            {
                point.X = this.Width;
            }

            int index = -1;
            Point p = (Point)this.InternalChildren[0].GetValue(ChildLocationProperty);
            Point end = (Point)this.InternalChildren[this.InternalChildren.Count - 1].GetValue(ChildLocationProperty);

            end.X += ChildSize.Width;

            if ((point.X >= p.X) && (point.X <= end.X))
            {
                // Example: first child drawn at -250, width 400, x 300 → floor(550 / 400) = 1.
                index = (int)Math.Floor((point.X - p.X) / ChildSize.Width);
            }

            return index;
        }

        private void SnapToClosestItem()
        {
            // Starting at one child width means only targets closer than that to the centre can
            // win; if none does, nothing changes.
            double closest = ChildSize.Width;
            int closestIndex = -1;

            foreach (UIElement child in this.InternalChildren)
            {
                Point p = (Point)child.GetValue(ChildTargetLocationProperty);
                if (Math.Abs(p.X - _centerOffset) < Math.Abs(closest))
                {
                    closest = p.X - _centerOffset;
                    closestIndex = this.InternalChildren.IndexOf(child);
                }
                // Targets increase left to right, so once one lies beyond centre plus a width the
                // rest are farther and the scan stops. Example: centre 400, width 400, targets 150
                // and 550 give distances 250 and 150, so the second is chosen.
                if (p.X > _centerOffset + ChildSize.Width)
                {
                    break;
                }
            }

            if (closestIndex >= 0)
            {
                SetNewTarget(closestIndex);
            }
        }

        void TouchScroller_MouseLeave(object sender, MouseEventArgs e)
        {
            if ((e != null) && (e.LeftButton == MouseButtonState.Pressed))
            {
                Point loc = e.GetPosition(this);
                e.Handled = true;
                // Leaving with the button held ends the drag at once by running the release logic
                // with a null argument.
                TouchScroller_MouseUp(sender, null);
            }
        }

        void TouchScroller_MouseEnter(object sender, MouseEventArgs e)
        {
            if ((e != null) && (e.LeftButton == MouseButtonState.Pressed))
            {
                e.Handled = true;
                _mouseMoved = false;
                _speed = 0;
                // Re-entering with the button held starts a fresh drag from the entry point, but
                // with ThrownInertia rather than Inertia.
                _currentInertia = this.ThrownInertia;
                _previousLoc = e.GetPosition(this);
            }
        }

        void WelranoTouchScroller_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
                // A positive wheel delta steps to the previous item; zero or negative steps to the
                // next.
                if (e.Delta > 0)
                {
                    AutoScroll(-1, 1);
                }
                else
                {
                    AutoScroll(1, 1);
                }
            }
        }

        void InitiateLaunchSequence(UIElement ItemLaunched)
        {
            // The child is passed as the event source; with Direct routing only handlers on this
            // panel receive it.
            RaiseEvent(new RoutedEventArgs(LaunchEvent, ItemLaunched));
        }
        #endregion

        #region Layout

        protected override Size MeasureOverride(Size availableSize)
        {
            // Available width becomes the visible width used for centring and PageSize.
            _visibleWidth = availableSize.Width;

            _speedModifier = _visibleWidth / 10.66;

            // Example: width 1200 and child width 400 give _centerOffset 400, so a centred child
            // spans 400 to 800.
            _centerOffset = _visibleWidth * .5 - (ChildSize.Width * .5);

            // first time
            if (CurrentItem == -1 && this.InternalChildren.Count > 0)
            {
                // Setting CurrentItem runs OnCurrentItemChanged, which lays the targets around
                // item 0 before the loop below.
                CurrentItem = _targetItem = 0;
            }

            int i = 0;
            foreach (UIElement child in this.InternalChildren)
            {
                // don't set the locations if they have already been set
                if (child.ReadLocalValue(ChildLocationProperty) == DependencyProperty.UnsetValue)
                {
                    // A child without a location is placed straight at its slot relative to
                    // CurrentItem: with CurrentItem 2 the child at index 4 starts two widths right
                    // of centre. Children that already have a location keep it and glide to any
                    // new target.
                    child.SetValue(ChildLocationProperty, new Point(((double)i - CurrentItem) * ChildSize.Width + _centerOffset, 0));
                }

                if (child.ReadLocalValue(ChildTargetLocationProperty) == DependencyProperty.UnsetValue)
                {
                    child.SetValue(ChildTargetLocationProperty, new Point(((double)i - CurrentItem) * ChildSize.Width + _centerOffset, 0));
                }

                // Every child is measured at the fixed ChildSize, whatever space is available.
                child.Measure(ChildSize);
                i++;
            }

            // The panel asks for the full visible width and exactly one child's height.
            return new Size(_visibleWidth, ChildSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in this.InternalChildren)
            {
                // Reads the local value MeasureOverride set; each child is placed at its drawn
                // location with the fixed ChildSize.
                child.Arrange(new Rect((Point)child.ReadLocalValue(ChildLocationProperty), ChildSize));
            }

            return finalSize;
        }
        #endregion

        #region Element Location

        /// <summary>
        /// Runs on every frame: each child's drawn x moves toward its target by _currentInertia of
        /// the gap and snaps once within half a pixel. With .22 a 100 px gap becomes 78, then 60.8,
        /// and so on.
        /// </summary>
        private void UpdateElementPositions()
        {
            bool unsetLocations = false;
            // update the element positions with their target positions all at once.
            foreach (UIElement child in this.InternalChildren)
            {
                Point cloc = (Point)child.GetValue(ChildLocationProperty);
                Point tloc = (Point)child.GetValue(ChildTargetLocationProperty);
                double delta = cloc.X - tloc.X;

                if (delta != 0)
                {
                    if (Math.Abs(delta) > .5)
                        cloc.X -= (delta * _currentInertia);
                    else
                        cloc.X = tloc.X;
                    child.SetValue(ChildLocationProperty, cloc);
                    unsetLocations = true;
                }
            }

            // _speed decays here even during a drag, which is what turns the summed drag distance
            // into a recent-velocity measure.
            if (Math.Abs(_speed) > .1)
                _speed -= (_speed * _speedFalloff);
            else
            {
                // The target is committed to CurrentItem only after motion has died down; the
                // assignment re-runs SetNewTarget for that index.
                if (CurrentItem != _targetItem)
                    CurrentItem = _targetItem;
                _speed = 0;
            }

            // update selected status
            if (!unsetLocations)
            {
                if (CurrentItem >= 0 && CurrentItem < this.InternalChildren.Count)
                {
                    // IsSelected is set only when no child moved this frame and the left button is
                    // up.
                    if (System.Windows.Input.Mouse.LeftButton != MouseButtonState.Pressed)
                        SetIsSelected(this.InternalChildren[CurrentItem], true);
                }
            }
        }
        #endregion

        #region Collection changes
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            #region for removing children
            if (visualRemoved != null)
            {
                // A removed child loses both locations. Every remaining child loses its target, so
                // MeasureOverride re-lays targets around CurrentItem while drawn locations stay
                // and the children slide.
                visualRemoved.ClearValue(ChildLocationProperty);
                visualRemoved.ClearValue(ChildTargetLocationProperty);

                foreach (UIElement child in this.InternalChildren)
                {
                    if (child != null)
                        child.ClearValue(ChildTargetLocationProperty);
                }
            }
            #endregion
            #region for adding children
            else if (visualAdded != null)
            {
                // For an added child, only targets from its index onward are cleared; children
                // before it keep theirs.
                int start = this.InternalChildren.IndexOf((UIElement)visualAdded);
                for (int i = start; i < this.InternalChildren.Count; i++)
                {
                    UIElement child = this.InternalChildren[i];
                    if (child != null)
                        child.ClearValue(ChildTargetLocationProperty);
                }
            }
            #endregion
            // Remeasuring rebuilds cleared targets and gives new children their first locations.
            this.InvalidateMeasure();
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        public void Clear()
        {
            this.InternalChildren.Clear();
            // -1 makes the next measure with children start again at item 0; OnCurrentItemChanged
            // ignores -1.
            _targetItem = CurrentItem = -1;
        }

        public int Count { get { return this.InternalChildren.Count; } }

        public int IndexOf(UIElement item) { return this.InternalChildren.IndexOf(item); }

        public void RemoveItem(UIElement itemToRemove)
        {
            _currentInertia = this.ThrownInertia;
            int i = this.InternalChildren.IndexOf(itemToRemove);
            // If the removed child is at or before the current one, the target steps back one to
            // keep the same child centred. With A B C D and C current, removing A targets index 1,
            // still C; removing C itself targets B. CurrentItem follows later through
            // UpdateElementPositions.
            if (CurrentItem != -1 && i >= 0 && i <= CurrentItem)
            {
                if (CurrentItem >= 0 && CurrentItem < this.InternalChildren.Count)
                    SetIsSelected(this.InternalChildren[CurrentItem], false);
                _targetItem = CurrentItem - 1;
                if (_targetItem < 0)
                    _targetItem = 0;
            }
            this.InternalChildren.Remove(itemToRemove);
            // The child at the target is marked selected at once, not after the strip settles.
            if (_targetItem >= 0 && _targetItem < this.InternalChildren.Count)
                SetIsSelected(this.InternalChildren[_targetItem], true);
        }

        public void InsertItem(int index, UIElement itemToInsert)
        {
            _currentInertia = this.ThrownInertia;
            bool reset = false;
            // Inserting at or before the current index pushes the current child one slot right, so
            // the target follows it: with current 2, inserting at 0 targets 3.
            if (CurrentItem != -1 && index >= 0 && index <= CurrentItem)
            {
                reset = true;
                if (CurrentItem >= 0 && CurrentItem < this.InternalChildren.Count)
                    SetIsSelected(this.InternalChildren[CurrentItem], false);
                _targetItem = CurrentItem + 1;
                // The cap uses the count before inserting, which after insertion is the last
                // index.
                if (_targetItem > this.InternalChildren.Count)
                    _targetItem = this.InternalChildren.Count;
            }
            this.InternalChildren.Insert(index, itemToInsert);
            if (reset)
            {
                if(_targetItem >= 0 && _targetItem < this.InternalChildren.Count)
                    SetIsSelected(this.InternalChildren[_targetItem], true);
            }
        }

        public void InsertItem(UIElement itemToInsert)
        {
            // Appends at the end, which never changes the target.
            this.InsertItem(this.InternalChildren.Count, itemToInsert);
        }

        public void ReplaceItem(int index, UIElement item)
        {
            // RemoveAt and Insert each pass through OnVisualChildrenChanged, clearing targets so
            // the new child is laid out afresh.
            this.InternalChildren.RemoveAt(index);
            this.InternalChildren.Insert(index,item);
            // Replacing the current child marks its replacement selected at once.
            if (index == CurrentItem)
                SetIsSelected(this.InternalChildren[index], true);
        }

        public void ReplaceItems(List<UIElement> items, int index, int offset, int count)
        {
            // An index past the end is clamped to the count, so the items are appended.
            if (index > this.InternalChildren.Count)
                index = this.Children.Count;

            // Nothing is copied when items is null or offset falls outside it.
            if (items == null || offset < 0 || offset >= items.Count)
                return;

            // count is cut to the items left after offset: 10 items, offset 7, count 5 gives 3
            // items, indices 7 to 9.
            if (offset + count >= items.Count)
                count = items.Count - offset;

            // Frame updates pause during the batch and resume only if loaded; otherwise the Loaded
            // handler subscribes later.
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;

            for (int a = index; a < index + count; ++a )
            {
                if (a < this.InternalChildren.Count)
                {
                    ReplaceItem(a, items[offset++]);
                }
                else // the index is past the end, so the items are appended
                {
                    this.InternalChildren.Add(items[offset++]);
                }
            }

            if (this.IsLoaded)
                CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
        }
        #endregion

        #region Navigation

        /// <summary>
        /// Direction 1 moves forward and any other value backward; amount is clipped at the ends,
        /// e.g. 10 items, current 8, forward 3 gives target 9. When already at the end it returns
        /// without changing anything.
        /// </summary>
        public void AutoScroll(int Direction, int amount)
        {
            int newTarget = _targetItem;
            if (Direction == 1)
            {
                if (CurrentItem == this.InternalChildren.Count - 1)
                    return;
                if (CurrentItem + amount > this.InternalChildren.Count - 1)
                    amount = this.InternalChildren.Count - 1 - CurrentItem;
                newTarget = CurrentItem + amount;

            }
            else
            {
                if (CurrentItem == 0)
                    return;
                if (CurrentItem - amount < 0)
                    amount = CurrentItem;
                newTarget = CurrentItem - amount;
            }
            // Programmatic moves use the slower ThrownInertia.
            _currentInertia = this.ThrownInertia;
            SetNewTarget(newTarget);
        }

        /// <summary>
        /// Percentages run from 0 (first item centred) to 1 (last item centred); newPercent is
        /// clamped to that range.
        /// </summary>
        public void Scroll(double oldPercent, double newPercent)
        {
            if (newPercent < 0)
            {
                newPercent = 0;
            }
            if (newPercent > 1)
            {
                newPercent = 1;
            }

            // totalWidth is the distance between the first and last child's left edges: 5 children
            // of 400 give 1600.
            double totalWidth = (this.ChildSize.Width * (this.InternalChildren.Count - 1));
            // _speed gets the jump distance, so CurrentItem is committed only after it decays in
            // UpdateElementPositions.
            _speed = (newPercent - oldPercent) * totalWidth;

            // Example: newPercent .5 with totalWidth 1600 puts the first child at _centerOffset -
            // 800, which centres index 2.
            double x = _centerOffset - (newPercent * totalWidth);

            if (this.InternalChildren.Count > 0)
            {
                foreach (UIElement child in this.InternalChildren)
                {
                    child.SetValue(ChildTargetLocationProperty, new Point(x, 0));
                    x += ChildSize.Width;
                }
            }

            // The snap turns the percentage layout into a concrete target item and sets
            // _targetItem.
            this.SnapToClosestItem();
        }

        public void PageUp()
        {
            // Pages back by as many whole children as fit in the view.
            this.AutoScroll(-1, this.PageSize);
        }

        public void PageDown()
        {
            this.AutoScroll(1, this.PageSize);
        }
        #endregion

        #region ChildLocation

        /// <summary>
        /// ChildLocation is the drawn position read by ArrangeOverride; AffectsParentArrange makes
        /// each per-frame change re-arrange the panel.
        /// </summary>
        private static readonly DependencyProperty ChildLocationProperty = DependencyProperty.RegisterAttached("ChildLocation", typeof(Point), typeof(WelranoTouchScroller), new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsParentArrange));
        /// <summary>
        /// ChildTargetLocation is where a child is heading; it has no layout options, so writing it
        /// causes no layout pass.
        /// </summary>
        private static readonly DependencyProperty ChildTargetLocationProperty = DependencyProperty.RegisterAttached("ChildTargetLocation", typeof(Point), typeof(WelranoTouchScroller));

        public static void SetChildLocation(UIElement element, Point point)
        {
            element.SetValue(ChildLocationProperty, point);
        }

        public static Point GetChildLocation(UIElement element)
        {
            return (Point)element.GetValue(ChildLocationProperty);
        }

        public static void SetChildTargetLocation(UIElement element, Point point)
        {
            element.SetValue(ChildTargetLocationProperty, point);
        }

        public static Point GetChildTargetLocation(UIElement element)
        {
            return (Point)element.GetValue(ChildTargetLocationProperty);
        }

        /// <summary>
        /// Attached flag on the child at CurrentItem, set when the strip rests and cleared while it
        /// is dragged or retargeted.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(WelranoTouchScroller));

        public static void SetIsSelected(UIElement element, bool selected)
        {
            element.SetValue(IsSelectedProperty, selected);
        }

        public static bool GetIsSelected(UIElement element)
        {
            return (bool)element.GetValue(IsSelectedProperty);
        }
        #endregion

        #region ChildSize
        public Size ChildSize
        {
            get { return (Size)GetValue(ChildSizeProperty); }
            set { SetValue(ChildSizeProperty, value); }
        }

        /// <summary>
        /// A new child size clears every target and remeasures, so _centerOffset and the targets
        /// are recomputed for the new width; drawn locations stay and children glide to their new
        /// slots.
        /// </summary>
        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WelranoTouchScroller ts = d as WelranoTouchScroller;
            foreach (UIElement child in ts.InternalChildren)
            {
                child.SetValue(ChildTargetLocationProperty, DependencyProperty.UnsetValue);
            }
            ts.InvalidateMeasure();
        }

        public static readonly DependencyProperty ChildSizeProperty =
            DependencyProperty.Register("ChildSize", typeof(Size), typeof(WelranoTouchScroller), new FrameworkPropertyMetadata(new Size(400, 759), OnSizeChanged));

        #endregion

        #region Inertia
        /// <summary>
        /// Share of the remaining gap covered per frame while dragging; values near 1 follow the
        /// pointer tightly.
        /// </summary>
        public double Inertia
        {
            get { return (double)GetValue(InertiaProperty); }
            set { SetValue(InertiaProperty, value); }
        }

        public static readonly DependencyProperty InertiaProperty =
            DependencyProperty.Register("Inertia", typeof(double), typeof(WelranoTouchScroller), new FrameworkPropertyMetadata(0.8));

        /// <summary>
        /// Share per frame after release and for keys, wheel and item edits; at .22 a 100 px gap
        /// shrinks below half a pixel in about 22 frames.
        /// </summary>
        public double ThrownInertia
        {
            get { return (double)GetValue(ThrownInertiaProperty); }
            set { SetValue(ThrownInertiaProperty, value); }
        }

        public static readonly DependencyProperty ThrownInertiaProperty =
            DependencyProperty.Register("ThrownInertia", typeof(double), typeof(WelranoTouchScroller), new FrameworkPropertyMetadata(0.22));
        #endregion

        #region CurrentItem

        /// <summary>
        /// Index of the centred child, -1 for none; setting it to a valid index animates that child
        /// to the centre.
        /// </summary>
        public int CurrentItem
        {
            get { return (int)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        private static void OnCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WelranoTouchScroller ts = d as WelranoTouchScroller;
            // -1 and indices at or past the count leave the layout as it is.
            if ((int)e.NewValue != -1 && (int)e.NewValue < ts.InternalChildren.Count)
                ts.SetNewTarget((int)e.NewValue);
        }

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register("CurrentItem", typeof(int), typeof(WelranoTouchScroller), new UIPropertyMetadata(-1, OnCurrentItemChanged));

        /// <summary>
        /// Returns null when CurrentItem is -1 or no longer indexes a child.
        /// </summary>
        public UIElement SelectedItem
        {
            get
            {
                if (CurrentItem >= 0 && CurrentItem < this.InternalChildren.Count)
                    return this.InternalChildren[CurrentItem];
                else
                    return null;
            }
        }

        #endregion

        #region PageSize
        /// <summary>
        /// Whole children that fit in the view: 1200 / 400 = 3. With a child wider than the view it
        /// is 0, so paging and throws keep the current item.
        /// </summary>
        int PageSize
        {
            get
            {
                return (int)(_visibleWidth / ChildSize.Width);
            }
        }

        #endregion

        #region Launch Event

        public event RoutedEventHandler Launch { add { AddHandler(LaunchEvent, value); } remove { RemoveHandler(LaunchEvent, value); } }

        /// <summary>
        /// Direct routing raises Launch only on this panel, not on its ancestors.
        /// </summary>
        public static readonly RoutedEvent LaunchEvent = EventManager.RegisterRoutedEvent("Launch", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(WelranoTouchScroller));

        #endregion
    }
}
