using System;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// A piece of reference data that the master list can be filtered by: a school, a source or a
	/// component. Homebrew and Unearthed Arcana entries can be hidden.
	/// </summary>
	public class FilterOption : BaseViewModel
	{
		#region Private Members

		private string m_name;
		private bool m_isChecked;
		private bool m_isVisible = true;
		private bool m_isHomebrew;
		private bool m_isUnearthedArcana;

		#endregion // Private Members

		#region Public Properties

		public string Name
		{
			get { return m_name; }
			set
			{
				m_name = value;
				NotifyPropertyChanged("Name");
			}
		}

		/// <summary>
		/// Checking or unchecking calls Function, which re-applies the filter.
		/// </summary>
		public bool IsChecked
		{
			get { return m_isChecked; }
			set
			{
				m_isChecked = value;
				NotifyPropertyChanged("IsChecked");
				if (Function != null) Function();
			}
		}

		public bool IsVisible
		{
			get { return m_isVisible; }
			set
			{
				m_isVisible = value;
				NotifyPropertyChanged("IsVisible");
			}
		}

		public bool IsHomebrew { get { return m_isHomebrew; } }

		public bool IsUnearthedArcana { get { return m_isUnearthedArcana; } }

		public Action Function { get; set; }

		#endregion // Public Properties

		public FilterOption(string name, bool isHomebrew, bool isUnearthedArcana)
		{
			m_name = name;
			m_isHomebrew = isHomebrew;
			m_isUnearthedArcana = isUnearthedArcana;
		}

		/// <summary>
		/// Homebrew entries are shown only while homebrew is shown, and Unearthed Arcana entries
		/// only while Unearthed Arcana is shown.
		/// </summary>
		public void SetVisibility(bool showHomebrew, bool showUnearthedArcana)
		{
			IsVisible = (showHomebrew || !IsHomebrew) && (showUnearthedArcana || !IsUnearthedArcana);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
