using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Data;
using System.Windows;
using System.IO;
using SpellViewer.Persistence;


namespace SpellViewer.ViewModel
{
	public class SpellList : BaseViewModel
	{
		#region Properties

		#region Name (string)

		private string m_name;
		public string Name
		{
			get { return m_name; }
			set
			{
				m_name = value;
				NotifyPropertyChanged("Name");
				
				//	Update the config?
				if (null != m_config)
				{
					m_config.Name = m_name;
					UpdateConfig();
				}
			}
		}

		#endregion

		#region ReadOnly (bool)

		private bool m_readOnly;
		public bool ReadOnly
		{
			get { return m_readOnly; }
			set
			{
				m_readOnly = value;
				NotifyPropertyChanged("ReadOnly");
			}
		}

		/// <summary>
		/// This property exists so that the UI can bind to it and know when its not read-only.
		/// </summary>
		/// <remarks>
		/// A styling trigger will not work with two properties.  Trust me, I've tried.
		/// </remarks>
		public bool NotReadOnly
		{
			get
			{
				return !m_readOnly;
			}
		}

		#endregion

		#region Spells (ObservableCollection<Spell>)

		private ObservableCollection<Spell> m_spells;
		/// <summary>
		/// The master list of spells for this spellbook.
		/// </summary>
		/// <remarks>
		/// This also represents the default view for the spells.
		/// </remarks>
		public ObservableCollection<Spell> Spells
		{
			get { return m_spells; }
			set
			{
				m_spells = value;
				NotifyPropertyChanged("Spells");
			}
		}

		#endregion

		public ListCollectionView CVS_SpellList { get; set; }

		public ListCollectionView CVS_PreparedSpells { get; set; }

		#region SelectedSpell (Spell)

		private Spell m_selectedSpell = default(Spell);
		/// <summary>
		/// The currently selected spell.
		/// </summary>
		public Spell SelectedSpell
		{
			get { return m_selectedSpell; }
			set
			{
				m_selectedSpell = value;
				NotifyPropertyChanged("SelectedSpell");
				NotifyPropertyChanged("SpellIsSelected");
			}
		}

		#endregion

		private ObservableCollection<SpellSlotCounter> m_spellSlots;
		public ObservableCollection<SpellSlotCounter> SpellSlots
		{
			get { return m_spellSlots; }
			set
			{
				m_spellSlots = value;
				NotifyPropertyChanged("SpellSlots");
			}
		}

		private ObservableCollection<Spell> m_preparedSpells;
		public ObservableCollection<Spell> PreparedSpells
		{
			get { return m_preparedSpells; }
			set
			{
				m_preparedSpells = value;
				NotifyPropertyChanged("PreparedSpells");
			}
		}
		
		private ObservableCollection<InnateSpellCounter> m_innateSpells;
		public ObservableCollection<InnateSpellCounter> InnateSpells
		{
			get { return m_innateSpells; }
			set
			{
				m_innateSpells = value;
				NotifyPropertyChanged("InnateSpells");
			}
		}

		public Spell this[string id]
		{
			get { return Spells.SingleOrDefault(s => s.ID == id); }
			set
			{
				Spell spell = Spells.SingleOrDefault(x => x.ID == id);
				if (null != spell)
				{
					Spells[Spells.IndexOf(spell)] = value;
				}
				NotifyPropertyChanged("Spells");
			}
		}

		#region Header

		private string m_header;
		/// <summary>
		/// Provides a heading to be displayed for the spell list.
		/// </summary>
		public string Header
		{
			get { return m_header; }
			set
			{
				m_header = value;
				NotifyPropertyChanged("Header");
			}
		}

		#endregion

		/// <summary>
		/// Whether or not a spell has been selected from the spell list.
		/// </summary>
		public bool SpellIsSelected { get { return null != SelectedSpell; } }


		#endregion

