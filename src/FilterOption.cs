namespace SpellViewer.ViewModel
{
	/// <summary>
	/// A piece of reference data that the master list can be filtered by: a school, a source or a
	/// component.
	/// </summary>
	public class FilterOption : FilterEntry
	{
		private bool m_isChecked;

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

		public FilterOption(string name, bool isHomebrew, bool isUnearthedArcana)
			: base(name, isHomebrew, isUnearthedArcana)
		{
		}

		public void SetVisibility(bool showHomebrew, bool showUnearthedArcana)
		{
			IsVisible = ShownWith(showHomebrew, showUnearthedArcana);
		}
	}
}
