using System;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// A named on/off option, such as one of the level filters.
	/// </summary>
	public class Flag : BaseViewModel
	{
		private string m_name;
		private bool m_value;
		private Action m_onChange;

		public string Name
		{
			get { return m_name; }
		}

		public bool Value
		{
			get { return m_value; }
			set
			{
				m_value = value;
				NotifyPropertyChanged("Value");
				if (m_onChange != null) m_onChange();
			}
		}

		public Flag(string name, bool value, Action onChange)
		{
			m_name = name;
			m_value = value;
			m_onChange = onChange;
		}
	}
}
