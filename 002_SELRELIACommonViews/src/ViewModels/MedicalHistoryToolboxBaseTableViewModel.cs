/*
 * Backs a screen that lists toolbox groups and, for the chosen group, its items. The user can
 * reorder both lists by drag and drop, and can add, edit or delete entries through dialogs and the
 * ClinicMHEndpoint. LoadMhGroups copies both lists from the SharedData cache, and every rebuild of
 * CurrentMhSubgroups filters MhSubGroups by the group's id. ListBoxLoaded and ListBoxLoaded1 must
 * run before any drop, because the drop handlers read the ListBox references they store.
 * Reordering renumbers Position 1-based and saves each entry, and the dialog handlers rely on this
 * when they index MhGroups with Position - 1.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Label = System.Windows.Controls.Label;

namespace SELRELIA.CommonViews.ViewModels
{
    public class MedicalHistoryToolboxBaseTableViewModel : Screen
    {
        /// <summary>
        /// Public backing fields for the properties below; assigning them directly skips
        /// NotifyOfPropertyChange, so bound views are not refreshed.
        /// </summary>
        public ClinicMHToolboxGroup _selectedMHGroup;
        public ClinicMHToolboxItem _selectedMHSubgroup;
        private readonly EndpointFactory _endpointFactory;

        /// <summary>
        /// MhGroups and MhSubGroups hold the full cached lists, while CurrentMhSubgroups holds only
        /// the items of one group and is what the reorder and edit code works on.
        /// </summary>
        public BindableCollection<ClinicMHToolboxGroup> _mhGroups { get; set; }
        public BindableCollection<ClinicMHToolboxItem> _mhSubgroups { get; set; }
        public BindableCollection<ClinicMHToolboxItem> _currentMhSubgroups { get; set; }

        public MedicalHistoryToolboxBaseTableViewModel(EndpointFactory ef)
        {
            _endpointFactory = ef;

            // LoadMhGroups contains no await, so it runs to completion before the constructor
            // returns even though the returned task is not awaited.
            LoadMhGroups();
        }

        public ClinicMHToolboxGroup SelectedMHGroup
        {
            get => _selectedMHGroup;
            set
            {
                _selectedMHGroup = value;
                NotifyOfPropertyChange(() => SelectedMHGroup);
            }
        }
        public ClinicMHToolboxItem SelectedMHSubgroup
        {
            get => _selectedMHSubgroup;
            set
            {
                _selectedMHSubgroup = value;
                NotifyOfPropertyChange(() => SelectedMHSubgroup);
            }
        }

        public BindableCollection<ClinicMHToolboxGroup> MhGroups
        {
            get => _mhGroups;
            set
            {
                _mhGroups = value;
                NotifyOfPropertyChange(() => MhGroups);
            }
        }
        public BindableCollection<ClinicMHToolboxItem> MhSubGroups
        {
            get => _mhSubgroups;
            set
            {
                _mhSubgroups = value;
                NotifyOfPropertyChange(() => MhSubGroups);
            }
        }
        public BindableCollection<ClinicMHToolboxItem> CurrentMhSubgroups
        {
            get => _currentMhSubgroups;
            set
            {
                _currentMhSubgroups = value;
                NotifyOfPropertyChange(() => CurrentMhSubgroups);
            }
        }
        /// <summary>
        /// Rebuilds the local collections from SharedData without contacting the server; callers
        /// that need fresh data reload SharedData first. The group at index 0 is read inside the
        /// filter predicate, once per subgroup, so an empty group list only fails when there are
        /// subgroups to test.
        /// </summary>
        public async Task LoadMhGroups()
        {
            MhGroups = new BindableCollection<ClinicMHToolboxGroup>(SharedData.MhGroups);
            MhSubGroups = new BindableCollection<ClinicMHToolboxItem>(SharedData.MhSubgroups);

            CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(
                MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == MhGroups[0].IdClinicMHToolboxGroup));
        }

        /// <summary>
        /// Only refilters the item list; SelectedMHGroup is not set here. When the new group has no
        /// items, SelectedMHSubgroup keeps its previous value.
        /// </summary>
        public void ChangeMhGroup(Label source, RoutedEventArgs e)
        {
            // The clicked label's DataContext is the group. If it is not a ClinicMHToolboxGroup,
            // the group is null and the filter throws.
            ClinicMHToolboxGroup mhGroup = source.DataContext as ClinicMHToolboxGroup;

            CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(
                MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == mhGroup.IdClinicMHToolboxGroup));

            if (CurrentMhSubgroups.Count > 0)
            {
                SelectedMHSubgroup = CurrentMhSubgroups[0];
            }
        }

        /// <summary>
        /// Walks up the visual tree from a hit element, such as text inside an item template, until
        /// it meets an ancestor of type T. It starts at the parent, not at the child itself, and
        /// returns null once the root is passed without a match.
        /// </summary>
        private T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
            {
                return default(T);
            }
            else
            {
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
        }

        public System.Windows.Controls.ListBox listBox;



        /// <summary>
        /// Stores the group ListBox for the drop handler's index lookups and replaces its
        /// ItemContainerStyle, so every item container accepts drops and records where a press
        /// began.
        /// </summary>
        public void ListBoxLoaded(System.Windows.Controls.ListBox lv, EventArgs args)
        {
            listBox = lv;
            listBox.PreviewMouseMove += ListBox_PreviewMouseMove;

            Style s = new Style(typeof(ListBoxItem));

            s.Setters.Add(new Setter(ListBoxItem.AllowDropProperty, true));
            s.Setters.Add(new Setter(ListBoxItem.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            s.Setters.Add(new Setter(ListBoxItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            s.Setters.Add(new Setter(ListBoxItem.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            s.Setters.Add(new Setter(ListBoxItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));

            // PreviewMouseLeftButtonDown is a tunnelling event, so the start point is recorded
            // before the item's own selection handling runs.
            s.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonDownEvent,
              new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonDown)));
            s.Setters.Add(new EventSetter(ListBoxItem.DropEvent,
              new DragEventHandler(ListBoxItem_Drop)));

            listBox.ItemContainerStyle = s;
        }

        private Point _dragStartPoint;
        /// <summary>
        /// A drag begins only while the left button is held and the pointer has moved beyond the
        /// system drag thresholds from the recorded press. For example, with a 4-pixel threshold, a
        /// move of 3 pixels in each direction does nothing, but a move of 5 pixels across starts a
        /// drag. The item's DataContext is the dragged data.
        /// </summary>
        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(null);
            Vector diff = _dragStartPoint - p;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                  Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    ListBoxItem lbi = FindVisualParent<ListBoxItem>((DependencyObject)e.OriginalSource);

                    if (lbi != null)
                        DragDrop.DoDragDrop(lbi, lbi.DataContext, DragDropEffects.Move);
                }
            }
        }

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStartPoint = e.GetPosition(null);
        }

        /// <summary>
        /// A drop of anything other than a group leaves source null, which Move ignores. The
        /// indexes come from the ListBox items, and Move applies them to MhGroups, so they assume
        /// the list shows MhGroups in the same order.
        /// </summary>
        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                ClinicMHToolboxGroup source = e.Data.GetData(typeof(ClinicMHToolboxGroup)) as ClinicMHToolboxGroup;
                ClinicMHToolboxGroup target = ((ListBoxItem)(sender)).DataContext as ClinicMHToolboxGroup;

                int sourceIndex = listBox.Items.IndexOf(source);
                int targetIndex = listBox.Items.IndexOf(target);

                // Move is not awaited; it handles its own save errors.
                Move(source, sourceIndex, targetIndex);
            }
        }

        /// <summary>
        /// Same wiring as ListBoxLoaded, but for the item list, with its own handlers and start
        /// point so the two lists' drags do not interfere.
        /// </summary>
        public void ListBoxLoaded1(System.Windows.Controls.ListBox lv, EventArgs args)
        {
            listBox1 = lv;
            listBox1.PreviewMouseMove += ListBox_PreviewMouseMove1;

            Style s = new Style(typeof(ListBoxItem));

            s.Setters.Add(new Setter(ListBoxItem.AllowDropProperty, true));
            s.Setters.Add(new Setter(ListBoxItem.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            s.Setters.Add(new Setter(ListBoxItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            s.Setters.Add(new Setter(ListBoxItem.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            s.Setters.Add(new Setter(ListBoxItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));

            s.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonDownEvent,
              new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonDown1)));
            s.Setters.Add(new EventSetter(ListBoxItem.DropEvent,
              new DragEventHandler(ListBoxItem_Drop1)));

            listBox1.ItemContainerStyle = s;
        }

        private Point _dragStartPoint1;
        private void ListBox_PreviewMouseMove1(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(null);
            Vector diff = _dragStartPoint1 - p;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                  Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    ListBoxItem lbi = FindVisualParent<ListBoxItem>((DependencyObject)e.OriginalSource);

                    if (lbi != null)
                        DragDrop.DoDragDrop(lbi, lbi.DataContext, DragDropEffects.Move);
                }
            }
        }

        private void ListBoxItem_PreviewMouseLeftButtonDown1(object sender, MouseButtonEventArgs e)
        {
            _dragStartPoint1 = e.GetPosition(null);
        }

        /// <summary>
        /// Being async void, this handler is the last place the awaited saves can fail visibly, so
        /// its catch reports errors from Move1.
        /// </summary>
        private async void ListBoxItem_Drop1(object sender, DragEventArgs e)
        {
            try
            {
                if (sender is ListBoxItem)
                {
                    ClinicMHToolboxItem source = e.Data.GetData(typeof(ClinicMHToolboxItem)) as ClinicMHToolboxItem;
                    ClinicMHToolboxItem target = ((ListBoxItem)(sender)).DataContext as ClinicMHToolboxItem;

                    int sourceIndex = listBox1.Items.IndexOf(source);
                    int targetIndex = listBox1.Items.IndexOf(target);

                    await Move1(source, sourceIndex, targetIndex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "ERROR ON SAVING");
            }
        }
        public System.Windows.Controls.ListBox listBox1;

        /// <summary>
        /// Inserts a second reference to source at the new place, then removes the old one. Moving
        /// down from 1 to 3 in A,B,C,D,E inserts at 4, giving A,B,C,D,B,E, and removing at 1 leaves
        /// A,C,D,B,E. Moving up from 3 to 1 inserts at 1, giving A,D,B,C,D,E, and the old copy has
        /// shifted to 4, so removing there leaves A,D,B,C,E.
        /// </summary>
        private async Task Move(ClinicMHToolboxGroup source, int sourceIndex, int targetIndex)
        {
            try
            {
                if (source == null)
                {
                    return;
                }

                if (sourceIndex < targetIndex)
                {
                    MhGroups.Insert(targetIndex + 1, source);
                    MhGroups.RemoveAt(sourceIndex);
                }
                else
                {
                    int removeIndex = sourceIndex + 1;
                    if (MhGroups.Count + 1 > removeIndex)
                    {
                        MhGroups.Insert(targetIndex, source);
                        MhGroups.RemoveAt(removeIndex);
                    }
                }

                // Renumbers every group 1-based in list order and saves them one at a time. A
                // failed save stops the remaining updates, but the on-screen order is already
                // changed.
                for (int i = 0; i < MhGroups.Count; i++)
                {
                    MhGroups[i].Position = i + 1;
                    await _endpointFactory.ClinicMHEndpoint.UpdateClinicMHToolboxGroup(MhGroups[i]);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "ERROR ON SAVING");
            }
        }
        /// <summary>
        /// Same insert-then-remove reorder as Move, applied to the current group's items only.
        /// Their Positions are therefore numbered within that group.
        /// </summary>
        private async Task Move1(ClinicMHToolboxItem source, int sourceIndex, int targetIndex)
        {
            if (source == null)
            {
                return;
            }

            if (sourceIndex < targetIndex)
            {
                CurrentMhSubgroups.Insert(targetIndex + 1, source);
                CurrentMhSubgroups.RemoveAt(sourceIndex);
            }
            else
            {
                int removeIndex = sourceIndex + 1;
                if (CurrentMhSubgroups.Count + 1 > removeIndex)
                {
                    CurrentMhSubgroups.Insert(targetIndex, source);
                    CurrentMhSubgroups.RemoveAt(removeIndex);
                }
            }

            // There is no try/catch here. A failed save propagates to ListBoxItem_Drop1, which
            // awaits this call and reports the error.
            for (int i = 0; i < CurrentMhSubgroups.Count; i++)
            {
                CurrentMhSubgroups[i].Position = i + 1;
                await _endpointFactory.ClinicMHEndpoint.UpdateClinicMHToolboxItem(CurrentMhSubgroups[i]);
            }
        }

        /// <summary>
        /// Requires a selected group. The dialog gets the live CurrentMhSubgroups collection. After
        /// success the lists are rebuilt from SharedData without reloading it from the server here.
        /// </summary>
        public async Task AddNewSubgroup(object sender, EventArgs args)
        {
            if (SelectedMHGroup != null)
            {
                AddNewMHToolboxItemView addNewMhtiv = new AddNewMHToolboxItemView();
                AddNewMHToolboxItemViewModel vm = new AddNewMHToolboxItemViewModel(_endpointFactory, SelectedMHGroup,
                    CurrentMhSubgroups, null);

                ViewModelBinder.Bind(vm, addNewMhtiv, null);

                bool? result = addNewMhtiv.ShowDialog();

                if (result == true)
                {
                    await LoadMhGroups();
                    // Finds the group by treating its 1-based Position as an index into MhGroups,
                    // which holds only while positions match list order.
                    SelectedMHGroup = MhGroups[vm.SelectedGroup.Position - 1];
                    CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(
                        MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == SelectedMHGroup.IdClinicMHToolboxGroup));

                    // Selects the last item of the group, which needs the group to have at least
                    // one item.
                    SelectedMHSubgroup = CurrentMhSubgroups[CurrentMhSubgroups.Count - 1];
                }
            }
        }

        public async Task EditSelectedSubgroup(object sender, EventArgs args)
        {
            if (SelectedMHGroup != null && SelectedMHSubgroup != null)
            {
                AddNewMHToolboxItemView addNewMhtiv = new AddNewMHToolboxItemView();
                AddNewMHToolboxItemViewModel vm = new AddNewMHToolboxItemViewModel(_endpointFactory, SelectedMHGroup,
                    CurrentMhSubgroups, SelectedMHSubgroup);

                ViewModelBinder.Bind(vm, addNewMhtiv, null);

                bool? result = addNewMhtiv.ShowDialog();

                if (result == true)
                {
                    // Reloads the server data into SharedData before rebuilding, so the edited
                    // values appear in the lists.
                    await SharedData.LoadMhGroups(_endpointFactory);
                    await LoadMhGroups();

                    SelectedMHGroup = MhGroups[vm.SelectedGroup.Position - 1];
                    CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(
                        MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == SelectedMHGroup.IdClinicMHToolboxGroup));

                    // The edited item is located by its 1-based Position within its group,
                    // matching the numbering Move1 assigns.
                    SelectedMHSubgroup = CurrentMhSubgroups[vm._selectedSubgroup.Position - 1];
                }
            }
        }

        /// <summary>
        /// The checks run in order, from cheapest to most intrusive: the shown group must have no
        /// items, a group must be selected, the server must allow deletion, and the user must
        /// confirm. Any failure returns before DeleteRecord runs.
        /// </summary>
        public async Task DeleteSelectedGroup(object sender, EventArgs args)
        {
            try
            {
                if (CurrentMhSubgroups.Count > 0)
                {
                    BaseTableEntryDeleteHelper.InformUserCustomMainGroupDeletingNotPossible();
                    return;
                }

                if (SelectedMHGroup == null)
                {
                    return;
                }

                if (!await CheckIfGroupCanBeDeleted())
                {
                    BaseTableEntryDeleteHelper.InformUserGroupDeletingNotPossible();
                    return;
                }

                if (!BaseTableEntryDeleteHelper.GroupDeletionUserConfirmation())
                {
                    return;
                }

                await DeleteRecord();

                //Ažuriranje
                await SharedData.LoadMhGroups(_endpointFactory);
                await LoadMhGroups();

                // After deletion the first group is selected, which needs at least one group to
                // remain.
                SelectedMHGroup = MhGroups[0];

                CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(
                        MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == SelectedMHGroup.IdClinicMHToolboxGroup));

                if (CurrentMhSubgroups.Count > 0)
                {
                    SelectedMHSubgroup = CurrentMhSubgroups[0];
                }
            }
            catch (Exception ex)
            {
                // Errors are both shown to the user and passed to the shared error handler.
                DisplayInfoHelper.ShowInfoMessage(Translations.Resources.mhcDelete, ex.Message);
                ExceptionHelper.ErrorHandling(ex, Translations.Resources.mhcDelete);
            }
        }

        /// <summary>
        /// Expects SelectedMHGroup to be non-null; DeleteSelectedGroup checks this before calling.
        /// </summary>
        public async Task<bool> CheckIfGroupCanBeDeleted()
        {
            return await _endpointFactory.ClinicMHEndpoint.CanDeleteMHToolboxGroup(SelectedMHGroup.IdClinicMHToolboxGroup);
        }

        public async Task DeleteRecord()
        {
            await _endpointFactory.ClinicMHEndpoint.DeleteClinicMHToolboxGroup(SelectedMHGroup);
        }

        public async Task DeleteSelectedSubgroup(object sender, EventArgs args)
        {
            try
            {
                if (SelectedMHGroup != null && SelectedMHSubgroup != null)
                {
                    // The group's Position is captured before the reload, so the same group can be
                    // selected again by index once MhGroups is rebuilt.
                    int tempSelectedMhGroupPosInDropDown = SelectedMHGroup.Position;

                    if (!await CheckIfSubGroupCanBeDeleted())
                    {
                        BaseTableEntryDeleteHelper.InformUserCustomSubGroupDeletingNotPossible();
                        return;
                    }

                    if (!BaseTableEntryDeleteHelper.SubGroupDeletionUserConfirmation())
                    {
                        return;
                    }

                    await DeleteSubGroup();

                    //Ažuriranje
                    await SharedData.LoadMhSubgroups(_endpointFactory);
                    await LoadMhGroups();

                    SelectedMHGroup = MhGroups[tempSelectedMhGroupPosInDropDown - 1];

                    CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(
                        MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == SelectedMHGroup.IdClinicMHToolboxGroup));

                    if (CurrentMhSubgroups.Count > 0)
                    {
                        SelectedMHSubgroup = CurrentMhSubgroups[0];
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, Translations.Resources.mhcDelete);
            }
        }

        /// <summary>
        /// Expects SelectedMHSubgroup to be non-null; DeleteSelectedSubgroup checks both selections
        /// before calling.
        /// </summary>
        public async Task<bool> CheckIfSubGroupCanBeDeleted()
        {
            return await _endpointFactory.ClinicMHEndpoint.CanDeleteMHToolboxGroupItem(SelectedMHSubgroup.IdClinicMHToolboxItem);
        }

        public async Task DeleteSubGroup()
        {
            await _endpointFactory.ClinicMHEndpoint.DeleteClinicMHToolboxItem(SelectedMHSubgroup);
        }

        /// <summary>
        /// The dialog receives the live MhGroups collection and no group to edit, which puts it in
        /// add mode.
        /// </summary>
        public async Task AddNewGroup(object sender, EventArgs args)
        {
            AddNewMHToolboxGroupView addNewMhtgv = new AddNewMHToolboxGroupView();
            AddNewMHToolboxGroupViewModel vm = new AddNewMHToolboxGroupViewModel(_endpointFactory, MhGroups, null);

            ViewModelBinder.Bind(vm, addNewMhtgv, null);

            bool? result = addNewMhtgv.ShowDialog();

            if (result == true)
            {
                await LoadMhGroups();

                // The last group of the rebuilt list becomes selected, and its items are then
                // filtered to match.
                SelectedMHGroup = MhGroups[MhGroups.Count - 1];

                CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(
                    MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == SelectedMHGroup.IdClinicMHToolboxGroup));
            }
        }

        /// <summary>
        /// Unlike EditSelectedSubgroup, this passes SelectedMHGroup without a null check and does
        /// not reload SharedData before rebuilding the lists.
        /// </summary>
        public async Task EditSelectedGroup(object sender, EventArgs args)
        {
            AddNewMHToolboxGroupView addNewMhtgv = new AddNewMHToolboxGroupView();
            AddNewMHToolboxGroupViewModel vm = new AddNewMHToolboxGroupViewModel(_endpointFactory, MhGroups,
                SelectedMHGroup);

            ViewModelBinder.Bind(vm, addNewMhtgv, null);

            bool? result = addNewMhtgv.ShowDialog();

            if (result == true)
            {
                await LoadMhGroups();

                SelectedMHGroup = MhGroups[vm._selectedGroup.Position - 1];

                CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(
                    MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == SelectedMHGroup.IdClinicMHToolboxGroup));
                if (CurrentMhSubgroups.Count > 0)
                {
                    // After an edit, the last item of the group is selected, and only when the
                    // group has any items.
                    SelectedMHSubgroup = CurrentMhSubgroups[CurrentMhSubgroups.Count - 1];
                }
            }
        }

        /// <summary>
        /// Closes the screen with a dialog result of true. The returned task is not awaited, so
        /// Close returns before closing finishes.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(true);
        }
    }
}
