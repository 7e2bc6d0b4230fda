using SpellViewer.Persistence;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// The data set (schools, components, sources, classes and every spell) and the spellbooks.
	/// The master list of every spell is read-only and always the first list.
	/// </summary>
	public class SpellViewerModel
	{
		#region Public Properties

		public static string VersionNumber { get { return "1.0"; } }

		public static string Version { get { return "Spell Viewer " + VersionNumber; } }

		public SpellList AllSpells { get; private set; }

		public ObservableCollection<SpellList> SpellLists { get; set; }
		public ObservableCollection<CharacterClass> CharacterClasses { get; set; }
		public ObservableCollection<SpellSchool> SpellSchools { get; set; }
		public ObservableCollection<SpellComponent> SpellComponents { get; set; }
		public ObservableCollection<SpellSource> SpellSources { get; set; }

		#endregion // Public Properties

		#region Constructors

		/// <summary>
		/// Loads the user's data set, or the built-in one the first time, then every saved
		/// spellbook.
		/// </summary>
		public SpellViewerModel()
		{
			if (File.Exists(ConfigManager.DataSetFile))
			{
				ReadRawData(XDocument.Load(ConfigManager.DataSetFile));
			}
			else
			{
				Defaults.Load();
			}
			SetDataSet();
			LoadSpellbooks();
		}

		#endregion // Constructors

		#region Public Methods

		public void DuplicateSpellbook(SpellList list)
		{
			SpellLists.Add(new SpellList(list));
		}

		/// <summary>
		/// Writes the whole data set to one XML file: schools, components, sources, the class
		/// tree with each class's spells, and every spell.
		/// </summary>
		public void ExportRawData(string file)
		{
			XElement root = new XElement("SpellViewerData",
				new XElement("Version", VersionNumber),
				new XElement("Schools", SpellSchools.Select(s => OptionToXML("School", s))),
				new XElement("Components", SpellComponents.Select(c => OptionToXML("Component", c, new XElement("Initial", c.Initial)))),
				new XElement("Sources", SpellSources.Select(s => OptionToXML("Source", s))),
				new XElement("Classes", CharacterClasses.Select(ClassToXML)),
				new XElement("Spells", AllSpells.Spells.Select(s => s.ToXML())));
			new XDocument(root).Save(file);
		}

		/// <summary>
		/// Replaces the data set with the one in the file, which ExportRawData wrote, and reloads
		/// the saved spellbooks against it.
		/// </summary>
		public void ImportRawData(string file)
		{
			XDocument doc = XDocument.Load(file);
			Defaults.Unload();
			ReadRawData(doc);
			SetDataSet();
			LoadSpellbooks();
			SaveDataSet();
		}

		/// <summary>
		/// Goes back to the built-in data set and deletes every spellbook, saved ones too.
		/// </summary>
		public void ResetToDefault()
		{
			foreach (SpellList l in SpellLists.Where(l => l.NotReadOnly))
			{
				l.RemoveSpellbookConfig();
			}
			Defaults.Unload();
			Defaults.Load();
			SetDataSet();
			SaveDataSet();
		}

		/// <summary>
		/// Removes the spell from the master list, from every spellbook with its prepared and
		/// innate entries, and from every class.
		/// </summary>
		public void DeleteSpell(Spell s)
		{
			if (null == s) return;
			foreach (SpellList l in SpellLists)
			{
				l.RemoveSpell(s);
			}
			foreach (CharacterClass c in s.Classes.ToList())
			{
				c.RemoveSpell(s);
				s.RemoveClass(c);
			}
		}

		/// <summary>
		/// Keeps the data set as it is now for the next start.
		/// </summary>
		public void SaveDataSet()
		{
			ExportRawData(ConfigManager.DataSetFile);
		}

		#endregion // Public Methods

		#region Private Methods

		/// <summary>
		/// Fills the Defaults lists from the XML. The components are set on the model before the
		/// spells are read, since a spell finds its components there, and the classes come last,
		/// since they find their spells in Defaults.Spells.
		/// </summary>
		private void ReadRawData(XDocument doc)
		{
			XElement root = doc.Root;
			foreach (XElement x in root.Element("Schools").Elements())
				Defaults.SpellSchools.Add(new SpellSchool(x.Element("Name").Value, IsHomebrew(x), IsUnearthedArcana(x)));
			foreach (XElement x in root.Element("Components").Elements())
				Defaults.SpellComponents.Add(new SpellComponent(x.Element("Name").Value, x.Element("Initial").Value, IsHomebrew(x), IsUnearthedArcana(x)));
			foreach (XElement x in root.Element("Sources").Elements())
				Defaults.SpellSources.Add(new SpellSource(x.Element("Name").Value, IsHomebrew(x), IsUnearthedArcana(x)));
			SpellComponents = new ObservableCollection<SpellComponent>(Defaults.SpellComponents);
			foreach (XElement x in root.Element("Spells").Elements())
				Defaults.Spells.Add(new Spell(x, this));
			foreach (XElement x in root.Element("Classes").Elements())
				Defaults.CharacterClasses.Add(ClassFromXML(x, true));
		}

		private static bool IsHomebrew(XElement x)
		{
			return (bool)x.Element("IsHomebrew");
		}

		private static bool IsUnearthedArcana(XElement x)
		{
			return (bool)x.Element("IsUnearthedArcana");
		}

		private static XElement OptionToXML(string name, FilterOption o, params XElement[] more)
		{
			return new XElement(name,
				new XElement("Name", o.Name),
				new XElement("IsHomebrew", o.IsHomebrew),
				new XElement("IsUnearthedArcana", o.IsUnearthedArcana),
				more);
		}

		private static XElement ClassToXML(CharacterClass c)
		{
			return new XElement("Class",
				new XElement("Name", c.Name),
				new XElement("IsHomebrew", c.IsHomebrew),
				new XElement("IsUnearthedArcana", c.IsUnearthedArcana),
				new XElement("Spells", c.SpellList.Select(s => new XElement("Spell", s.ID))),
				new XElement("Subclasses", c.Children.Select(ClassToXML)));
		}

		private static CharacterClass ClassFromXML(XElement x, bool isRoot)
		{
			List<CharacterClass> children = x.Element("Subclasses").Elements().Select(c => ClassFromXML(c, false)).ToList();
			List<string> spellIds = x.Element("Spells").Elements().Select(s => s.Value).ToList();
			return new CharacterClass(x.Element("Name").Value, "", children, spellIds, isRoot, IsHomebrew(x), IsUnearthedArcana(x));
		}

		/// <summary>
		/// Makes the data set in the Defaults lists the model's, with a new master list.
		/// </summary>
		private void SetDataSet()
		{
			SpellSchools = new ObservableCollection<SpellSchool>(Defaults.SpellSchools);
			SpellComponents = new ObservableCollection<SpellComponent>(Defaults.SpellComponents);
			SpellSources = new ObservableCollection<SpellSource>(Defaults.SpellSources);
			CharacterClasses = new ObservableCollection<CharacterClass>(Defaults.CharacterClasses);
			AllSpells = new SpellList("All Spells", true, new ObservableCollection<Spell>(Defaults.Spells));
			SpellLists = new ObservableCollection<SpellList>() { AllSpells };
		}

		private void LoadSpellbooks()
		{
			foreach (SpellListConfigSection config in ConfigManager.LoadSpellLists())
			{
				SpellLists.Add(new SpellList(this, config));
			}
		}

		#endregion // Private Methods
	}
}
