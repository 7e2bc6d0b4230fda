/*
 * Represents one spell as a bindable view model whose setters raise change notifications for both
 * the property and any display string derived from it. A spell is built from enum values looked up
 * in the Defaults tables, from a saved XML element, as a copy of another spell, or blank. ToXML
 * writes the element layout the XML constructor reads, plus a Classes list that constructor does
 * not read. Setting Name regenerates the ID, and any change to an already set ID is reported to
 * ConfigManager. For copies, class membership is recorded on the spell and on each class.
 */
using SpellViewer.Persistence;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace SpellViewer.ViewModel
{
    public class Spell: BaseViewModel
    {
        #region Private Members

        private string m_id;
        private string m_name;
        private bool m_concentration;
        private bool m_ritual;
        private int m_level;
        private string m_material;
        private string m_range;
        private string m_castingTime;
        private string m_duration;
        private string m_description;
        private string m_higherLevel;
        private ObservableCollection<CharacterClass> m_classes;
        private ObservableCollection<SpellComponent> m_components;
        /// <summary>
        /// School and source are stored as display names rather than enum values, and ToXML writes
        /// these fields directly.
        /// </summary>
        private string m_school;
        private string m_source;
        private ObservableCollection<Errata> m_errata;
        /// <summary>
        /// Created on the first access to CopyToClipboardCommand and reused afterward.
        /// </summary>
        private RelayCommand m_copyToClipboardCommand;

        #endregion // Private Members

        #region Public Properties

        public string ID
        {
            get { return m_id; }
            // The first assignment, while m_id is still null, skips the remap, and assigning the
            // same ID again also skips it.
            set
            {
                // need to remap the old id to the new in the manager
                if (m_id != null && m_id != value)
                {
                    ConfigManager.UpdateSpellID(m_id, value);
                }
                m_id = value;
                NotifyPropertyChanged("ID");
            }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                NotifyPropertyChanged("Name");
                // Each rename regenerates ID through UpdateID, which may in turn remap the ID in
                // ConfigManager.
                UpdateID();
            }
        }

        public bool Concentration
        {
            get { return m_concentration; }
            set
            {
                m_concentration = value;
                NotifyPropertyChanged("Concentration");
                NotifyPropertyChanged("DisplayDuration");
            }
        }

        public bool Ritual
        {
            get { return m_ritual; }
            set
            {
                m_ritual = value;
                NotifyPropertyChanged("Ritual");
                NotifyPropertyChanged("DisplayLevel");
            }
        }

        public int Level
        {
            get { return m_level; }
            set
            {
                m_level = value;
                NotifyPropertyChanged("Level");
                // Level feeds LevelString and DisplayLevel, so bindings on those are refreshed as
                // well.
                NotifyPropertyChanged("LevelString");
                NotifyPropertyChanged("DisplayLevel");
            }
        }

        public string School
        {
            get { return m_school; }
            set
            {
                m_school = value;
                NotifyPropertyChanged("School");
                NotifyPropertyChanged("DisplayLevel");
            }
        }

        public string Material
        {
            get { return m_material; }
            set
            {
                m_material = value;
                NotifyPropertyChanged("Material");
                NotifyPropertyChanged("DisplayComponents");
            }
        }

        public string Range
        {
            get { return m_range; }
            set
            {
                m_range = value;
                NotifyPropertyChanged("Range");
            }
        }

        public string CastingTime
        {
            get { return m_castingTime; }
            set
            {
                m_castingTime = value;
                NotifyPropertyChanged("CastingTime");
            }
        }

        public string Duration
        {
            get { return m_duration; }
            set
            {
                m_duration = value;
                NotifyPropertyChanged("Duration");
                NotifyPropertyChanged("DisplayDuration");
            }
        }

        public string Description
        {
            get { return m_description; }
            set
            {
                m_description = value;
                NotifyPropertyChanged("Description");
            }
        }

        public string HigherLevel
        {
            get { return m_higherLevel; }
            set
            {
                m_higherLevel = value;
                NotifyPropertyChanged("HigherLevel");
                NotifyPropertyChanged("DisplayHigherLevelFlag");
            }
        }

        public ObservableCollection<CharacterClass> Classes
        {
            get { return m_classes; }
            set
            {
                m_classes = value;
                NotifyPropertyChanged("Classes");
                NotifyPropertyChanged("ClassesToString");
            }
        }

        public ObservableCollection<SpellComponent> Components
        {
            get { return m_components; }
            set
            {
                m_components = value;
                NotifyPropertyChanged("Components");
                NotifyPropertyChanged("DisplayComponents");
            }
        }

        public string SourceMaterial
        {
            get { return m_source; }
            set
            {
                m_source = value;
                NotifyPropertyChanged("SourceMaterial");
            }
        }

        public ObservableCollection<Errata> ErrataList
        {
            get { return m_errata; }
            set
            {
                m_errata = value;
                NotifyPropertyChanged("ErrataList");
                NotifyPropertyChanged("DisplayErrata");
                NotifyPropertyChanged("DisplayErrataFlag");
            }
        }

        public ICommand CopyToClipboardCommand
        {
            get
            {
                if (m_copyToClipboardCommand == null)
                {
                    m_copyToClipboardCommand = new RelayCommand(
                        param => this.CopyToClipboard(),
                        param => this.CanCopyToClipboard()
                        );
                }
                return m_copyToClipboardCommand;
            }
        }

        /// <summary>
        /// Text form of Level for editing. A value int.TryParse accepts sets Level (for example "3"
        /// gives 3), and anything else, such as "abc", leaves Level unchanged without error.
        /// </summary>
        public string LevelString
        {
            get { return this.Level.ToString(); }
            set
            {
                int l;
                if (int.TryParse(value, out l)) { this.Level = l; }
            }
        }

        /// <summary>
        /// Builds the level line from the stored level and school name. Level 0 with school
        /// Evocation gives "Evocation cantrip", 3 gives "3rd-level Evocation" and 5 gives
        /// "5th-level Evocation". A level outside 0 to 9 matches no case and leaves the base text
        /// empty.
        /// </summary>
        public string DisplayLevel
        {
            get
            {
                string l = "";
                switch (this.m_level)
                {
                    case 0:
                        l = m_school + " cantrip";
                        break;
                    case 1:
                        l = "1st-level " + m_school;
                        break;
                    case 2:
                        l = "2nd-level " + m_school;
                        break;
                    case 3:
                        l = "3rd-level " + m_school;
                        break;
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        l = m_level + "th-level " + m_school;
                        break;
                }
                // The ritual tag is appended after the switch, so it appears even when the level
                // matched no case.
                if (this.Ritual)
                {
                    l = l + " (ritual)";
                }
                return l;
            }
        }

        /// <summary>
        /// Joins component initials with commas and no spaces, then adds the trimmed material in
        /// parentheses when present. Initials V, S, M with material " a feather" give "V,S,M (a
        /// feather)". Throws if Components is null.
        /// </summary>
        public string DisplayComponents
        {
            get
            {
                string s = string.Join(",", Components.Select(i => i.Initial));
                if (!string.IsNullOrEmpty(Material))
                {
                    s += " (" + Material.Trim() + ")";
                }
                return s;
            }
        }

        /// <summary>
        /// Concentration wraps the duration, so "1 minute" becomes "Concentration, up to 1 minute".
        /// </summary>
        public string DisplayDuration
        {
            get
            {
                if(this.Concentration)
                {
                    return "Concentration, up to " + this.Duration;
                }
                else 
                    return this.Duration;
            }
        }

        /// <summary>
        /// Joins each erratum's ToString with a newline between entries and none after the last. A
        /// null or empty list gives empty text.
        /// </summary>
        public string DisplayErrata
        {
            get
            {
                string s = "";
                if(m_errata != null)
                {
                    int count = m_errata.Count;
                    for(int i = 0; i < count; i++)
                    {
                        s += m_errata[i].ToString();
                        if(i < count-1)
                        {
                            s += "\n";
                        }
                    }
                }
                return s;
            }
        }

        public bool DisplayHigherLevelFlag
        {
            get
            {
                if (!string.IsNullOrEmpty(HigherLevel)) return true;
                return false;
            }
        }

        public bool DisplayErrataFlag
        {
            get
            {
                if (m_errata != null && m_errata.Count > 0) return true;
                return false;
            }
        }

        /// <summary>
        /// Lists only classes whose IsRoot is true, joined with a comma and a space. Non-root
        /// entries in Classes are left out.
        /// </summary>
        public string ClassesToString
        {
            get
            {
                return string.Join(", ", Classes.Where(s => s.IsRoot).Select(s => s.Name));
            }
        }

        #endregion // Public Properties

        #region Constructors

        /// <summary>
        /// Resolves enum arguments through the Defaults tables by their integer values. Each enum's
        /// order must match the order of its Defaults list, and the lists must be filled before any
        /// spell is built this way. An index past the end throws ArgumentOutOfRangeException.
        /// </summary>
        public Spell(string id, string name, int level, string castingTime, string range, string duration,
            bool conc, bool ritual, string description, string higherLevel, string material, School school, 
            List<Component> components, Source source = Source.PHB, List<Errata> errata = null)
        {
            ObservableCollection<SpellComponent> comps = new ObservableCollection<SpellComponent>();
    
            // Component.All anywhere in the list takes every default component and ignores the
            // other entries.
            if (components.Contains(Component.All))
            {
                foreach (SpellComponent sc in Defaults.SpellComponents)
                {
                    comps.Add(sc);
                }
            }
            else
            {
                    foreach (Component c in components)
                {
                    comps.Add(Defaults.SpellComponents[(int)c]);
                }
            }
            string src = Defaults.SpellSources[(int)source].Name;
            this.Initialize(id, name, level, castingTime, range, duration, conc, ritual, 
                description, higherLevel, material, Defaults.SpellSchools[(int)school].Name, comps, src, errata);
        }

        /// <summary>
        /// Reads every child element except Classes. A missing element makes .Value throw
        /// NullReferenceException, and a non-numeric Level makes int.Parse throw. The two flags
        /// need text Convert.ToBoolean accepts. Component names are matched against the model's
        /// components, and unknown names are dropped.
        /// </summary>
        public Spell(XElement e, SpellViewerModel svm)
        {
            string id = e.Element("ID").Value;
            string name = e.Element("Name").Value;
            int level = int.Parse(e.Element("Level").Value);
            string castingTime = e.Element("CastingTime").Value;
            string range = e.Element("Range").Value;
            string duration = e.Element("Duration").Value;
            bool conc = Convert.ToBoolean(e.Element("HasConcentration").Value);
            bool rit = Convert.ToBoolean(e.Element("IsRitual").Value);
            string desc = FormatDescriptionFromXML(e.Element("Description").Value);
            string hl = e.Element("HigherLevel").Value;
            string mat = e.Element("Materials").Value;
            string sch = e.Element("School").Value;
            ObservableCollection<SpellComponent> comp = GetComponentsFromXML(e, svm);
            string src = e.Element("Source").Value;
            List<Errata> err = GetErrataFromXML(e);

            Initialize(id, name, level, castingTime, range, duration, conc, rit, desc, hl, mat, sch, comp, src, err);
        }

        /// <summary>
        /// Components get a new collection holding the same SpellComponent objects. Each erratum is
        /// rebuilt with a null parent, which Initialize then points at the copy.
        /// </summary>
        public Spell(Spell s)
        {
            Initialize(s.ID, s.Name, s.Level, s.CastingTime, s.Range, s.Duration, s.Concentration,
                  s.Ritual, s.Description, s.HigherLevel, s.Material, s.School,
                  new ObservableCollection<SpellComponent>(s.Components),
                  s.SourceMaterial,
                  s.ErrataList.Select(e => new Errata(e.Month, e.Year, e.Text, null)).ToList());
            // This is done after Initialize because Initialize gives a new spell an empty
            // Classes collection. The copy is linked to each class on both sides, as classes
            // save their spells.
            foreach (CharacterClass c in s.Classes)
            {
                AddClass(c);
                c.AddSpell(this);
            }
        }

        /// <summary>
        /// The collections are assigned before the scalar setters, so they are non-null by the time
        /// later setters announce display properties that read them, such as DisplayComponents. The
        /// name assignment also derives the ID through UpdateID.
        /// </summary>
        public Spell()
        {
            Classes = new ObservableCollection<CharacterClass>();
            Components = new ObservableCollection<SpellComponent>();
            ErrataList = new ObservableCollection<Errata>();
            SourceMaterial = "Homebrew";

            Name = "";
            Level = 0;
            CastingTime = "";
            Range = "";
            Duration = "";
            Concentration = false;
            Ritual = false;
            Description = "";
            HigherLevel = "";
            Material = "";
        }

        #endregion // Constructors

        #region Initializers

        private void Initialize(string id, string name, int level, string castingTime, string range, string duration,
            bool conc, bool ritual, string description, string higherLevel, string material, string school,
            ObservableCollection<SpellComponent> components, string source, List<Errata> errata)
        {
            // Name is set before ID, so the name setter first derives an ID and the given id then
            // overwrites it. For a new spell, name "Ice Storm" with id "ice_storm_v2" first sets
            // ice_storm without a remap, then remaps ice_storm to ice_storm_v2 in ConfigManager.
            Name = name;
            ID = id;
            Level = level;
            CastingTime = castingTime;
            Range = range;
            Duration = duration;
            Concentration = conc;
            Ritual = ritual;
            Description = description;
            // Trim throws NullReferenceException when higherLevel or material is null, so callers
            // must pass strings here.
            HigherLevel = higherLevel.Trim();
            Material = material.Trim();
            Components = components;
            School = school;
            SourceMaterial = source;
            if (errata != null)
            {
                this.ErrataList = new ObservableCollection<Errata>(errata);
            } else
            {
                this.ErrataList = new ObservableCollection<Errata>();
            }
            // A new spell starts with no classes; CopyFrom keeps the target's class links.
            if (Classes == null) Classes = new ObservableCollection<CharacterClass>();
            // Setup links
            foreach (Errata e in ErrataList) { e.Parent = this;  }
        }

        #endregion // Initializers

        #region Public Methods

        /// <summary>
        /// Writes children in a fixed order. School and Source come from the stored name fields,
        /// the flags are written as XML booleans that Convert.ToBoolean reads back, and the
        /// description has its newlines escaped. Classes holds one Class element per linked class,
        /// carrying its Path.
        /// </summary>
        public XElement ToXML()
        {
            XElement e = new XElement("Spell");
            e.Add(new XElement("ID", ID));
            e.Add(new XElement("Name", Name));
            e.Add(new XElement("Level", Level));
            e.Add(new XElement("School", this.m_school));
            e.Add(new XElement("IsRitual", this.Ritual));
            e.Add(new XElement("CastingTime", this.CastingTime));
            e.Add(new XElement("Range", this.Range));
            e.Add(this.ConvertComponentsToXML());
            e.Add(new XElement("Materials", this.Material));
            e.Add(new XElement("Duration", this.Duration));
            e.Add(new XElement("HasConcentration", this.Concentration));
            e.Add(new XElement("Description", this.FormatDescriptionForXML()));
            e.Add(new XElement("HigherLevel", this.HigherLevel));
            e.Add(new XElement("Source", this.m_source));
            e.Add(this.ConvertErrataToXML());
            e.Add(new XElement("Classes", this.ConvertClassesToXML()));
            return e;
        }

        private string FormatDescriptionForXML()
        {
            // Newlines, "\r\n" or "\n", are stored as a literal backslash followed by n, and
            // FormatDescriptionFromXML turns them back into newlines. For example, "a" newline "b"
            // is stored as a\nb.
            return this.Description.Replace("\r\n", "\n").Replace("\n", @"\n");
        }

        /// <summary>
        /// Null entries in Components are skipped. Each remaining component is stored by Name, the
        /// key GetComponentsFromXML matches on.
        /// </summary>
        private XElement ConvertComponentsToXML()
        {
            XElement x = new XElement("Components");
            foreach (SpellComponent sc in this.Components)
            {
                if (sc != null)
                {
                    x.Add(new XElement("Component", sc.Name));
                }
            }
            return x;
        }

        /// <summary>
        /// Each erratum's Text is stored under a Description element, which GetErrataFromXML reads
        /// back into Text.
        /// </summary>
        private XElement ConvertErrataToXML()
        {
            XElement x = new XElement("ErrataList");
            if (m_errata != null)
            {
                foreach (Errata err in m_errata)
                {
                    x.Add(new XElement("Errata",
                                new XElement("Month", err.Month),
                                new XElement("Year", err.Year),
                                new XElement("Description", err.Text)
                                    ));
                }
            }
            return x;
        }

        /// <summary>
        /// Returns bare Class elements, which ToXML wraps in a Classes element.
        /// </summary>
        private List<XElement> ConvertClassesToXML()
        {
            List<XElement> elements = new List<XElement>();
            foreach (CharacterClass c in this.Classes)
            {
                elements.Add(new XElement("Class", c.Path));
            }
            return elements;
        }

        /// <summary>
        /// Looks up each stored name in svm.SpellComponents, so the result shares that model's
        /// objects. Names with no match are left out without any message.
        /// </summary>
        private ObservableCollection<SpellComponent> GetComponentsFromXML(XElement e, SpellViewerModel svm)
        {
            ObservableCollection<SpellComponent> l = new ObservableCollection<SpellComponent>();
            foreach (XElement x in e.Element("Components").Elements())
            {
                SpellComponent c = svm.SpellComponents.FirstOrDefault(sc => sc.Name == x.Value);
                if (c != null)
                {
                    l.Add(c);
                }
            }
            return l;
        }

        /// <summary>
        /// Reverses FormatDescriptionForXML, turning each literal backslash-n back into a newline.
        /// </summary>
        private string FormatDescriptionFromXML(string s)
        {
            return s.Replace(@"\n", "\n");
        }

        private List<Errata> GetErrataFromXML(XElement e)
        {
            List<Errata> l = new List<Errata>();
            foreach(XElement x in e.Element("ErrataList").Elements())
            {
                // Errata elements with no children are skipped. All others must have Month, Year
                // and Description, or .Value throws. Each new erratum gets this spell as its
                // parent.
                if(x.Elements().Count() != 0)
                {
                    string m = x.Element("Month").Value;
                    string y = x.Element("Year").Value;
                    string t = x.Element("Description").Value;
                    l.Add(new Errata(m, y, t, this));
                }
            }
            return l;
        }


        /// <summary>
        /// The copy command is always enabled.
        /// </summary>
        private bool CanCopyToClipboard() { return true; }

        private void CopyToClipboard() { Clipboard.SetText(ToTextBlock()); }

        /// <summary>
        /// Builds a plain-text stat block with lines separated by Environment.NewLine. It runs:
        /// name, level line, blank line, casting time, range, components with untrimmed material in
        /// parentheses, duration, blank line, description, blank line. An indented higher-level
        /// paragraph and another blank line follow only when HigherLevel is set, and the source
        /// comes last.
        /// </summary>
        public string ToTextBlock()
        {
            string s = "";
            s += this.Name + Environment.NewLine;
            s += this.DisplayLevel + Environment.NewLine;
            s += Environment.NewLine;
            s += "Casting Time: " + this.CastingTime + Environment.NewLine;
            s += "Range: " + this.Range + Environment.NewLine;
            s += "Components: " + string.Join(",", this.Components.Select(c => c.Initial).ToArray());
            s += string.IsNullOrEmpty(this.Material)? Environment.NewLine : " (" + this.Material + ")" + Environment.NewLine;
            s += "Duration: " + this.DisplayDuration + Environment.NewLine;
            s += Environment.NewLine;
            s += this.Description + Environment.NewLine;
            s += Environment.NewLine;
            s += string.IsNullOrEmpty(this.HigherLevel)? "" : "  At Higher Levels: " + this.HigherLevel + Environment.NewLine + Environment.NewLine;
            s += "Source: " + this.SourceMaterial;
            return s;
        }

        /// <summary>
        /// Gives the name plus the level line, e.g. "Ice Storm (4th-level Evocation)".
        /// </summary>
        public override string ToString()
        {
            return this.Name + " (" + this.DisplayLevel + ")";
        }

        /// <summary>
        /// Setters only announce reassignment of a whole collection. After changing the Components
        /// or ErrataList collections in place, call UpdateComponents or UpdateErrata to refresh
        /// bindings on them and their display strings.
        /// </summary>
        public void UpdateComponents()
        {
            NotifyPropertyChanged("Components");
            NotifyPropertyChanged("DisplayComponents");
        }

        public void UpdateErrata()
        {
            NotifyPropertyChanged("ErrataList");
            NotifyPropertyChanged("DisplayErrata");
            NotifyPropertyChanged("DisplayErrataFlag");
        }

        /// <summary>
        /// Derives the ID from the name: spaces and hyphens become underscores, apostrophes are
        /// dropped, and the result is lowercased, so "Wolf's Howl-Two" becomes "wolfs_howl_two". It
        /// goes through the ID setter, so a changed ID is remapped in ConfigManager.
        /// </summary>
        private void UpdateID()
        {
            this.ID = this.Name.Replace(" ", "_").Replace("'", "").Replace("-", "_").ToLower();
        }

        /// <summary>
        /// Overwrites every field from s but keeps this spell's Classes. Unlike the copy
        /// constructor, it shares the same Components collection object and the same Errata objects
        /// as s, and Initialize then sets their Parent to this spell.
        /// </summary>
        public void CopyFrom(Spell s)
        {
            Initialize(s.ID, s.Name, s.Level, s.CastingTime, s.Range, s.Duration, s.Concentration,
                  s.Ritual, s.Description, s.HigherLevel, s.Material, s.School,
                  s.Components,
                  s.SourceMaterial,
                  s.ErrataList.ToList());
        }

        /// <summary>
        /// Duplicates are ignored. Only this side of the link is updated, and the class's own list
        /// is not touched here.
        /// </summary>
        internal void AddClass(CharacterClass c)
        {
            if (!Classes.Contains(c))
            {
                Classes.Add(c);
                NotifyPropertyChanged("ClassesToString");
            }
        }

        /// <summary>
        /// ClassesToString is announced even when c was not in the list.
        /// </summary>
        internal void RemoveClass(CharacterClass c)
        {
            if(Classes.Contains(c)) Classes.Remove(c);
            NotifyPropertyChanged("ClassesToString");
        }

        #endregion // Public Methods


    }
}
