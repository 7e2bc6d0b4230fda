using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SpellViewer.Persistence
{
	/// <summary>
	/// The saved copy of one spellbook, kept by ConfigManager under its ID.
	/// </summary>
	public class SpellListConfigSection
	{
		public string ID { get; private set; }
		public string Name { get; set; }
		public ConfigSectionCollection<SpellConfigSection> Spells { get; private set; }
		public ConfigSectionCollection<SpellConfigSection> Prepared { get; private set; }
		public ConfigSectionCollection<SpellUsageConfigSection> Slots { get; private set; }
		public ConfigSectionCollection<SpellUsageConfigSection> Innate { get; private set; }

		public SpellListConfigSection(string id, string name)
		{
			ID = id;
			Name = name;
			Spells = new ConfigSectionCollection<SpellConfigSection>();
			Prepared = new ConfigSectionCollection<SpellConfigSection>();
			Slots = new ConfigSectionCollection<SpellUsageConfigSection>();
			Innate = new ConfigSectionCollection<SpellUsageConfigSection>();
		}
	}

	/// <summary>
	/// A spell of a spellbook, by its ID.
	/// </summary>
	public class SpellConfigSection
	{
		/// <summary>
		/// ConfigManager.UpdateSpellID moves it when the spell is renamed.
		/// </summary>
		public string ID { get; internal set; }

		public SpellConfigSection(string id)
		{
			ID = id;
		}
	}

	/// <summary>
	/// A counter of a spellbook: the slots of one level, or the uses of an innate spell.
	/// </summary>
	public class SpellUsageConfigSection : SpellConfigSection
	{
		public int Current { get; set; }
		public int Max { get; set; }

		public SpellUsageConfigSection(string id, int current, int max) : base(id)
		{
			Current = current;
			Max = max;
		}
	}

	/// <summary>
	/// The sections of one kind in a spellbook, found by ID.
	/// </summary>
	public class ConfigSectionCollection<T> : IEnumerable<T> where T : SpellConfigSection
	{
		private List<T> m_items = new List<T>();

		/// <summary>
		/// The first section with this ID, or null.
		/// </summary>
		public T this[string id]
		{
			get { return m_items.FirstOrDefault(i => i.ID == id); }
		}

		public void Add(T item)
		{
			m_items.Add(item);
		}

		public void Remove(T item)
		{
			m_items.Remove(item);
		}

		public void Remove(string id)
		{
			m_items.RemoveAll(i => i.ID == id);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