		public override string ToString()
		{
			return Name;
		}

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="name">The name of the spell list</param>
		/// <param name="readOnly">Indicates whether or not the spell list can be modified once created.</param>
		/// <param name="spells">The master list of spells.</param>
		public SpellList(string name, bool readOnly, ObservableCollection<Spell> spells)
		{
			// Name is set while m_config is still null, so the setter does not save anything yet;
			// the config is built and saved once at the end by SetDefaultSpellbookConfig.
			Name = name;
			ReadOnly = readOnly;
			Spells = spells;

			//  Set the initial view
			ResetSpellView();

			SpellSlots = new ObservableCollection<SpellSlotCounter>()
			{
				new SpellSlotCounter(SetSpellSlotsConfig,"1st-Level",0,0),
				new SpellSlotCounter(SetSpellSlotsConfig,"2nd-Level",0,0),
				new SpellSlotCounter(SetSpellSlotsConfig,"3rd-Level",0,0),
				new SpellSlotCounter(SetSpellSlotsConfig,"4th-Level",0,0),
				new SpellSlotCounter(SetSpellSlotsConfig,"5th-Level",0,0),
				new SpellSlotCounter(SetSpellSlotsConfig,"6th-Level",0,0),
				new SpellSlotCounter(SetSpellSlotsConfig,"7th-Level",0,0),
				new SpellSlotCounter(SetSpellSlotsConfig,"8th-Level",0,0),
				new SpellSlotCounter(SetSpellSlotsConfig,"9th-Level",0,0)

			};

			PreparedSpells = new ObservableCollection<Spell>();

			ResetPreparedView();

			InnateSpells = new ObservableCollection<InnateSpellCounter>();

			SetDefaultSpellbookConfig();
		}

		/// <summary>
		/// Constructor for reading from config file
		/// </summary>
		/// <param name="svm"></param>
		/// <param name="config"></param>
		public SpellList(SpellViewerModel svm, SpellListConfigSection config)
		{
			// Name is assigned before m_config, so loading a list does not trigger a save through
			// the Name setter.
			Name = config.Name;
			m_config = config;
			ReadOnly = false;

			//  Set defaults:
			Spells = new ObservableCollection<Spell>();
			SpellSlots = new ObservableCollection<SpellSlotCounter>();
			PreparedSpells = new ObservableCollection<Spell>();
			InnateSpells = new ObservableCollection<InnateSpellCounter>();

			//  Loop through and load everything.
			//  Track for needed save:
			bool needsSave = false;

			#region Spells

			// Iterates over a snapshot because unknown IDs are removed from m_config.Spells inside
			// the loop.
			var spells = m_config.Spells.ToList();
			foreach (var s in spells)
			{
				var spell = svm.AllSpells.GetSpellByID(s.ID);
				if (null == spell)
				{
					//  This is a problem.  
					MessageBox.Show("Could not find " + s.ID + " in the spell list. removing it from the spellbook " + Name);
					// The stale ID leaves the config here, and needsSave rebuilds and saves the
					// whole section once the loading is done.
					m_config.Spells.Remove(s.ID);
					needsSave=true;
				}
				else
				{
					Spells.Add(spell);
				}
			}
			
			//  Reset the view
			ResetSpellView();
			#endregion

			#region Slots

			// Slots come back in the order and with the IDs stored in config, which has no fixed
			// count of nine like the XML import has.
			foreach (var s in m_config.Slots)
			{
				SpellSlots.Add(new SpellSlotCounter(SetSpellSlotsConfig, s.ID, s.Current, s.Max));
			}

			#endregion

			#region Prepared
			// Snapshot again, since entries not on this list are removed from m_config.Prepared
			// while looping.
			var prepared = m_config.Prepared.ToList();
			foreach (var p in prepared)
			{
				// A prepared spell must already be one of this list's Spells; it is resolved from
				// Spells rather than from the global list.
				if (Spells.FirstOrDefault(s=>s.ID == p.ID) != null)
				{
					Spell spell = GetSpellByID(p.ID);
					if (null != spell)
					{
						PreparedSpells.Add(spell);
					}
				}
				else
				{
					//  This is a problem.  
					MessageBox.Show("Cannot add " + p.ID + " as a prepared spell for " + Name + ", as the list does not contain that spell.");
					m_config.Prepared.Remove(p.ID);
					needsSave = true;
				}
			}
			
			//  Reset the view
			ResetPreparedView();

			#endregion

			#region Innate

			// Snapshot for the same reason as the prepared loop: m_config.Innate is modified
			// inside it.
			var innate = m_config.Innate.ToList();
			foreach (var s in innate)
			{
				if (Spells.FirstOrDefault(x => x.ID == s.ID) != null)
				{
					Spell spell = GetSpellByID(s.ID);
					if (null != spell)
					{
						InnateSpells.Add(new InnateSpellCounter(SetInnateSpellsConfig, spell, s.Current, s.Max));
					}
				}
				else
				{
					//  This is a problem.  
					MessageBox.Show("Cannot add " + s.ID + " as an innate spell for " + Name + ", as the list does not contain that spell.");
					m_config.Innate.Remove(s.ID);
					needsSave = true;
				}
			}
			
			#endregion

			//  Make sure nothing changed
			if (needsSave == true)
			{
				// Passing false keeps the existing config ID, so the cleaned config overwrites the
				// same saved entry instead of creating a second spellbook.
				SetDefaultSpellbookConfig(false);
			}
		}

