namespace SpellViewer.ViewModel
{
	/// <summary>
	/// A dated correction to a spell.
	/// </summary>
	public class Errata : BaseViewModel
	{
		private string m_month;
		private string m_year;
		private string m_text;

		public string Month
		{
			get { return m_month; }
			set
			{
				m_month = value;
				NotifyPropertyChanged("Month");
				UpdateParent();
			}
		}

		public string Year
		{
			get { return m_year; }
			set
			{
				m_year = value;
				NotifyPropertyChanged("Year");
				UpdateParent();
			}
		}

		public string Text
		{
			get { return m_text; }
			set
			{
				m_text = value;
				NotifyPropertyChanged("Text");
				UpdateParent();
			}
		}

		/// <summary>
		/// The spell this entry belongs to; it is told of every edit so that its errata text
		/// follows.
		/// </summary>
		public Spell Parent { get; set; }

		public Errata(string month, string year, string text, Spell parent)
		{
			m_month = month;
			m_year = year;
			m_text = text;
			Parent = parent;
		}

		private void UpdateParent()
		{
			if (Parent != null) Parent.UpdateErrata();
		}

		/// <summary>
		/// One line of Spell.DisplayErrata, such as "May 2019: The range is 60 feet."
		/// </summary>
		public override string ToString()
		{
			return Month + " " + Year + ": " + Text;
		}
	}
}
