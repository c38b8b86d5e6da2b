/*
 * Edits a clinic's treatment sets as a chain of lists: article catalogs, then treatment set
 * groups, then subgroups, then sets. Choosing an item at one level loads the next level from the
 * treatment set endpoint and clears the levels below it. SubGroupUp, SubGroupDown, SetUp and
 * SetDown change the local order by swapping OrderNo with a neighbour and re-sorting. The two save
 * methods compare the edited list with a fresh server copy: they delete rows the user removed,
 * insert rows that have no id yet, update rows that changed, and then reload. The endpoint factory
 * and the clinic are set once in the constructor and shared by every call.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;
using SELRELIA.Translations;
using System.Windows;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Caliburn.Micro screen that keeps one collection and one selection per level; the setters of
    /// the selections drive the cascading loads.
    /// </summary>
    public class EditTreatmentSetsViewModel : Screen
    {
        #region fields
        /// <summary>
        /// Gives access to ClinicEndpoint for the catalog list and to TreatmentSetEndpoint for
        /// every group, subgroup and set call.
        /// </summary>
        public EndpointFactory _endpointFactory;
        /// <summary>
        /// Its IdClinic scopes both the catalog query and the group query.
        /// </summary>
        private Clinic _clinic;

        private TreatmentSetGroup _selectedTreatmentSetGroup;
        private BindableCollection<TreatmentSetGroup> _TreatmentSetGroups;

        private TreatmentSetSubGroup _selectedTreatmentSetSubGroup;
        private BindableCollection<TreatmentSetSubGroup> _TreatmentSetSubGroups;

        private TreatmentSet _selectedTreatmentSet;
        private BindableCollection<TreatmentSet> _TreatmentSets;

        private Article _selectedArticle;
        private BindableCollection<Article> _Articles;
        private BindableCollection<Clinic_ArticleCatalog> _clinicArticleCatalogs;
        /// <summary>
        /// Top of the chain; setting it through the property reloads the groups.
        /// </summary>
        Clinic_ArticleCatalog _selectedClinicArticleCatalog;
        #endregion

        #region Properties
        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }
        #region Groups

        /// <summary>
        /// After notifying the view, the setter calls RefreshSubGroup, so picking a group replaces
        /// the subgroup list and empties the set list; assigning null leaves both lists as they
        /// were.
        /// </summary>
        public TreatmentSetGroup SelectedTreatmentSetGroup
        {
            get { return _selectedTreatmentSetGroup; }
            set
            {
                _selectedTreatmentSetGroup = value;
                NotifyOfPropertyChange(() => SelectedTreatmentSetGroup);
                RefreshSubGroup();
            }
        }

        public BindableCollection<TreatmentSetGroup> TreatmentSetGroups
        {
            get { return _TreatmentSetGroups; }
            set
            {
                _TreatmentSetGroups = value;
                NotifyOfPropertyChange(() => TreatmentSetGroups);
            }
        }

        #endregion

        #region Subgroups
        /// <summary>
        /// Picking a subgroup calls RefreshSets, which replaces the set list for that subgroup.
        /// </summary>
        public TreatmentSetSubGroup SelectedTreatmentSetSubGroup
        {
            get { return _selectedTreatmentSetSubGroup; }
            set
            {
                _selectedTreatmentSetSubGroup = value;
                NotifyOfPropertyChange(() => SelectedTreatmentSetSubGroup);
                RefreshSets();
            }
        }

        public BindableCollection<TreatmentSetSubGroup> TreatmentSetSubGroups
        {
            get { return _TreatmentSetSubGroups; }
            set
            {
                _TreatmentSetSubGroups = value;
                NotifyOfPropertyChange(() => TreatmentSetSubGroups);
            }
        }

        #endregion

        #region Sets

        /// <summary>
        /// The set that SetUp and SetDown move; changing it triggers no load.
        /// </summary>
        public TreatmentSet SelectedTreatmentSet
        {
            get { return _selectedTreatmentSet; }
            set
            {
                _selectedTreatmentSet = value;
                NotifyOfPropertyChange(() => SelectedTreatmentSet);
            }
        }

        public BindableCollection<TreatmentSet> TreatmentSets
        {
            get { return _TreatmentSets; }
            set
            {
                _TreatmentSets = value;
                NotifyOfPropertyChange(() => TreatmentSets);
            }
        }
        #endregion
        #region Articles
        public Article SelectedArticle
        {
            get { return _selectedArticle; }
            set
            {
                _selectedArticle = value;
                NotifyOfPropertyChange(() => SelectedArticle);
            }
        }

        public BindableCollection<Article> Articles
        {
            get { return _Articles; }
            set
            {
                _Articles = value;
                NotifyOfPropertyChange(() => Articles);
            }
        }
        #endregion


        #region Articles catagory
        public BindableCollection<Clinic_ArticleCatalog> ClinicArticleCatalogs
        {
            get { return _clinicArticleCatalogs; }
            set
            {
                _clinicArticleCatalogs = value;
                NotifyOfPropertyChange(() => ClinicArticleCatalogs);
            }
        }

        /// <summary>
        /// Calls RefreshGroup, which reloads the groups and clears subgroups and sets.
        /// </summary>
        public Clinic_ArticleCatalog SelectedClinicArticleCatalog
        {
            get { return _selectedClinicArticleCatalog; }
            set
            {
                _selectedClinicArticleCatalog = value;
                NotifyOfPropertyChange(() => SelectedClinicArticleCatalog);
                RefreshGroup();
            }
        }


        #endregion

        #endregion
        #region Constructors
        /// <summary>
        /// LoadItems is started but not awaited, so the constructor returns before the catalogs
        /// arrive and ClinicArticleCatalogs stays null until then.
        /// </summary>
        public EditTreatmentSetsViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            LoadItems(_endpointFactory, clinic);
        }

        #endregion
        #region methods

        /// <summary>
        /// Fills the catalog list with the clinic's active catalogs, then clears the three lower
        /// lists so nothing appears until a catalog is chosen.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Clinic clinic)
        {
            var GetClinic_ArticleCatalogs = await endpointFactory.ClinicEndpoint.GetActiveClinicArticleCatalogByClinicId(clinic.IdClinic);
            ClinicArticleCatalogs = new BindableCollection<Clinic_ArticleCatalog>(GetClinic_ArticleCatalogs);

            TreatmentSetGroups = null;
            TreatmentSetSubGroups = null;
            TreatmentSets = null;
        }
        /// <summary>
        /// Moves the selected subgroup one place up. A subgroup with OrderNo 0 has no position yet,
        /// so it is first placed after the current maximum and then moved up once. Example: orders
        /// 1,2,3 with 3 selected give 3→2 and the old 2→3; with 0 selected and max 3 it becomes 4,
        /// then swaps with 3 and ends at 3.
        /// </summary>
        public void SubGroupUp()
        {
            if (SelectedTreatmentSetSubGroup == null) return;

            if (SelectedTreatmentSetSubGroup.OrderNo == 0)
            {
                int MaxVal = TreatmentSetSubGroups.Max(x => x.OrderNo);
                SelectedTreatmentSetSubGroup.OrderNo = MaxVal + 1;
            }
            // Position 1 is already first, so nothing is swapped there.
            if (SelectedTreatmentSetSubGroup.OrderNo > 1)
            {
                int orderNo = SelectedTreatmentSetSubGroup.OrderNo;
                var otherGroup = TreatmentSetSubGroups.FirstOrDefault(x => x.OrderNo == orderNo - 1);
                SelectedTreatmentSetSubGroup.OrderNo--;
                otherGroup.OrderNo = otherGroup.OrderNo + 1;
                // The sorted copy is assigned through the property so the view is notified and
                // shows the new order; the server is not touched until SaveTreatmentSetSubGroup.
                TreatmentSetSubGroups = new BindableCollection<TreatmentSetSubGroup>(TreatmentSetSubGroups.OrderBy(x => x.OrderNo));

            }
        }
        /// <summary>
        /// Moves the selected subgroup one place down. Unlike SubGroupUp, an unnumbered subgroup
        /// only gets max+1 (last place) and does not move further. Example: orders 1,2,3 with 1
        /// selected give 1→2 and the old 2→1.
        /// </summary>
        public void SubGroupDown()
        {
            if (SelectedTreatmentSetSubGroup == null) return;

            int MaxVal = TreatmentSetSubGroups.Max(x => x.OrderNo);

            if (SelectedTreatmentSetSubGroup.OrderNo == 0)
            {
                SelectedTreatmentSetSubGroup.OrderNo = MaxVal + 1;
            }
            else
            {
                // Only a subgroup below the current maximum has a neighbour underneath to swap
                // with.
                if (SelectedTreatmentSetSubGroup.OrderNo < MaxVal)
                {
                    int orderNo = SelectedTreatmentSetSubGroup.OrderNo;
                    var otherGroup = TreatmentSetSubGroups.FirstOrDefault(x => x.OrderNo == orderNo + 1);
                    SelectedTreatmentSetSubGroup.OrderNo++;
                    otherGroup.OrderNo = otherGroup.OrderNo - 1;
                    TreatmentSetSubGroups = new BindableCollection<TreatmentSetSubGroup>(TreatmentSetSubGroups.OrderBy(x => x.OrderNo));
                }
            }
        }
        /// <summary>
        /// Writes the edited subgroups of the selected group. It works against the server list
        /// fetched here, not against what was loaded earlier, and ends by reloading that list.
        /// </summary>
        public async Task SaveTreatmentSetSubGroup()
        {
            var ID = _selectedTreatmentSetGroup.IdTreatmentSetGroup;
            var getoldTSS = await _endpointFactory.TreatmentSetEndpoint.GetAllSetSubGroupByIdTreatmentSetGroup(ID);
            var getoldsubgroups = new BindableCollection<TreatmentSetSubGroup>(getoldTSS);
            #region delete
            foreach (var tsg in getoldsubgroups)
            {
                var a = TreatmentSetSubGroups.FirstOrDefault(x => x.IdTreatmentSetSubgroup == tsg.IdTreatmentSetSubgroup);
                // A server subgroup that is missing from the edited list was removed by the user.
                if (a == null)
                {
                    // Delete TreatmentSetSubGroup
                    var list = await _endpointFactory.TreatmentSetEndpoint.GetAllSetByIdTreatmentSetSubgroup(tsg.IdTreatmentSetSubgroup);
                    // A subgroup is deleted only when no sets belong to it; otherwise a warning is
                    // shown and the row stays on the server.
                    if (list.Count == 0)
                    {
                        int orderNo = tsg.OrderNo;
                        await _endpointFactory.TreatmentSetEndpoint.DeleteTreatmentSetSubGroup(tsg);
                        // Closes the gap left by the deleted position and stores each shifted row
                        // at once. Example: server orders 1,2,3 with 2 removed, the row at 3
                        // becomes 2 and is updated.
                        foreach (var item in TreatmentSetSubGroups)
                        {
                            if (item.OrderNo > orderNo)
                            {
                                item.OrderNo--;
                                await _endpointFactory.TreatmentSetEndpoint.UpdateTreatmentSetSubGroup(item);
                            }
                        }
                    }
                    else
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Resources.deleteAllCorrespondingSetsFirst, true, InfoType.Warning);
                    }
                }
            }
            #endregion
            #region save
            if (_selectedTreatmentSetGroup != null)
            {
                // DefaultIfEmpty(0) makes the maximum 0 for an empty list, so the first new
                // subgroup gets order 1.
                int MaxVal = TreatmentSetSubGroups.Select(x => x.OrderNo).DefaultIfEmpty(0).Max();
                foreach (TreatmentSetSubGroup tsg in TreatmentSetSubGroups)
                {
                    // An empty id marks a row added in the view and not yet stored; new rows
                    // without a title are skipped.
                    if (string.IsNullOrEmpty(tsg.IdTreatmentSetSubgroup))
                    {
                        //new
                        if (!string.IsNullOrEmpty(tsg.Title))
                        {
                            if (tsg.OrderNo == 0)
                            {
                                // The pre-increment gives successive unnumbered new rows
                                // consecutive orders after the maximum, e.g. max 3 gives 4, then
                                // 5.
                                tsg.OrderNo = ++MaxVal;
                            }
                            tsg.IdTreatmentSetGroup = SelectedTreatmentSetGroup.IdTreatmentSetGroup;
                            await _endpointFactory.TreatmentSetEndpoint.InsertTreatmentSetSubGroup(tsg);
                        }
                    }
                    else
                    {
                        //check update or not
                        var a = getoldsubgroups.FirstOrDefault(x => x.IdTreatmentSetSubgroup == tsg.IdTreatmentSetSubgroup);
                        // An existing row is sent only when its group, title or order differs from
                        // the server copy.
                        if (a.IdTreatmentSetGroup != tsg.IdTreatmentSetGroup || a.Title != tsg.Title || a.OrderNo != tsg.OrderNo)
                        {
                            await _endpointFactory.TreatmentSetEndpoint.UpdateTreatmentSetSubGroup(tsg);
                        }
                    }
                }
            }
            #endregion
            // Reloading picks up the ids the server gave to inserted rows, and the list is shown
            // sorted by order.
            var list2 = await _endpointFactory.TreatmentSetEndpoint.GetAllSetSubGroupByIdTreatmentSetGroup(ID);
            TreatmentSetSubGroups = new BindableCollection<TreatmentSetSubGroup>(list2);
            TreatmentSetSubGroups = new BindableCollection<TreatmentSetSubGroup>(TreatmentSetSubGroups.OrderBy(x => x.OrderNo));

        }

        /// <summary>
        /// Same scheme as SubGroupUp, applied to the selected set within TreatmentSets.
        /// </summary>
        public void SetUp()
        {
            if (SelectedTreatmentSet == null) return;

            if (SelectedTreatmentSet.OrderNo == 0)
            {
                int MaxVal = TreatmentSets.Max(x => x.OrderNo);
                SelectedTreatmentSet.OrderNo = MaxVal + 1;
            }
            if (SelectedTreatmentSet.OrderNo > 1)
            {
                int orderNo = SelectedTreatmentSet.OrderNo;
                var otherGroup = TreatmentSets.FirstOrDefault(x => x.OrderNo == orderNo - 1);
                SelectedTreatmentSet.OrderNo--;
                otherGroup.OrderNo = otherGroup.OrderNo + 1;
                TreatmentSets = new BindableCollection<TreatmentSet>(TreatmentSets.OrderBy(x => x.OrderNo));

            }
        }
        /// <summary>
        /// Same scheme as SubGroupDown: an unnumbered set goes to max+1, a numbered set below the
        /// max swaps with the next one.
        /// </summary>
        public void SetDown()
        {
            if (SelectedTreatmentSet == null) return;

            int MaxVal = TreatmentSets.Max(x => x.OrderNo);

            if (SelectedTreatmentSet.OrderNo == 0)
            {
                SelectedTreatmentSet.OrderNo = MaxVal + 1;
            }
            else
            {
                if (SelectedTreatmentSet.OrderNo < MaxVal)
                {
                    int orderNo = SelectedTreatmentSet.OrderNo;
                    var otherGroup = TreatmentSets.FirstOrDefault(x => x.OrderNo == orderNo + 1);
                    SelectedTreatmentSet.OrderNo++;
                    otherGroup.OrderNo = otherGroup.OrderNo - 1;
                    TreatmentSets = new BindableCollection<TreatmentSet>(TreatmentSets.OrderBy(x => x.OrderNo));
                }
            }
        }
        /// <summary>
        /// Writes the edited sets of the selected subgroup in the same delete, insert and update
        /// passes as SaveTreatmentSetSubGroup. The sender and args parameters let it serve as an
        /// event handler.
        /// </summary>
        public async Task SaveTreatmentSet(object sender, EventArgs args)
        {
            var ID = _selectedTreatmentSetSubGroup.IdTreatmentSetSubgroup;
            var getoldTS = await _endpointFactory.TreatmentSetEndpoint.GetAllSetByIdTreatmentSetSubgroup(ID);
            var getoldsets = new BindableCollection<TreatmentSet>(getoldTS);
            #region delete
            foreach (var tsg in getoldsets)
            {
                var a = TreatmentSets.FirstOrDefault(x => x.IdTreatmentSet == tsg.IdTreatmentSet);
                // The removed set's order is kept so the rows after it can be shifted down by one.
                int ordNo = tsg.OrderNo;
                if (a == null)
                {
                    // Sets are deleted without any check for dependent rows, unlike subgroups.
                    await _endpointFactory.TreatmentSetEndpoint.DeleteTreatmentSet(tsg);
                    foreach (var item in TreatmentSets)
                    {
                        if (item.OrderNo > ordNo)
                        {
                            item.OrderNo--;
                            await _endpointFactory.TreatmentSetEndpoint.UpdateTreatmentSet(item);
                        }
                    }
                }
            }
            #endregion
            #region save
            // The maximum is read after the deletes have renumbered the sets, so new sets
            // continue right after the shifted numbers.
            int MaxVal = TreatmentSets.Select(x => x.OrderNo).DefaultIfEmpty(0).Max();
            // Inserts and updates run only while a subgroup is selected.
            if (_selectedTreatmentSetSubGroup != null)
            {
                foreach (TreatmentSet tsg in TreatmentSets)
                {
                    if (string.IsNullOrEmpty(tsg.IdTreatmentSet))
                    {
                        //new
                        if (!string.IsNullOrEmpty(tsg.IdArticle) && tsg.Quantity > 0)
                        {
                            if (tsg.OrderNo == 0)
                            {
                                tsg.OrderNo = ++MaxVal;
                            }
                            tsg.IdTreatmentSetSubgroup = SelectedTreatmentSetSubGroup.IdTreatmentSetSubgroup;
                            await _endpointFactory.TreatmentSetEndpoint.InsertTreatmentSet(tsg);
                        }
                    }
                    else
                    {
                        //check update or not
                        var a = getoldsets.FirstOrDefault(x => x.IdTreatmentSet == tsg.IdTreatmentSet);
                        // An existing set is sent when its article, subgroup, quantity or order
                        // differs from the server copy.
                        if (a.IdArticle != tsg.IdArticle || a.IdTreatmentSetSubgroup != tsg.IdTreatmentSetSubgroup || a.Quantity != tsg.Quantity || a.OrderNo != tsg.OrderNo)
                        {
                            await _endpointFactory.TreatmentSetEndpoint.UpdateTreatmentSet(tsg);
                        }
                    }
                }
            }
            #endregion
            // Reloads the sets so that new ids and the final order are shown.
            var list2 = await _endpointFactory.TreatmentSetEndpoint.GetAllSetByIdTreatmentSetSubgroup(ID);
            TreatmentSets = new BindableCollection<TreatmentSet>(list2);
            TreatmentSets = new BindableCollection<TreatmentSet>(TreatmentSets.OrderBy(x => x.OrderNo));

        }
        /// <summary>
        /// Asks Caliburn.Micro to close the screen with false as the dialog result; the returned
        /// task is not awaited.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Called from the SelectedClinicArticleCatalog setter, so it is async void and its loads
        /// finish after the setter has returned. A catalog id above 0 loads that clinic's groups
        /// for the catalog sorted by order, and other ids clear the groups. In both cases subgroups
        /// and sets are cleared because they belonged to the previous choice.
        /// </summary>
        public async void RefreshGroup()
        {
            if (_selectedClinicArticleCatalog != null)
            {
                if (_selectedClinicArticleCatalog.IdArticleCatalog > 0)
                {
                    var getSets = await _endpointFactory.TreatmentSetEndpoint.GetAllSetGroupByClinicAndArticleCatalog(_clinic.IdClinic, _selectedClinicArticleCatalog.IdArticleCatalog);
                    TreatmentSetGroups = new BindableCollection<TreatmentSetGroup>(getSets);
                    TreatmentSetGroups = new BindableCollection<TreatmentSetGroup>(TreatmentSetGroups.OrderBy(x => x.OrderNo));
                }
                else
                {
                    TreatmentSetGroups = null;
                }
                TreatmentSetSubGroups = null;
                TreatmentSets = null;

            }
        }
        /// <summary>
        /// Called from the SelectedTreatmentSetGroup setter. A stored group, one with a non-empty
        /// id, loads its subgroups sorted by order, while a group not yet stored shows no
        /// subgroups. Sets are cleared in both cases.
        /// </summary>
        public async void RefreshSubGroup()
        {
            if (_selectedTreatmentSetGroup != null)
            {
                if (!string.IsNullOrEmpty(_selectedTreatmentSetGroup.IdTreatmentSetGroup))
                {
                    var TreatmentSetSubGroupList = await _endpointFactory.TreatmentSetEndpoint.GetAllSetSubGroupByIdTreatmentSetGroup(_selectedTreatmentSetGroup.IdTreatmentSetGroup);
                    TreatmentSetSubGroups = new BindableCollection<TreatmentSetSubGroup>(TreatmentSetSubGroupList);
                    TreatmentSetSubGroups = new BindableCollection<TreatmentSetSubGroup>(TreatmentSetSubGroups.OrderBy(x => x.OrderNo));
                }
                else
                {
                    TreatmentSetSubGroups = null;
                }
                TreatmentSets = null;
            }
        }
        /// <summary>
        /// Called from the SelectedTreatmentSetSubGroup setter. It loads the sets of a stored
        /// subgroup sorted by order, and clears them for an unsaved subgroup (one with an empty
        /// id).
        /// </summary>
        private async void RefreshSets()
        {
            if (_selectedTreatmentSetSubGroup != null)
            {
                if (!string.IsNullOrEmpty(_selectedTreatmentSetSubGroup.IdTreatmentSetSubgroup))
                {
                    var TreatmentSetList = await _endpointFactory.TreatmentSetEndpoint.GetAllSetByIdTreatmentSetSubgroup(_selectedTreatmentSetSubGroup.IdTreatmentSetSubgroup);
                    TreatmentSets = new BindableCollection<TreatmentSet>(TreatmentSetList);
                    TreatmentSets = new BindableCollection<TreatmentSet>(TreatmentSets.OrderBy(x => x.OrderNo));
                }
                else
                {
                    TreatmentSets = null;
                }
            }

        }

        #endregion
    }
}
