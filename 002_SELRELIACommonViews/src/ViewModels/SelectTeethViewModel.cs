/*
 * A Caliburn.Micro dialog that lets the user pick teeth in four quadrants, parsing an initial
 * selection string and rebuilding it as the result. The constructor reads that string twice: first
 * for the whole-quadrant tokens (Q1–Q4) and the jaw tokens (OK covers Q1+Q2, UK covers Q3+Q4),
 * then for single tooth numbers in the quadrants those flags leave open. Each quadrant's teeth
 * live in a bindable collection, and each has a ListView whose item containers are styled and
 * selected from code once the view has loaded. Mouse clicks and the quadrant or jaw buttons change
 * both the Tooth.ToothSelected flags and the flags, and SelectedTeeth turns that shared state back
 * into a string.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using ImageProcessingService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using SELRELIA.CommonViews.Classes;

namespace SELRELIA.CommonViews.ViewModels
{
    public class SelectTeethViewModel : Screen
    {
        public static Dictionary<int, Tooth> Teeth = new Dictionary<int, Tooth>();

        /// <summary>
        /// Container styles taken from the view's resources in WindowLoaded; Q1 and Q2 use only
        /// ListViewItemsStyle, while Q3 and Q4 share the three Q4 styles in mirrored order.
        /// </summary>
        public Style ListViewItemsStyle { get; set; }
        public Style ListViewItemsStyleQ4 { get; set; }
        public Style ListViewItemsStyleQ4Second { get; set; }
        public Style ListViewItemsStyleQ4Third { get; set; }
        string _selectedTeeth;

        /// <summary>
        /// Rebuilt on every read from the flags and the ToothSelected values, with no stored copy.
        /// A jaw flag hides both of its quadrants, and a quadrant flag hides that quadrant's single
        /// teeth. Example: nothing set except Q2 clicked, teeth 11 and 13 in Q1, and 41 in Q4 gives
        /// "11 13 Q2 41".
        /// </summary>
        public string SelectedTeeth
        {

            get
            {
                // TeethQ1 and TeethQ4 are kept in descending order for display, so they are sorted
                // again here to list numbers in ascending order; TeethQ2 and TeethQ3 are already
                // ascending.
                var q1 = TeethQ1.OrderBy(t => t.ToothNo).Where(t => t.ToothSelected).Select(t => t.ToothNo);
                var q2 = TeethQ2.Where(t => t.ToothSelected).Select(t => t.ToothNo);
                var q3 = TeethQ3.Where(t => t.ToothSelected).Select(t => t.ToothNo);
                var q4 = TeethQ4.OrderBy(t => t.ToothNo).Where(t => t.ToothSelected).Select(t => t.ToothNo);
                string value = "";
                string ok = "";
                string q3str = "";
                string q4str = "";
                if (IsOKClick)
                {
                    ok = "OK";
                }
                else
                {
                    // Each number gets a leading space, and Q1 gets none; the final Trim removes
                    // whatever space ends up at the start. A quadrant with nothing selected gives
                    // "", because that is the Aggregate seed.
                    value =
                        IsQ1Click ?
                        "Q1" :
                    q1.Aggregate("", (str, obj) => str + " " + obj);
                    ok = IsQ2Click ? " Q2" :
                                q2.Aggregate("", (str, obj) => str + " " + obj);
                    ok = value + ok;
                }

                // The lower half is built independently of the upper half, so "OK UK" and "OK 31
                // 32" are both possible results.
                if (IsUKClick)
                {
                    q3str = " UK";
                }
                else
                {
                    q3str =
                        IsQ3Click ?
                        " Q3" :
                        q3.Aggregate("", (str, obj) => str + " " + obj);
                    q4str = IsQ4Click ? " Q4" :
                                q4.Aggregate("", (str, obj) => str + " " + obj);
                    q3str = q3str + q4str;
                }
                // If nothing at all is selected, the result is an empty string.
                return (ok + q3str).Trim();
            }
        }

        /// <summary>
        /// Each ListView property is set once, by the matching LoadedQ handler, from the control
        /// that raised its Loaded event.
        /// </summary>
        public ListView TeethQ1ListView
        {
            get
            {
                return _teethQ1ListView;
            }
            set
            {
                _teethQ1ListView = value;
                NotifyOfPropertyChange(() => TeethQ1ListView);
            }
        }
        public ListView TeethQ2ListView
        {
            get
            {
                return _teethQ2ListView;
            }
            set
            {
                _teethQ2ListView = value;
                NotifyOfPropertyChange(() => TeethQ2ListView);
            }
        }
        public ListView TeethQ3ListView
        {
            get
            {
                return _teethQ3ListView;
            }
            set
            {
                _teethQ3ListView = value;
                NotifyOfPropertyChange(() => TeethQ3ListView);
            }
        }
        public ListView TeethQ4ListView
        {
            get
            {
                return _teethQ4ListView;
            }
            set
            {
                _teethQ4ListView = value;
                NotifyOfPropertyChange(() => TeethQ4ListView);
            }
        }

        public bool IsQ1Click
        {
            get
            {
                return _isQ1Click;
            }
            set
            {
                _isQ1Click = value;
                NotifyOfPropertyChange(() => IsQ1Click);
            }
        }
        public bool IsQ2Click
        {
            get
            {
                return _isQ2Click;
            }
            set
            {
                _isQ2Click = value;
                NotifyOfPropertyChange(() => IsQ2Click);
            }
        }
        public bool IsQ3Click
        {
            get
            {
                return _isQ3Click;
            }
            set
            {
                _isQ3Click = value;
                NotifyOfPropertyChange(() => IsQ3Click);
            }
        }
        public bool IsQ4Click
        {
            get
            {
                return _isQ4Click;
            }
            set
            {
                _isQ4Click = value;
                NotifyOfPropertyChange(() => IsQ4Click);
            }
        }
        public bool IsOKClick
        {
            get
            {
                return _isOKClick;
            }
            set
            {
                _isOKClick = value;
                NotifyOfPropertyChange(() => IsOKClick);
            }
        }
        public bool IsUKClick
        {
            get
            {
                return _isUKClick;
            }
            set
            {
                _isUKClick = value;
                NotifyOfPropertyChange(() => IsUKClick);
            }
        }

        /// <summary>
        /// The click handlers keep a jaw flag and the flags of its two quadrants from being true
        /// together; LoadQuadrantsAndJaws keeps the same rule when parsing.
        /// </summary>
        bool _isQ1Click;
        bool _isQ2Click;
        bool _isQ3Click;
        bool _isQ4Click;
        bool _isOKClick;
        bool _isUKClick;



        EndpointFactory _endpointFactory;
        /// <summary>
        /// LoadTeeth fills these collections with eight teeth each and then replaces them with
        /// newly ordered instances.
        /// </summary>
        public BindableCollection<Tooth> TeethQ1 { get; set; } = new BindableCollection<Tooth>();
        public BindableCollection<Tooth> TeethQ2 { get; set; } = new BindableCollection<Tooth>();
        public BindableCollection<Tooth> TeethQ3 { get; set; } = new BindableCollection<Tooth>();
        public BindableCollection<Tooth> TeethQ4 { get; set; } = new BindableCollection<Tooth>();
        ListView _teethQ1ListView;
        ListView _teethQ2ListView;
        ListView _teethQ3ListView;
        ListView _teethQ4ListView;


        /// <summary>
        /// The order matters: LoadTeeth reads the quadrant and jaw flags set by
        /// LoadQuadrantsAndJaws to decide whether single tooth numbers are parsed. Example: "OK 31
        /// 32" leaves all of Q1 and Q2 unselected and selects 31 and 32.
        /// </summary>
        public SelectTeethViewModel(
            EndpointFactory endpointFactory,
            string selectedTeeth
            )
        {
            _endpointFactory = endpointFactory;
            LoadQuadrantsAndJaws(selectedTeeth);
            LoadTeeth(selectedTeeth);
        }
        /// <summary>
        /// Loads the four item styles from the view's resources. The LoadedQ handlers apply these
        /// styles, so they rely on this having run first; otherwise the containers get a null
        /// Style.
        /// </summary>
        public async Task WindowLoaded(object sender, EventArgs args)
        {
            ListViewItemsStyle = (GetView() as SelectTeethView).Resources["ListViewItemToothStyle"] as Style;
            ListViewItemsStyleQ4 = (GetView() as SelectTeethView).Resources["ListViewItemToothStyleQ4"] as Style;
            ListViewItemsStyleQ4Second = (GetView() as SelectTeethView).Resources["ListViewItemToothStyleQ4Second"] as Style;
            ListViewItemsStyleQ4Third = (GetView() as SelectTeethView).Resources["ListViewItemToothStyleQ4Third"] as Style;

        }

        /// <summary>
        /// Any "OK" or "UK" anywhere in the string is checked before the token loop, so Q1/Q2
        /// tokens are ignored when OK is present, and Q3/Q4 tokens when UK is present.
        /// </summary>
        void LoadQuadrantsAndJaws(string selectedTeeth)
        {
            var teeth = selectedTeeth.Split(" ");
            if (selectedTeeth.Contains("OK"))
            {
                IsOKClick = true;
            }
            if (selectedTeeth.Contains("UK"))
            {
                IsUKClick = true;
            }
            // Tokens are matched by substring, so a token only has to contain "Q1" to set that
            // flag.
            foreach (var tooth in teeth)
            {
                if (IsOKClick == false && tooth.Contains("Q1"))
                {

                    IsQ1Click = true;
                }
                if (IsOKClick == false && tooth.Contains("Q2"))
                {

                    IsQ2Click = true;
                }
                if (IsUKClick == false && tooth.Contains("Q3"))
                {

                    IsQ3Click = true;
                }
                if (IsUKClick == false && tooth.Contains("Q4"))
                {

                    IsQ4Click = true;
                }
            }
        }

        /// <summary>
        /// Each pass of the loop adds one tooth to every quadrant: i = 41 adds 41, 31, 21 and 11.
        /// The last argument is true when a jaw or quadrant flag already covers the quadrant, and
        /// in that case the tooth starts unselected.
        /// </summary>
        void LoadTeeth(string selectedTeeth)
        {
            for (int i = 41; i <= 48; i++)
            {
                AddToothToList(i, TeethQ4, selectedTeeth, IsUKClick || IsQ4Click);
                AddToothToList(i - 10, TeethQ3, selectedTeeth, IsUKClick || IsQ3Click);
                AddToothToList(i - 20, TeethQ2, selectedTeeth, IsOKClick || IsQ2Click);
                AddToothToList(i - 30, TeethQ1, selectedTeeth, IsOKClick || IsQ1Click);

            }
            // The properties are plain auto-properties, so replacing the collections raises no
            // change notification. Display order becomes 18..11, 21..28, 31..38, 48..41.
            TeethQ1 = new BindableCollection<Tooth>(TeethQ1.OrderByDescending(t => t.ToothNo));
            TeethQ2 = new BindableCollection<Tooth>(TeethQ2.OrderBy(t => t.ToothNo));
            TeethQ3 = new BindableCollection<Tooth>(TeethQ3.OrderBy(t => t.ToothNo));
            TeethQ4 = new BindableCollection<Tooth>(TeethQ4.OrderByDescending(t => t.ToothNo));

        }

        /// <summary>
        /// A tooth counts as selected when any space-separated token of the selection text contains
        /// its number as text. Example: no = 13 with "OK 13 41" matches the token "13".
        /// </summary>
        static void AddToothToList(int no, BindableCollection<Tooth> teethList, string selectedTeeth, bool QAndJ)
        {
            if (QAndJ == false)
            {
                var teethStr = selectedTeeth.Split(" ");
                bool isSelected = false;

                foreach (var ts in teethStr)
                {
                    if (ts.Contains(no.ToString()))
                    {
                        isSelected = true;
                        break;
                    }
                }
                var tooth = new Tooth(no, isSelected, true);
                teethList.Add(tooth);
            }
            else
            {
                var tooth = new Tooth(no, false, true);
                teethList.Add(tooth);
            }
        }

        /// <summary>
        /// Both bounds are inclusive, so 11..18 covers all eight teeth of Q1.
        /// </summary>
        bool IsToothInQuadrantRange(int toothNo, int rangeStart, int rangeEnd)
        {
            return toothNo >= rangeStart && toothNo <= rangeEnd;
        }

        /// <summary>
        /// Clicking a tooth switches off the whole-quadrant or jaw flag covering it, so picking
        /// single teeth replaces that choice. Example: with OK active, clicking 13 clears OK, and
        /// since Q1 and Q2 were cleared when OK was set, the result becomes "13".
        /// </summary>
        public void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = VisualUpwardSearch<ListViewItem>(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                var tooth = item.Content as Tooth;
                if (tooth != null)
                {
                    var isQ1ToothSelected = IsToothInQuadrantRange(tooth.ToothNo, 11, 18);
                    var isQ2ToothSelected = IsToothInQuadrantRange(tooth.ToothNo, 21, 28);
                    var isQ3ToothSelected = IsToothInQuadrantRange(tooth.ToothNo, 31, 38);
                    var isQ4ToothSelected = IsToothInQuadrantRange(tooth.ToothNo, 41, 48);
                    // The ranges exclude each other, so at most one quadrant flag is cleared,
                    // along with at most one jaw flag below.
                    if (IsQ1Click && isQ1ToothSelected)
                    {
                        IsQ1Click = false;
                    }
                    if (IsQ2Click && isQ2ToothSelected)
                    {
                        IsQ2Click = false;
                    }
                    if (IsQ3Click && isQ3ToothSelected)
                    {
                        IsQ3Click = false;
                    }
                    if (IsQ4Click && isQ4ToothSelected)
                    {
                        IsQ4Click = false;
                    }
                    if (IsOKClick)
                    {
                        if (isQ1ToothSelected || isQ2ToothSelected)
                            IsOKClick = false;
                    }
                    if (IsUKClick)
                    {
                        if (isQ3ToothSelected || isQ4ToothSelected)
                            IsUKClick = false;
                    }
                }
                // Gets the ListView that owns the clicked container, so only that quadrant's model
                // is resynchronised.
                var listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
                if (listView != null)
                {
                    // Toggles the container itself instead of relying on the ListView's own click
                    // selection, so each click adds or removes one tooth.
                    item.IsSelected = !item.IsSelected;
                    // The model is rebuilt from the view: every tooth in this list is cleared,
                    // then only those in SelectedItems are marked again.
                    foreach (var t in listView.Items)
                    {
                        (t as Tooth).ToothSelected = false;
                    }
                    foreach (Tooth t in listView.SelectedItems)
                    {
                        if (t != null)
                        {
                            t.ToothSelected = true;
                        }
                    }

                    NotifyOfPropertyChange(() => SelectedTeeth);
                    // Marking the preview event handled stops the ListView's default mouse
                    // handling, which would otherwise change the selection a second time.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns null for an empty list, or when the ListView has not generated a container for
        /// the item.
        /// </summary>
        ListViewItem GetListViewItem(object item, ListView listView)
        {
            if (listView.Items.Count < 1)
            {
                return null;
            }
            var listViewItem = listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
            return listViewItem;
        }

        /// <summary>
        /// Climbs the visual tree from the clicked element until it reaches a T, and returns null
        /// at the root when none is found.
        /// </summary>
        static T VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {
            while (source != null && !(source is T))
                source = VisualTreeHelper.GetParent(source);

            return source as T;
        }
        /// <summary>
        /// The null check makes the setup run once for the first ListView raising Loaded. It stores
        /// the control, styles its containers and copies ToothSelected into IsSelected. Errors are
        /// shown through ExceptionHelper.
        /// </summary>
        public async Task LoadedQ1(object sender, EventArgs args)
        {
            try
            {
                if (TeethQ1ListView == null)
                {
                    TeethQ1ListView = sender as ListView;
                    SetItemStyle(TeethQ1, TeethQ1ListView);
                    SelectTeeth(TeethQ1, TeethQ1ListView);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }
        public async Task LoadedQ2(object sender, EventArgs args)
        {
            try
            {
                if (TeethQ2ListView == null)
                {
                    TeethQ2ListView = sender as ListView;
                    SetItemStyle(TeethQ2, TeethQ2ListView);
                    SelectTeeth(TeethQ2, TeethQ2ListView);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }
        public async Task LoadedQ3(object sender, EventArgs args)
        {
            try
            {
                if (TeethQ3ListView == null)
                {
                    TeethQ3ListView = sender as ListView;
                    // Q3 uses its own style method because its ascending order mirrors Q4's
                    // descending one.
                    SetItemStyleQ3(TeethQ3, TeethQ3ListView);
                    SelectTeeth(TeethQ3, TeethQ3ListView);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }

        }
        public async Task LoadedQ4(object sender, EventArgs args)
        {
            try
            {
                if (TeethQ4ListView == null)
                {
                    TeethQ4ListView = sender as ListView;
                    SetItemStyleQ4(TeethQ4, TeethQ4ListView);
                    SelectTeeth(TeethQ4, TeethQ4ListView);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        /// <summary>
        /// Every container in the list gets the same style; Q1 and Q2 use this.
        /// </summary>
        public void SetItemStyle(BindableCollection<Tooth> teeth, ListView listView)
        {
            foreach (var tooth in teeth)
            {
                GetListViewItem(tooth, listView).Style = ListViewItemsStyle;
            }
        }

        /// <summary>
        /// Applies styles by position in the list: indices 0–2 get Second, 3–4 get Third, and the
        /// rest get Q4. With Q4's order of 48..41, this gives 48, 47, 46 Second; 45, 44 Third; 43,
        /// 42, 41 Q4. It indexes up to 4 without checking, so it needs at least five teeth;
        /// LoadTeeth always supplies eight.
        /// </summary>
        public void SetItemStyleQ4(BindableCollection<Tooth> teeth, ListView listView)
        {
            int i = 0;
            for (; i < 3; i++)
            {
                GetListViewItem(teeth[i], listView).Style = ListViewItemsStyleQ4Second;
            }
            for (; i < 5; i++)
            {
                GetListViewItem(teeth[i], listView).Style = ListViewItemsStyleQ4Third;
            }
            for (int j = i; j < teeth.Count(); j++)
            {
                GetListViewItem(teeth[j], listView).Style = ListViewItemsStyleQ4;
            }
        }

        /// <summary>
        /// The same split as SetItemStyleQ4 with the outer styles swapped. With Q3's order of
        /// 31..38, this gives 31, 32, 33 Q4; 34, 35 Third; 36, 37, 38 Second, so 36–38 match the
        /// styling of 46–48.
        /// </summary>
        public void SetItemStyleQ3(BindableCollection<Tooth> teeth, ListView listView)
        {
            int i = 0;
            for (; i < 3; i++)
            {
                GetListViewItem(teeth[i], listView).Style = ListViewItemsStyleQ4;
            }
            for (; i < 5; i++)
            {
                GetListViewItem(teeth[i], listView).Style = ListViewItemsStyleQ4Third;
            }
            for (int j = i; j < teeth.Count(); j++)
            {
                GetListViewItem(teeth[j], listView).Style = ListViewItemsStyleQ4Second;
            }
        }
        /// <summary>
        /// Pushes the model into the view by setting each container's IsSelected from
        /// ToothSelected; this is the reverse of the sync in the mouse handler.
        /// </summary>
        public void SelectTeeth(BindableCollection<Tooth> teeth, ListView listView)
        {

            foreach (var tooth in teeth)
            {
                var item = GetListViewItem(tooth, listView);
                item.IsSelected = tooth.ToothSelected;
            }
        }


        /// <summary>
        /// Closes the screen without passing a dialog result.
        /// </summary>
        public void Close()
        {
            TryCloseAsync();
        }

        /// <summary>
        /// Closes with a dialog result of true. The result text is read from SelectedTeeth, since
        /// nothing is saved here.
        /// </summary>
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                TryCloseAsync(true);
            }
            catch (Exception e)
            {
                ExceptionHelper.ErrorHandling(e, "Error on saving Selected Teeth!");
            }

        }

        /// <summary>
        /// Toggles whole-quadrant Q1. When it is switched on, all single Q1 teeth and OK are
        /// cleared and the ListView is updated. When it is switched off, no teeth are restored, so
        /// Q1 ends up empty.
        /// </summary>
        public void Q1Click()
        {
            IsQ1Click = !IsQ1Click;
            if (IsQ1Click)
            {
                for (int i = 0;i < TeethQ1.Count;i++)
                {
                    if(TeethQ1[i].ToothSelected)
                    {
                        TeethQ1[i].ToothSelected = false;
                    }
                }
                if (IsOKClick)
                {
                    IsOKClick = false;
                }
                SelectTeeth(TeethQ1, TeethQ1ListView);
            }
            // SelectedTeeth is announced in both directions of the toggle, because the text
            // changes either way.
            NotifyOfPropertyChange(() => SelectedTeeth);
        }

        public void Q2Click()
        {
            IsQ2Click = !IsQ2Click;
            if (IsQ2Click)
            {
                for (int i = 0; i < TeethQ2.Count; i++)
                {
                    if (TeethQ2[i].ToothSelected)
                    {
                        TeethQ2[i].ToothSelected = false;
                    }
                }
                if (IsOKClick)
                {
                    IsOKClick = false;
                }
                SelectTeeth(TeethQ2, TeethQ2ListView);
            }
            NotifyOfPropertyChange(() => SelectedTeeth);
        }

        public void Q3Click()
        {
            IsQ3Click = !IsQ3Click;
            if (IsQ3Click)
            {
                for (int i = 0; i < TeethQ3.Count; i++)
                {
                    if (TeethQ3[i].ToothSelected)
                    {
                        TeethQ3[i].ToothSelected = false;
                    }
                }
                if (IsUKClick)
                {
                    IsUKClick = false;
                }
                SelectTeeth(TeethQ3, TeethQ3ListView);
            }
            NotifyOfPropertyChange(() => SelectedTeeth);
        }

        public void Q4Click()
        {
            IsQ4Click = !IsQ4Click;
            if (IsQ4Click)
            {
                for (int i = 0; i < TeethQ4.Count; i++)
                {
                    if (TeethQ4[i].ToothSelected)
                    {
                        TeethQ4[i].ToothSelected = false;
                    }
                }
                if (IsUKClick)
                {
                    IsUKClick = false;
                }
                SelectTeeth(TeethQ4, TeethQ4ListView);
            }
            NotifyOfPropertyChange(() => SelectedTeeth);

        }
        /// <summary>
        /// Switching OK on clears every Q1 and Q2 tooth and both quadrant flags, and updates both
        /// ListViews. Switching it off restores nothing, so the upper part of the string becomes
        /// empty.
        /// </summary>
        public void OKClick()
        {
            IsOKClick = !IsOKClick;
            if (IsOKClick)
            {
                for (int i = 0; i < TeethQ1.Count; i++)
                {
                    if (TeethQ1[i].ToothSelected)
                    {
                        TeethQ1[i].ToothSelected = false;
                    }
                }
                for (int i = 0; i < TeethQ2.Count; i++)
                {
                    if (TeethQ2[i].ToothSelected)
                    {
                        TeethQ2[i].ToothSelected = false;
                    }
                }
                if (IsQ1Click)
                {
                    IsQ1Click = false;
                }
                if (IsQ2Click)
                {
                    IsQ2Click = false;
                }
                SelectTeeth(TeethQ1, TeethQ1ListView);
                SelectTeeth(TeethQ2, TeethQ2ListView);
            }
            NotifyOfPropertyChange(() => SelectedTeeth);

        }
        /// <summary>
        /// Works like OKClick for the lower jaw, clearing Q3 and Q4 teeth and their flags when UK
        /// is switched on.
        /// </summary>
        public void UKClick()
        {
            IsUKClick = !IsUKClick;
            if (IsUKClick)
            {
                for (int i = 0; i < TeethQ3.Count; i++)
                {
                    if (TeethQ3[i].ToothSelected)
                    {
                        TeethQ3[i].ToothSelected = false;
                    }
                }
                for (int i = 0; i < TeethQ4.Count; i++)
                {
                    if (TeethQ4[i].ToothSelected)
                    {
                        TeethQ4[i].ToothSelected = false;
                    }
                }
                if (IsQ3Click)
                {
                    IsQ3Click = false;
                }
                if (IsQ4Click)
                {
                    IsQ4Click = false;
                }
                SelectTeeth(TeethQ3, TeethQ3ListView);
                SelectTeeth(TeethQ4, TeethQ4ListView);
            }
            NotifyOfPropertyChange(() => SelectedTeeth);

        }

    }
}