		/// <summary>
		/// Constructor for importing from an XML File.
		/// </summary>
		/// <param name="svm"></param>
		/// <param name="doc"></param>
		public SpellList(SpellViewerModel svm, XDocument doc)
		{
			// Any of these elements may be missing; each section below falls back to an empty or
			// default collection when its element is null.
			XElement version = doc.Root.Element("Version");
			XElement name = doc.Root.Element("Name");
			XElement spells = doc.Root.Element("Spells");
			XElement slots = doc.Root.Element("SpellSlots");
			XElement prepared = doc.Root.Element("PreparedSpells");
			XElement innates = doc.Root.Element("InnateSpells");

			//  Check version:
			if (null == version || version.Value.ToLower() != SpellViewerModel.VersionNumber.ToLower())
			{
				// The comparison ignores case, and a missing Version element is treated the same
				// as a mismatch; the import still continues.
				MessageBox.Show("The list you are importing was created in an older version of the SpellViewer. There may be problems during this import, so double-check the list after importing.");
			}

			//  Set name:
			if (null == name)
			{
				Name = "Spellbook";
			}
			else
			{
				Name = name.Value;
			}

			#region Spells

			//  Add the spells
			Spells = new ObservableCollection<Spell>();
			if (null != spells)
			{
				foreach (var s in spells.Elements())
				{
					Spell spell = svm.AllSpells.GetSpellByID(s.Value);
					if (null != spell)
					{
						Spells.Add(spell);
					}
					else
					{
						MessageBox.Show("Could not find " + s.Value + ". Removing it from the spellbook.");
					}
				}
			}
			#endregion

			#region Slots

			SpellSlots = new ObservableCollection<SpellSlotCounter>();
			//  Must have the right number of slots,
			//  so quick-check first; a wrong count gets the default values below.
			if (null != slots && slots.Elements().Count() != 9)
			{
				MessageBox.Show("There was an error loading the spell slots, and they have been reset.");
				slots = null;
			}
			if (null != slots)
			{
				// Runs from 1 to 9, so element i - 1 is read; the count check above keeps the
				// index in range.
				for (int i = 1; i <= 9; i++)
				{
					var slot = slots.Elements().ToList()[i - 1];
					string id = (null != slot.Element("id")) ? slot.Element("id").Value : null;
					string current = (null != slot.Element("current")) ? slot.Element("current").Value : null;
					string max = (null != slot.Element("max")) ? slot.Element("max").Value : null;

					int curInt;
					int maxInt;

					// One bad slot resets all nine to zero and the break discards any slots
					// already read, so slots are never half imported.
					if (id == null || current == null || max == null || !int.TryParse(current, out curInt) || !int.TryParse(max, out maxInt))
					{
						MessageBox.Show("There was an error loading the spell slots, and they have been reset.");
						//  Set default values and stop loading
						SpellSlots = new ObservableCollection<SpellSlotCounter>()
						{
							new SpellSlotCounter(SetSpellSlotsConfig,"1st-Level",0,0),
							new SpellSlotCounter(SetSpellSlotsConfig,"2nd-Level",0,0),
							new SpellSlotCounter(SetSpellSlotsConfig,"3rd-Level",0,0),
							new SpellSlotCounter(SetSpellSlotsConfig,"4th-Level",0,0),
							new SpellSlotCounter(SetSpellSlotsConfig,"5th-Level",0,0),
							new SpellSlotCounter(SetSpellSlotsConfig,"6th-Level",0,0),
							new SpellSlotCounter(SetSpellSlotsConfig,"7th-Level",0,0),
							new SpellSlotCounter(SetSpellSlotsConfig,"8th-Level",0,0),
							new SpellSlotCounter(SetSpellSlotsConfig,"9th-Level",0,0)
						};
						break;
					}
					else
					{
						SpellSlots.Add(new SpellSlotCounter(SetSpellSlotsConfig,id, curInt, maxInt));
					}
				}
			}
			else //  Default values
			{
				SpellSlots = new ObservableCollection<SpellSlotCounter>()
				{
					new SpellSlotCounter(SetSpellSlotsConfig,"1st-Level",0,0),
					new SpellSlotCounter(SetSpellSlotsConfig,"2nd-Level",0,0),
					new SpellSlotCounter(SetSpellSlotsConfig,"3rd-Level",0,0),
					new SpellSlotCounter(SetSpellSlotsConfig,"4th-Level",0,0),
					new SpellSlotCounter(SetSpellSlotsConfig,"5th-Level",0,0),
					new SpellSlotCounter(SetSpellSlotsConfig,"6th-Level",0,0),
					new SpellSlotCounter(SetSpellSlotsConfig,"7th-Level",0,0),
					new SpellSlotCounter(SetSpellSlotsConfig,"8th-Level",0,0),
					new SpellSlotCounter(SetSpellSlotsConfig,"9th-Level",0,0)
				};
	
			}
			#endregion

			#region Prepared

			PreparedSpells = new ObservableCollection<Spell>();
			if (null != prepared)
			{
				foreach (var p in prepared.Elements())
				{
					string id = p.Value;
					if (null == id)
					{
						MessageBox.Show("There was an error loading one of the prepared spells.");
					}
					else if (this.Spells.FirstOrDefault(s => s.ID == id) == null)
					{
						MessageBox.Show("The prepared spell " + id + " was removed because that spell is not on the list.");
					}
					else
					{
						Spell spell = GetSpellByID(id);
						PreparedSpells.Add(spell);
					}
				}
			} 
			#endregion

			#region Innates

			InnateSpells = new ObservableCollection<InnateSpellCounter>();

			//  Load innates:
			if (null != innates)
			{
				foreach (var s in innates.Elements())
				{
					string id = (null != s.Element("id")) ? s.Element("id").Value : null;
					string current = (null != s.Element("current")) ? s.Element("current").Value : null;
					string max = (null != s.Element("max")) ? s.Element("max").Value : null;

					int curInt;
					int maxInt;

					// Each innate entry needs id, current and max, with both numbers parsing as
					// int; a bad entry is skipped with a message and the rest still load.
					if (id == null || current == null || max == null || !int.TryParse(current, out curInt) || !int.TryParse(max, out maxInt))
					{
						MessageBox.Show("There was an error loading one of the innate spells.");
					}
					else if (this.Spells.FirstOrDefault(x => x.ID == id) == null)
					{
						MessageBox.Show("The innate spell " + id + " was removed because that spell is not on the list.");
					}
					else
					{
						Spell spell = GetSpellByID(id);
						InnateSpells.Add(new InnateSpellCounter(SetInnateSpellsConfig, spell,curInt, maxInt));
					}
				}
			}

			#endregion

			//  FINALLY - Set to not read-only
			ReadOnly = false;

			//  Reset views
			ResetSpellView();
			ResetPreparedView();

			//  Save the config
			SetDefaultSpellbookConfig();
		}

