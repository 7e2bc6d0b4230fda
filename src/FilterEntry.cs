using System;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// An entry of the filter panel: a school, source or component, or a class. Homebrew and
	/// Unearthed Arcana entries can be hidden.
	/// </summary>
	public class FilterEntry : BaseViewModel
	{
		#region Private Members

		private string m_name;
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

		/// <summary>
		/// Called when the entry is checked or unchecked; it re-applies the filter.
		/// </summary>
		public Action Function { get; set; }

		#endregion // Public Properties

		public FilterEntry(string name, bool isHomebrew, bool isUnearthedArcana)
		{
			m_name = name;
			m_isHomebrew = isHomebrew;
			m_isUnearthedArcana = isUnearthedArcana;
		}

		/// <summary>
		/// Homebrew entries are shown only while homebrew is shown, and Unearthed Arcana entries
		/// only while Unearthed Arcana is shown.
		/// </summary>
		protected bool ShownWith(bool showHomebrew, bool showUnearthedArcana)
		{
			return (showHomebrew || !IsHomebrew) && (showUnearthedArcana || !IsUnearthedArcana);
		}
	}
}
