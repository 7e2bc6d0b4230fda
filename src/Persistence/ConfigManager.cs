using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SpellViewer.Persistence
{
	/// <summary>
	/// Keeps the user's spellbooks, each as a SpellListConfigSection under its ID, in one XML
	/// file in the user's application-data folder, and writes the file at every change. The
	/// user's data set is kept beside it (DataSetFile).
	/// </summary>
	public static class ConfigManager
	{
		#region Private Members

		private static List<SpellListConfigSection> m_spellLists;
		private static string m_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SpellViewer");

		#endregion // Private Members

		#region Public Properties

		/// <summary>
		/// SpellViewer in the user's application-data folder, unless set (the tests set one of
		/// their own).
		/// </summary>
		public static string Folder
		{
			get
			{
				Directory.CreateDirectory(m_folder);
				return m_folder;
			}
			set { m_folder = value; }
		}

		public static string SpellbooksFile { get { return Path.Combine(Folder, "Spellbooks.xml"); } }

		/// <summary>
		/// The user's data set, in the format of SpellViewerModel.ExportRawData.
		/// </summary>
		public static string DataSetFile { get { return Path.Combine(Folder, "DataSet.xml"); } }

		#endregion // Public Properties

		#region Public Methods

		/// <summary>
		/// Reads every saved spellbook back from the file; these sections are the ones kept from
		/// then on.
		/// </summary>
		public static List<SpellListConfigSection> LoadSpellLists()
		{
			m_spellLists = new List<SpellListConfigSection>();
			if (File.Exists(SpellbooksFile))
			{
				foreach (XElement x in XDocument.Load(SpellbooksFile).Root.Elements("SpellList"))
				{
					m_spellLists.Add(SpellListFromXML(x));
				}
			}
			return m_spellLists.ToList();
		}

		/// <summary>
		/// Saves the section in place of the one with the same ID, or as a new spellbook.
		/// </summary>
		public static void SaveSpellList(SpellListConfigSection config)
		{
			int index = SpellLists.FindIndex(c => c.ID == config.ID);
			if (index < 0)
			{
				SpellLists.Add(config);
			}
			else
			{
				SpellLists[index] = config;
			}
			Save();
		}

		public static void DeleteSpellList(SpellListConfigSection config)
		{
			SpellLists.RemoveAll(c => c.ID == config.ID);
			Save();
		}

		/// <summary>
		/// A renamed spell keeps its place in every saved spellbook: its spells, prepared and
		/// innate spells.
		/// </summary>
		public static void UpdateSpellID(string oldId, string newId)
		{
			foreach (SpellListConfigSection l in SpellLists)
			{
				foreach (SpellConfigSection s in l.Spells.Concat(l.Prepared).Concat(l.Innate))
				{
					if (s.ID == oldId) s.ID = newId;
				}
			}
			Save();
		}

		#endregion // Public Methods

		#region Private Methods

		/// <summary>
		/// The file is read the first time it is needed, so that nothing saved before then
		/// overwrites it.
		/// </summary>
		private static List<SpellListConfigSection> SpellLists
		{
			get
			{
				if (m_spellLists == null) LoadSpellLists();
				return m_spellLists;
			}
		}

		private static void Save()
		{
			XElement root = new XElement("Spellbooks");
			foreach (SpellListConfigSection l in SpellLists)
			{
				root.Add(new XElement("SpellList",
					new XAttribute("ID", l.ID),
					new XAttribute("Name", l.Name),
					l.Spells.Select(s => new XElement("Spell", new XAttribute("ID", s.ID))),
					l.Prepared.Select(s => new XElement("Prepared", new XAttribute("ID", s.ID))),
					l.Slots.Select(s => UsageToXML("Slot", s)),
					l.Innate.Select(s => UsageToXML("Innate", s))));
			}
			new XDocument(root).Save(SpellbooksFile);
		}

		private static XElement UsageToXML(string name, SpellUsageConfigSection s)
		{
			return new XElement(name, new XAttribute("ID", s.ID), new XAttribute("Current", s.Current), new XAttribute("Max", s.Max));
		}

		private static SpellListConfigSection SpellListFromXML(XElement x)
		{
			SpellListConfigSection l = new SpellListConfigSection((string)x.Attribute("ID"), (string)x.Attribute("Name"));
			foreach (XElement s in x.Elements("Spell"))
				l.Spells.Add(new SpellConfigSection((string)s.Attribute("ID")));
			foreach (XElement s in x.Elements("Prepared"))
				l.Prepared.Add(new SpellConfigSection((string)s.Attribute("ID")));
			foreach (XElement s in x.Elements("Slot"))
				l.Slots.Add(UsageFromXML(s));
			foreach (XElement s in x.Elements("Innate"))
				l.Innate.Add(UsageFromXML(s));
			return l;
		}

		private static SpellUsageConfigSection UsageFromXML(XElement s)
		{
			return new SpellUsageConfigSection((string)s.Attribute("ID"), (int)s.Attribute("Current"), (int)s.Attribute("Max"));
		}

		#endregion // Private Methods
	}
}