		/// <summary>
		/// Copy constructor, for adding a secret base spell list to the user's one.
		/// </summary>
		/// <param name="list"></param>
		public SpellList(SpellList list)
		{
			//  Set some defaults:
			Name = list.Name;
			ReadOnly = false;
			// The new collection holds the same Spell objects as the source list; only the
			// collection is new.
			Spells = new ObservableCollection<Spell>(list.Spells);
			SpellSlots = new ObservableCollection<SpellSlotCounter>();
			foreach (var s in list.SpellSlots)
			{
				// New counters are bound to this list's callbacks, so changing a counter updates
				// this copy's config and not the source's.
				SpellSlots.Add(new SpellSlotCounter(SetSpellSlotsConfig, s.ID, s.Current, s.Max));
			}
			PreparedSpells = new ObservableCollection<Spell>();
			foreach (var s in list.PreparedSpells)
			{
				PreparedSpells.Add(s);
			}
			InnateSpells = new ObservableCollection<InnateSpellCounter>();
			foreach (var s in list.InnateSpells)
			{
				// Built from s.Source so the counter refers to the Spell and reports back to this
				// list's innate config.
				InnateSpells.Add(new InnateSpellCounter(SetInnateSpellsConfig, s.Source, s.Current, s.Max));
			}

			//  Reset Views
			ResetSpellView();
			ResetPreparedView();

			//  Save the config
			SetDefaultSpellbookConfig();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Forces the UI to refresh the ListView if it did not previously update.
		/// </summary>
		public void RefreshList()
		{
			ResetSpellView();
		}

		private void SortSpellView()
		{
			if (null != CVS_SpellList)
			{
				CVS_SpellList.SortDescriptions.Add(new SortDescription("Level", ListSortDirection.Ascending));
				CVS_SpellList.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			}
		}

		private void GroupSpellView()
		{
			if (null != CVS_SpellList)
			{
				CVS_SpellList.GroupDescriptions.Add(new PropertyGroupDescription("Level"));
			}
		}

		private void ResetSpellView()
		{
			if (null == CVS_SpellList)
			{
				// The view is created only once; later resets reuse it so UI bindings to
				// CVS_SpellList keep the same object.
				CVS_SpellList = new ListCollectionView(Spells);
			}
			else
			{
				// Cleared before re-adding, otherwise every reset would stack duplicate sort and
				// group descriptions.
				CVS_SpellList.SortDescriptions.Clear();
				CVS_SpellList.GroupDescriptions.Clear();
			}
			SortSpellView();
			GroupSpellView();

			//  Add a (new) filter
			if (!ReadOnly)
			{
				// Read-only lists get no filter, so FilterPreparedFlag has no effect on them.
				CVS_SpellList.Filter = FilterByPrepared;
			}
		}

		private void SortPreparedView()
		{
			if (null != CVS_PreparedSpells)
			{
				CVS_PreparedSpells.SortDescriptions.Add(new SortDescription("Level", ListSortDirection.Ascending));
				CVS_PreparedSpells.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			}
		}

		private void GroupPreparedView()
		{
			if (null != CVS_PreparedSpells)
			{
				CVS_PreparedSpells.GroupDescriptions.Add(new PropertyGroupDescription("Level"));
			}
		}

		private void ResetPreparedView()
		{
			if (null == CVS_PreparedSpells)
			{
				CVS_PreparedSpells = new ListCollectionView(PreparedSpells);
			}
			else
			{
				CVS_PreparedSpells.SortDescriptions.Clear();
				CVS_PreparedSpells.GroupDescriptions.Clear();
			}
			SortPreparedView();
			GroupPreparedView();
		}

		/// <summary>
		/// Returns the spell associated with the given ID.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public Spell GetSpellByID(string id)
		{
			// SingleOrDefault throws if two spells share an ID; AddSpell keeps IDs unique by
			// checking Contains first.
			return Spells.SingleOrDefault(s => s.ID == id);
		}

		/// <summary>
		/// Adds the given spell to the spell list.
		/// </summary>
		/// <param name="s">The spell to add.</param>
		/// <returns>Whether or not the spell was successfully added.</returns>
		public bool AddSpell(Spell s)
		{
			if (null == s)
			{
				return false;
			}

			//	Check to see if this spell is already in the list.
			if (this.Contains(s))
			{
				MessageBox.Show(Name + " already contains the spell " + s.Name);
				return false;
			}
			Spells.Add(s);
			SelectedSpell = s;
			// The read-only master list has no config.
			if (null != m_config)
			{
				m_config.Spells.Add(new SpellConfigSection(s.ID));
			}
			UpdateConfig();

			return true;
		}

		/// <summary>
		/// Removes the given spell from the spell list.
		/// </summary>
		/// <param name="s">The spell to remove.</param>
		public void RemoveSpell(Spell s)
		{
			if (null == s)
			{
				return;
			}

			//	Make sure this is actually a spell in the list.
			if (!Spells.Contains(s))
			{
				return;
			}

			// If the removed spell was selected, selection moves to the one before it, clamped to
			// 0; for example, removing selected index 2 of five selects index 1. Otherwise it
			// moves to the spell that took the removed one's place, or the last one.
			int backupSelectPos = Spells.IndexOf(s);
			if (SelectedSpell == s)
			{
				backupSelectPos--;
				if (backupSelectPos < 0)
				{
					backupSelectPos = 0;
				}
			}

			Spells.Remove(s);
			if (Spells.Count > 0)
			{
				SelectedSpell = Spells[Math.Min(backupSelectPos, Spells.Count - 1)];
			}
			else
			{
				SelectedSpell = null;
			}

			//  Remove from config:
			if (null != m_config)
			{
				m_config.Spells.Remove(s.ID);
			}
			// A prepared spell must be on the list, so it goes too.
			RemovePreparedSpell(s);

			// RemoveInnateSpell saves the config itself when it finds the innate entry, so
			// UpdateConfig is called here only in the other case.
			if (InnateSpells.Any(c => c.ID == s.ID))
			{
				RemoveInnateSpell(s);
			}
			else
			{
				UpdateConfig();
			}
		}

		/// <summary>
		/// Checks to see if the spell list contains the spell.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public bool Contains(Spell s)
		{
			// Compares by ID, so another Spell instance with the same ID counts as contained.
			return Spells.Any(x => x.ID == s.ID);
		}
        
		public void AddInnateSpell(Spell spell)
		{
			// A new innate spell starts at 1 current use out of 1 maximum, in both the counter and
			// the config.
			//  Add to the counter list:
			InnateSpells.Add(new InnateSpellCounter(SetInnateSpellsConfig, spell, 1, 1));
			//  Add to the config collection
			m_config.Innate.Add(new SpellUsageConfigSection(spell.ID, 1, 1));
			UpdateConfig();
			NotifyPropertyChanged("InnateSpells");
		}

		public void RemoveInnateSpell(Spell spell)
		{
			if (null == InnateSpells)
			{
				return;
			}

			//  Remove the counter
			var suc = InnateSpells.FirstOrDefault(c => c.ID == spell.ID);
			if (null != suc)
			{
				InnateSpells.Remove(suc);
				//  Remove from config
				SpellUsageConfigSection sec = m_config.Innate[suc.ID];
				if (null != sec)
				{
					m_config.Innate.Remove(sec);
					UpdateConfig();
					NotifyPropertyChanged("InnateSpells");
				}
			}
		}

		public void AddPreparedSpell(Spell spell)
		{
			PreparedSpells.Add(spell);
			m_config.Prepared.Add(new SpellConfigSection(spell.ID));
			UpdateConfig();
			NotifyPropertyChanged("PreparedSpells");
		}

		public void RemovePreparedSpell(Spell spell)
		{
			if (null == PreparedSpells)
			{
				return;
			}
			var toRemove = PreparedSpells.FirstOrDefault(c => c.ID == spell.ID);
			if (null != toRemove)
			{
				PreparedSpells.Remove(toRemove);
				if (FilterPreparedFlag) ApplyPreparedFilter();
				//  Remove from config
				SpellConfigSection sec = m_config.Prepared[toRemove.ID];
				if (null != sec)
				{
					m_config.Prepared.Remove(sec);
					UpdateConfig();
					NotifyPropertyChanged("PreparedSpells");
				}
			}
		}

		#endregion

		private Func<Spell, bool> m_addSpellCommand;

		public Func<Spell, bool> AddSpellCommand
		{
			get
			{
				if (null == m_addSpellCommand)
				{
					m_addSpellCommand = new Func<Spell, bool>(AddSpell);
				}
				return m_addSpellCommand;
			}
		}

		public void ExportSpellListToXML(string file)
		{
			new XDocument(SpellListToXML()).Save(file);
		}

		public void ExportSpellListToText(string file)
		{
			StreamWriter writer = File.CreateText(file);
			// Levels 0 to 9 are written in ascending order, including level 0; a level with no
			// spells gets no heading.
			for (int i = 0; i <= 9; i++)
			{
				var spells = Spells.Where(s => s.Level == i);
                if (spells.Count() > 0)
                {

                    writer.WriteLine("Level " + i);
                    writer.WriteLine("-------");
                    foreach (var s in spells)
                    {
                        writer.WriteLine(s.ToTextBlock() + System.Environment.NewLine);
                    }
                }
			}
			writer.Close();
		}

		private XElement SpellListToXML()
		{
			if (Name == null || Spells == null)
			{
				return null;
			}

			// Element names here must match those read by the XML import constructor: Name,
			// Version, Spells, SpellSlots, PreparedSpells and InnateSpells.
			var root = new XElement("SpellList",
							new XElement("Name", this.Name),
							new XElement("Version", SpellViewerModel.VersionNumber));

			//  Set up child elements.
			XElement spells = new XElement("Spells");
			XElement slots = new XElement("SpellSlots");
			XElement prepared = new XElement("PreparedSpells");
			XElement innate = new XElement("InnateSpells");

			//  Set up Spells:
			foreach (var s in Spells)
			{
				spells.Add(new XElement("Spell", s.ID));
			}

			//  Set up SpellSlots
			foreach (var s in SpellSlots)
			{
				// Each slot is written with id, current and max children, which is the shape the
				// import parses with int.TryParse.
				slots.Add(new XElement("SpellSlotUsage",
								new XElement("id", s.ID),
								new XElement("current", s.Current),
								new XElement("max", s.Max)
								));
			}

			//  Prepared
			foreach (var s in PreparedSpells)
			{
				prepared.Add(new XElement("Spell", s.ID));
			}

			//  Innate
			foreach (var s in InnateSpells)
			{
				innate.Add(new XElement("InnateSpellUsage",
									new XElement("id", s.ID),
									new XElement("current", s.Current),
									new XElement("max", s.Max)
									));
			}

			//  Add child elements to root:
			root.Add(
				spells,
				slots,
				prepared,
				innate);


			return root;
		}

		#region Filters

		private bool m_filterPreparedFlag;
		public bool FilterPreparedFlag
		{
			get
			{
				return m_filterPreparedFlag;
			}
			set
			{
				m_filterPreparedFlag = value;
				NotifyPropertyChanged("FilterPreparedFlag");
				ApplyPreparedFilter();
			}
		}

		private void ApplyPreparedFilter()
		{
			// Re-runs FilterByPrepared over the whole view after the flag or the prepared spells
			// change.
			CVS_SpellList.Refresh();
		}

		private bool FilterByPrepared(object e)
		{
			// With the flag off every item passes; with it on, only spells whose ID is among
			// PreparedSpells are shown.
			if (FilterPreparedFlag)
			{
				var spell = e as Spell;
				if (null == spell)
				{
					return false;
				}
				return PreparedSpells.Any(s => s.ID == spell.ID);
			}
			return true;
		}

		#endregion

		#region Config

		/// <summary>
		/// Each call returns a fresh GUID, so callers must store the key and not call this again
		/// expecting the same value. Read-only lists get null.
		/// </summary>
		public string GetConfigKey()
		{
			//  Readonly lists should not be added to config.
			if (ReadOnly)
			{
				return null;
			}
			return Guid.NewGuid().ToString();
		}

		private SpellListConfigSection m_config;

		public void SetDefaultSpellbookConfig(bool createNewKey = true)
		{
			//  Readonly lists don't need config saved
			if (ReadOnly)
			{
				return;
			}

            // Rebuilds the config from the current in-memory state; with createNewKey false it
            // reuses m_config.ID, so m_config must already exist.
            m_config = createNewKey ? new SpellListConfigSection(GetConfigKey(), Name) : new SpellListConfigSection(m_config.ID,Name);

			//  Set the defaults
			foreach (var s in Spells)
			{
				m_config.Spells.Add(new SpellConfigSection(s.ID));
			}
			foreach (var s in SpellSlots)
			{
				m_config.Slots.Add(new SpellUsageConfigSection(s.ID,s.Current,s.Max));
			}
			foreach (var s in PreparedSpells)
			{
				m_config.Prepared.Add(new SpellConfigSection(s.ID));
			}
			foreach (var s in InnateSpells)
			{
				m_config.Innate.Add(new SpellUsageConfigSection(s.ID,s.Current,s.Max));
			}

			UpdateConfig();
		}

		public void SetSpellSlotsConfig(SpellSlotCounter suc)
		{
			// Counters find their config entry by ID; a slot with no matching entry is changed in
			// memory but never saved.
			SpellUsageConfigSection c = m_config.Slots[suc.ID];
			if(null != c)
			{
				c.Current = suc.Current;
				c.Max = suc.Max;
				UpdateConfig();
			}
		}

		public void SetInnateSpellsConfig(InnateSpellCounter suc)
		{
			SpellUsageConfigSection c = m_config.Innate[suc.ID];
			if (null != c)
			{
				c.Current = suc.Current;
				c.Max = suc.Max;
				UpdateConfig();
			}
		}

        public void UpdateConfig()
        {
            // Lists without a config, such as read-only ones, never write to the settings.
            if (null != m_config)
            {
                ConfigManager.SaveSpellList(m_config);
            }
        }

		public void RemoveSpellbookConfig()
		{
			ConfigManager.DeleteSpellList(m_config);
		}

		/// <summary>
		/// Rebuilds the saved copy from the list as it is now, under the same key, so that it
		/// follows edited and renamed spells.
		/// </summary>
		public void RefreshConfig()
		{
			SetDefaultSpellbookConfig(false);
		}
		#endregion
	}
}
