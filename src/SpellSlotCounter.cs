using System;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// The current and maximum spell slots of one level, such as "3rd-Level". It counts like an
	/// innate spell's uses, but is named by its level instead of a spell.
	/// </summary>
	public class SpellSlotCounter : InnateSpellCounter
	{
		private string m_id;

		public new string ID { get { return m_id; } }

		public SpellSlotCounter(Action<SpellSlotCounter> update, string id, int current, int max)
			: base(null, null, current, max)
		{
			m_id = id;
			// As in the base class, the callback is set only after Current and Max.
			m_update = c => update(this);
		}
	}
}
