/*
 * A view model for two list boxes whose items can be reordered by drag and drop, plus a drop
 * handler that copies dragged items into the second collection. Each ListBoxLoaded handler stores
 * its ListBox and gives it a code-built item container style with mouse-down and drop handlers. It
 * also hooks PreviewMouseMove, which starts a drag once the mouse passes the system drag distance,
 * and calls LoadData. A drop on an item finds the source and target indexes in that list box, and
 * Move reorders the bound collection. Both lists share _dragStartPoint.
 */
using Caliburn.Micro;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SELRELIA.CommonViews.ViewModels
{
    public class TestViewModel : Screen
    {
        /// <summary>
        /// Set by ListBoxLoaded; the drop handler reads indexes from its Items.
        /// </summary>
        public ListBox listBox;
        private Point _dragStartPoint;

        public Caliburn.Micro.BindableCollection<Item> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }
        /// <summary>
        /// A plain data record. The Item itself is the drag payload and each list item's
        /// DataContext.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public string Colour { get; set; }
            public string Number { get; set; }

            public Item(string name, string colour, string number)
            {
                this.Name = name;
                this.Colour = colour;
                this.Number = number;
            }
        }
        public ListBox listBox1;
        private Point _dragStartPoint1;

        public Caliburn.Micro.BindableCollection<Item> Items2
        {
            get { return _items2; }
            set
            {
                _items2 = value;

                NotifyOfPropertyChange(() => Items2);
            }
        }





        /// <summary>
        /// Both collections start out created, so LoadData and DataGridDrop can add to them without
        /// a null check.
        /// </summary>
        private Caliburn.Micro.BindableCollection<Item> _items = new Caliburn.Micro.BindableCollection<Item>();
        private Caliburn.Micro.BindableCollection<Item> _items2 = new Caliburn.Micro.BindableCollection<Item>();




        public TestViewModel()
        {


        }

        /// <summary>
        /// Each call appends ten sample items to Items. Since both loaded handlers call it, loading
        /// both list boxes leaves twenty items in Items.
        /// </summary>
        public void LoadData()
        {

            this.Items.Add(new Item("Lopta", "Crvena", "1"));
            this.Items.Add(new Item("Telefon", "Plava", "2"));
            this.Items.Add(new Item("Knjiga", "Zuta", "3"));
            this.Items.Add(new Item("Daljinski", "Crvena", "4"));
            this.Items.Add(new Item("Kabl", "Crna", "5"));
            this.Items.Add(new Item("Naocari", "Crvena", "6"));
            this.Items.Add(new Item("B", "Plava", "7"));
            this.Items.Add(new Item("A", "Zuta", "8"));
            this.Items.Add(new Item("Baterija", "Crvena", "9"));
            this.Items.Add(new Item("Stap", "Crna", "10"));
        }



      
        /// <summary>
        /// Walks up the visual tree from child's parent and returns the first ancestor of type T,
        /// or null at the root. child itself is never tested. A non-visual child such as a Run
        /// makes VisualTreeHelper.GetParent throw.
        /// </summary>
        private T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
                return null;

            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindVisualParent<T>(parentObject);
            }
        }

        public void ListBoxLoaded(ListBox lv, EventArgs args)
        {
            listBox = lv;

            listBox.PreviewMouseMove += ListBox_PreviewMouseMove;

            // AllowDrop lets every item receive Drop. The EventSetters attach the mouse-down and
            // drop handlers to every item container the list generates.
            Style containerStyle = new Style(typeof(ListBoxItem));
            containerStyle.Setters.Add(new Setter(ListBoxItem.AllowDropProperty, true));
            containerStyle.Setters.Add(new Setter(ListBoxItem.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            containerStyle.Setters.Add(new Setter(ListBoxItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            containerStyle.Setters.Add(new Setter(ListBoxItem.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            containerStyle.Setters.Add(new Setter(ListBoxItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            containerStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonDown)));
            containerStyle.Setters.Add(new EventSetter(UIElement.DropEvent, new DragEventHandler(ListBoxItem_Drop)));
            // Assigning the style replaces any item container style the list box had before.
            listBox.ItemContainerStyle = containerStyle;

            LoadData();
        }

        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            // Positions relative to null are taken against the window root, the same reference
            // used when the start point is recorded.
            Vector diff = this._dragStartPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The drag starts only when the movement passes the system minimum on either axis,
                // so a small jitter during a click is not taken as a drag.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // OriginalSource is usually an element inside the item template, so the
                    // containing ListBoxItem is found by walking upward.
                    ListBoxItem lbi = FindVisualParent<ListBoxItem>(((DependencyObject)e.OriginalSource));
                    if (lbi != null)
                    {
                        // DoDragDrop blocks until the drop ends. The payload is the item's
                        // DataContext, an Item.
                        DragDrop.DoDragDrop(lbi, lbi.DataContext, DragDropEffects.Move);
                    }
                }
            }
        }


        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The start point is recorded on every item mouse-down, before any PreviewMouseMove of
            // the same gesture.
            _dragStartPoint = e.GetPosition(null);
        }

        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                // If the drag carries no Item, source is null, IndexOf gives -1, and Move does
                // nothing.
                Item source = e.Data.GetData(typeof(Item)) as Item;
                Item target = ((ListBoxItem)sender).DataContext as Item;

                int sourceIndex = listBox.Items.IndexOf(source);
                int targetIndex = listBox.Items.IndexOf(target);

                // listBox.Items follows the order of the bound _items, so these indexes are valid
                // positions in _items.
                Move(_items, source, sourceIndex, targetIndex);
            }
        }




        public void ListBoxLoaded1(ListBox lv, EventArgs args)
        {
            listBox1 = lv;

            listBox1.PreviewMouseMove += ListBox_PreviewMouseMove1;

            Style containerStyle = new Style(typeof(ListBoxItem));
            containerStyle.Setters.Add(new Setter(ListBoxItem.AllowDropProperty, true));
            containerStyle.Setters.Add(new Setter(ListBoxItem.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            containerStyle.Setters.Add(new Setter(ListBoxItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            containerStyle.Setters.Add(new Setter(ListBoxItem.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            containerStyle.Setters.Add(new Setter(ListBoxItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            containerStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonDown1)));
            containerStyle.Setters.Add(new EventSetter(UIElement.DropEvent, new DragEventHandler(ListBoxItem_Drop1)));
            listBox1.ItemContainerStyle = containerStyle;

            LoadData();
        }

        private void ListBox_PreviewMouseMove1(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            // This reads the same _dragStartPoint that the second list's mouse-down handler
            // writes, so both lists measure against one start point.
            Vector diff = this._dragStartPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    ListBoxItem lbi = FindVisualParent<ListBoxItem>(((DependencyObject)e.OriginalSource));
                    if (lbi != null)
                    {
                        DragDrop.DoDragDrop(lbi, lbi.DataContext, DragDropEffects.Move);
                    }
                }
            }
        }


        private void ListBoxItem_PreviewMouseLeftButtonDown1(object sender, MouseButtonEventArgs e)
        {
            _dragStartPoint = e.GetPosition(null);
        }

        private void ListBoxItem_Drop1(object sender, DragEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                Item source = e.Data.GetData(typeof(Item)) as Item;
                Item target = ((ListBoxItem)sender).DataContext as Item;

                // Indexes come from the second list box, whose item order matches _items2.
                int sourceIndex = listBox1.Items.IndexOf(source);
                int targetIndex = listBox1.Items.IndexOf(target);

                Move(_items2, source, sourceIndex, targetIndex);
            }
        }





        /// <summary>
        /// An insert before the remove shifts later indexes. Down: [A,B,C,D,E] from 1 to 3 inserts
        /// B at 4, giving [A,B,C,D,B,E], then removes index 1, giving [A,C,D,B,E], so B lands after
        /// the target. Up: from 3 to 1 inserts D at 1, giving [A,D,B,C,D,E], then removes index 4,
        /// so D lands before the target. Equal indexes insert and then remove the copy next to it,
        /// leaving the list unchanged.
        /// </summary>
        private void Move(Caliburn.Micro.BindableCollection<Item> items, Item source, int sourceIndex, int targetIndex)
        {
            // Negative indexes come from a source or target not found in the list.
            if (sourceIndex < 0 || targetIndex < 0)
                return;
            if (sourceIndex < targetIndex)
            {
                // targetIndex + 1 can equal Count, which Insert accepts as appending.
                items.Insert(targetIndex + 1, source);
                items.RemoveAt(sourceIndex);
            }
            else
            {
                // The earlier insert shifted the original source one place to the right.
                int removeIndex = sourceIndex + 1;
                if (items.Count + 1 > removeIndex)
                {
                    items.Insert(targetIndex, source);
                    items.RemoveAt(removeIndex);
                }
            }
        }

        public void DataGridDrop(object sender, DragEventArgs e)
        {

         
               // The source list is left unchanged. A new Item with the same values is added, so
               // the two collections never share an instance.
               Item source = e.Data.GetData(typeof(Item)) as Item;
               if (source == null)
                   return;

                this.Items2.Add(new Item(source.Name, source.Colour, source.Number));

        }
    }
}
