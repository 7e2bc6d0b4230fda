namespace SpellViewer.ViewModel
{
	public class SpellComponent : FilterOption
	{
		private string m_initial;

		/// <summary>
		/// The short form shown in a spell's component line, such as "V".
		/// </summary>
		public string Initial
		{
			get { return m_initial; }
			set
			{
				m_initial = value;
				NotifyPropertyChanged("Initial");
			}
		}

		public SpellComponent(string name, string initial, bool isHomebrew, bool isUnearthedArcana)
			: base(name, isHomebrew, isUnearthedArcana)
		{
			m_initial = initial;
		}
	}
}
