/*
 * Shows a postal-code picker dialog that narrows a list as the user types and closes with the
 * chosen entry. AllPLCs keeps the full list given to the constructor, and PLCs is the filtered
 * list the view shows. Each text change runs FilterPLCs on Word, which rebuilds PLCs from AllPLCs
 * through SearchPLCs. A row double-click stores the entry in PLC and closes with true, the select
 * button closes with true, and the close button closes with false.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.CommonViews.ViewModels
{
	public class SelectPLCViewModel : Screen
	{
		public PostalCode _plc;
		public string _word;

		public PostalCode PLC
		{
			get { return _plc; }
			set { _plc = value;
				NotifyOfPropertyChange(() => PLC);
			}
		}

		public string Word
		{
			get { return _word; }
			set
			{
				_word = value;
				NotifyOfPropertyChange(() => Word);
			}
		}

		/// <summary>
		/// Replaced by a new collection on every filter pass, not changed in place, so FilterPLCs
		/// must raise the change notice itself.
		/// </summary>
		public BindableCollection<PostalCode> PLCs { get; set; }
		public BindableCollection<PostalCode> AllPLCs { get; set; }
		public SelectPLCViewModel(List<PostalCode> plcs)
		{
			AllPLCs = new BindableCollection<PostalCode>(plcs);
			PLCs=new BindableCollection<PostalCode>(plcs);
		}

		public void FocusTextBox(object sender, EventArgs args)
		{
			(sender as TextBox).Focus();
		}

		/// <summary>
		/// Reads Word rather than the sender's text, so it relies on the binding having already
		/// updated Word.
		/// </summary>
		public void TextChanged(object sender, EventArgs args)
		{
			FilterPLCs(Word);
		}

		public void FilterPLCs(string searchString)
		{
			// A null Word makes Split throw, and that error ends up in the error view instead of
			// escaping to the view.
			try
			{
				PLCs = SearchPLCs(AllPLCs, searchString);
				NotifyOfPropertyChange(() => PLCs);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ShowErrorView(ex);
			}
		}

		/// <summary>
		/// Splits the text on single spaces and keeps an entry only if every word appears,
		/// case-insensitively, in its city, region or postal code. For "ber mitte", an entry stays
		/// only if one of those fields contains "BER" and one contains "MITTE". Empty text, or an
		/// empty word from doubled spaces, matches every entry because Contains with an empty
		/// string is true.
		/// </summary>
		public BindableCollection<PostalCode> SearchPLCs(BindableCollection<PostalCode> plcs, string text)
		{
			BindableCollection<PostalCode> result = new BindableCollection<PostalCode>(plcs);
			string[] words = text.Split(' ');
			for (int i = 0; i < words.Length; i++)
			{
				string searchString = words[i];
				result = new BindableCollection<PostalCode>(result.Where(p => p.City.ToString().ToUpper().Contains(searchString.ToUpper())
																		|| p.Region.ToString().ToUpper().Contains(searchString.ToUpper())
																		 || p.PLC.ToString().ToUpper().Contains(searchString.ToUpper())));
			}

			return result;
		}

		public void TextBoxLoaded(object sender, EventArgs args)
		{
			(sender as TextBox).Focus();
		}

		public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
		{
			DataGridRow row = GetHitElement.GetTargetElement(e) as DataGridRow;
			if (row != null)
			{
				var model = row.DataContext as PostalCode;
				if (model != null)
				{
					// Setting PLC before closing lets the caller read the chosen entry once the
					// dialog returns true.
					PLC = model;	
					TryCloseAsync(true);
				}
			}
		}
		public void SelectButtonClick()
		{
			// Closes with true and leaves PLC as it is.
			TryCloseAsync(true);
		}

		public void CloseButtonClick()
		{
			TryCloseAsync(false);
		}

	}
}
