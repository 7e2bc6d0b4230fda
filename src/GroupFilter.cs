using System;
using System.Collections.Generic;
using System.Linq;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// Joins several filters into one: an item passes when every filter passes it.
	/// </summary>
	public class GroupFilter
	{
		private List<Predicate<object>> m_filters = new List<Predicate<object>>();

		public void AddFilter(Predicate<object> filter)
		{
			m_filters.Add(filter);
		}

		public bool Filter(object item)
		{
			return m_filters.All(f => f(item));
		}
	}
}
