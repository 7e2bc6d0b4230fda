/*
 * The view model behind the spell viewer window: it wraps the SpellViewerModel in svm, exposes
 * that model's spell lists, class tree, schools, sources and components for binding, and offers
 * commands that edit them. SpellLists[0] acts as the master list: it is the only list whose
 * collection view gets the combined filter, and new spells are always added to it. Filtering works
 * through callbacks: InitializeFilters gives every level flag, school, source, component and class
 * a method that refreshes the master list, and installs one GroupFilter built from eight
 * predicates. svm must exist before InitializeFilters runs, since the collection properties read
 * through it. Import and reset replace the model data, so InitializeFilters runs again to wire the
 * new objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;


namespace SpellViewer.ViewModel
{
	/// <summary>
	/// Also holds the selection state for the class editor, data editor and spell editor, plus the
	/// commands that manage spellbooks and prepared and innate spells.
	/// </summary>
	public class SpellViewerVM : BaseViewModel
	{
		/// <summary>
		/// The order matters: the model comes first because SpellLists and the other collections
		/// read through svm, and the master tab is selected before the filters are installed on it.
		/// </summary>
		public SpellViewerVM() 
		{
			svm = new SpellViewerModel();
			SelectedTab = SpellLists[0];
			InitializeFilters();
		}

		/// <summary>
		/// Safe to call again after the model data changes: it rebuilds the level flags and the
		/// group filter from scratch, so callbacks and predicates are never stacked twice.
		/// </summary>
		public void InitializeFilters()
		{
			// The position in this list is the spell level: FilterByLevel reads
			// LevelFilter[spell.Level], so index 0 is cantrips and index 9 is ninth level, and the
			// order must not change.
			LevelFilter = new ObservableCollection<Flag>
			{
				new Flag("Cantrips", false, ApplyLevelFilter),
				new Flag("1st-level", false, ApplyLevelFilter),
				new Flag("2nd-level", false, ApplyLevelFilter),
				new Flag("3rd-level", false, ApplyLevelFilter),
				new Flag("4th-level", false, ApplyLevelFilter),
				new Flag("5th-level", false, ApplyLevelFilter),
				new Flag("6th-level", false, ApplyLevelFilter),
				new Flag("7th-level", false, ApplyLevelFilter),
				new Flag("8th-level", false, ApplyLevelFilter),
				new Flag("9th-level", false, ApplyLevelFilter)
			};

			// These go through the property setters, which return early when the value is
			// unchanged, so on a rerun they may trigger nothing; the explicit visibility loop and
			// SetFilterOptions below cover that case.
			ShowAllClasses = false;
			IgnoreUncheckedComponents = true;
			ShowUAFilterOptions = true;
			ShowHBFilterOptions = true;


			// Each option is given the refresh method for its own filter, as its Function.
			foreach (SpellSchool s in SpellSchools)
				s.Function = ApplySchoolFilter;
			foreach (SpellComponent c in SpellComponents)
				c.Function = ApplyComponentFilter;
			foreach (SpellSource s in SpellSources)
				s.Function = ApplySourceFilter;

			ClassFilter = new ObservableCollection<CharacterClass>();

			// Root classes receive the class-filter refresh and the three visibility toggles
			// through their Recursively methods.
			foreach (CharacterClass c in CharacterClasses)
			{
				c.RecursivelySetFunction(ApplyClassFilter);
				c.RecursivelySetVisibility(ShowAllClasses, ShowHBFilterOptions, ShowUAFilterOptions);
			}

			// Hides schools, sources and components that do not match the homebrew and Unearthed
			// Arcana toggles, unchecks them, and refreshes the list.
			SetFilterOptions();

			// A spell is judged by the eight predicates below. Most of them return true when their
			// filter has nothing selected, and every one returns false for an item that is not a
			// Spell.
			m_groupFilter = new GroupFilter();
			m_groupFilter.AddFilter(FilterByName);
			m_groupFilter.AddFilter(FilterByLevel);
			m_groupFilter.AddFilter(FilterByClass);
			m_groupFilter.AddFilter(FilterBySchool);
			m_groupFilter.AddFilter(FilterBySource);
			m_groupFilter.AddFilter(FilterByComponent);
			m_groupFilter.AddFilter(FilterByHomebrew);
			m_groupFilter.AddFilter(FilterByUnearthedArcana);

			// Only the master list's view is filtered. Other spellbooks show their contents
			// unfiltered.
			SpellLists[0].CVS_SpellList.Filter = m_groupFilter.Filter;
			SpellLists[0].CVS_SpellList.Refresh();
			// Import and reset swap out these collections, so bindings are told to read them
			// again.
			NotifyPropertyChanged("CharacterClasses"); NotifyPropertyChanged("SpellSources");
			NotifyPropertyChanged("SpellComponents"); NotifyPropertyChanged("SpellSchools");
			NotifyPropertyChanged("SpellLists"); NotifyPropertyChanged("SelectedTab");
		}

		private void RefreshClassVisibility()
		{
			foreach (CharacterClass c in CharacterClasses)
				c.RecursivelySetVisibility(ShowAllClasses, ShowHBFilterOptions, ShowUAFilterOptions);
		}

		/// <summary>
		/// Null while no class is selected. CanAddSpellToClass and CanRemoveSpellFromClass use that
		/// null to disable their commands.
		/// </summary>
		public ObservableCollection<Spell> ClassSpells
		{
			get
			{
				if (SelectedClass == null)
					return null;
				return SelectedClass.SpellList;
			}
		}

		public CollectionView ClassSpellsCV 
		{
			get
			{
				return m_classSpellsCV;
			}
			set
			{
				m_classSpellsCV = value;
				NotifyPropertyChanged("ClassSpellsCV");
			}
		}

		/// <summary>
		/// Selecting a class updates ClassIsSelected and rebuilds its sorted view. Setting null
		/// leaves ClassSpellsCV unchanged, because RefreshClassSpellList returns early.
		/// </summary>
		public CharacterClass SelectedClass 
		{
			get
			{
				return m_selectedClass;
			}
			set
			{
				m_selectedClass = value;
				NotifyPropertyChanged("SelectedClass");
                ClassIsSelected = (value == null ? false : true);
				RefreshClassSpellList();
			}
		}

        public bool ClassIsSelected
        {
            get 
            {
                return m_classIsSelected;
            }
            set
            {
                m_classIsSelected = value;
                NotifyPropertyChanged("ClassIsSelected");
            }
        }

		public Spell DataEditorSelectedSpell
		{
			get
			{
				return m_dataEditorSelectedSpell;
			}
			set
			{
				m_dataEditorSelectedSpell = value;
				NotifyPropertyChanged("DataEditorSelectedSpell");
			}
		}

		public SpellSchool DataEditorSelectedSchool 
		{ 
			get
			{
				return m_dataEditorSelectedSchool;
			}
			set
			{
				m_dataEditorSelectedSchool = value;
				NotifyPropertyChanged("DataEditorSelectedSchool");
			}
		}

		public SpellSource DataEditorSelectedSource 
		{ 
			get
			{
				return m_dataEditorSelectedSource;
			}
			set
			{
				m_dataEditorSelectedSource = value;
				NotifyPropertyChanged("DataEditorSelectedSource");
			}
		}

		public SpellComponent DataEditorSelectedComponent 
		{ 
			get
			{
				return m_dataEditorSelectedComponent;
			}
			set
			{
				m_dataEditorSelectedComponent = value;
				NotifyPropertyChanged("DataEditorSelectedComponent");
			}
		}

		/// <summary>
		/// GetDefaultView returns the same view each time for the same collection, so sort and
		/// group settings persist between selections. The Contains checks stop them being added
		/// again on every reselection, and they match because the same field instances are reused
		/// each time. The result is sorted by level and then by name, and grouped by level.
		/// </summary>
		private void RefreshClassSpellList()
		{
			if (SelectedClass == null) return;
			ClassSpellsCV = (CollectionView)CollectionViewSource.GetDefaultView(SelectedClass.SpellList);
			if (!ClassSpellsCV.SortDescriptions.Contains(m_levelSort))
				ClassSpellsCV.SortDescriptions.Add(m_levelSort);
			if (!ClassSpellsCV.SortDescriptions.Contains(m_nameSort))
				ClassSpellsCV.SortDescriptions.Add(m_nameSort);
			if (!ClassSpellsCV.GroupDescriptions.Contains(m_groupDesc))
				ClassSpellsCV.GroupDescriptions.Add(m_groupDesc);
			// The ClassSpells getter depends on SelectedClass, so it is re-announced here.
			NotifyPropertyChanged("ClassSpells");
		}

		/// <summary>
		/// Each command property creates its RelayCommand on first read and caches it in a field,
		/// so every binding shares one instance.
		/// </summary>
		public ICommand AddSpellToClassCommand
		{
			get
			{
				if (m_addSpellToClassCommand == null)
					m_addSpellToClassCommand = new RelayCommand(param => AddSpellToClass(), 
						param => CanAddSpellToClass());
				return m_addSpellToClassCommand;
			}
		}

		public ICommand RemoveSpellFromClassCommand
		{
			get
			{
				if (m_removeSpellFromClassCommand == null)
					m_removeSpellFromClassCommand = new RelayCommand(param => RemoveSpellFromClass(),
						param => CanRemoveSpellFromClass());
				return m_removeSpellFromClassCommand;
			}
		}

		public ICommand AddBaseClassCommand
		{
			get
			{
				if (m_addBaseClassCommand == null)
					m_addBaseClassCommand = new RelayCommand(param => AddBaseClass(),
						param => CanAddBaseClass());
				return m_addBaseClassCommand;
			}
		}
		public ICommand AddSubClassCommand
		{
			get
			{
				if (m_addSubClassCommand == null)
					m_addSubClassCommand = new RelayCommand(param => AddSubClass(),
						param => CanAddSubClass());
				return m_addSubClassCommand;
			}
		}
		public ICommand DeleteClassCommand
		{
			get
			{
				if (m_deleteClassCommand == null)
					m_deleteClassCommand = new RelayCommand(param => DeleteClass(),
						param => CanDeleteClass());
				return m_deleteClassCommand;
			}
		}

		public ICommand AddSpellSchoolCommand
		{
			get
			{
				if (m_addSpellSchoolCommand == null)
					m_addSpellSchoolCommand = new RelayCommand(param => AddSchool(),
						param => CanAddSchool());
				return m_addSpellSchoolCommand;
			}
		}
		public ICommand RemoveSpellSchoolCommand
		{
			get
			{
				if (m_removeSpellSchoolCommand == null)
					m_removeSpellSchoolCommand = new RelayCommand(param => RemoveSchool(),
						param => CanRemoveSchool());
				return m_removeSpellSchoolCommand;
			}
		}

		public ICommand AddSpellSourceCommand
		{
			get
			{
				if (m_addSpellSourceCommand == null)
					m_addSpellSourceCommand = new RelayCommand(param => AddSource(),
						param => CanAddSource());
				return m_addSpellSourceCommand;
			}
		}
		public ICommand RemoveSpellSourceCommand
		{
			get
			{
				if (m_removeSpellSourceCommand == null)
					m_removeSpellSourceCommand = new RelayCommand(param => RemoveSource(),
						param => CanRemoveSource());
				return m_removeSpellSourceCommand;
			}
		}

		public ICommand AddSpellComponentCommand
		{
			get
			{
				if (m_addSpellComponentCommand == null)
					m_addSpellComponentCommand = new RelayCommand(param => AddComponent(),
						param => CanAddComponent());
				return m_addSpellComponentCommand;
			}
		}
		public ICommand RemoveSpellComponentCommand
		{
			get
			{
				if (m_removeSpellComponentCommand == null)
					m_removeSpellComponentCommand = new RelayCommand(param => RemoveComponent(),
						param => CanRemoveComponent());
				return m_removeSpellComponentCommand;
			}
		}

		/// <summary>
		/// Disabled when no class or no spell is selected, or when the spell is already in the
		/// class, so a spell is never listed twice in one class.
		/// </summary>
		private bool CanAddSpellToClass() { if (ClassSpells == null || SelectedSpell == null) return false;
			return !ClassSpells.Contains(SelectedSpell); }
		/// <summary>
		/// The class-spell link is stored on both sides: in the class's SpellList and in the
		/// spell's Classes. The master view is refreshed because FilterByClass reads spell.Classes.
		/// </summary>
		private void AddSpellToClass()
		{
			ClassSpells.Add(SelectedSpell);
			SelectedSpell.Classes.Add(SelectedClass);
			SpellLists[0].CVS_SpellList.Refresh();
		}

		private bool CanRemoveSpellFromClass() { if (ClassSpells == null || SelectedSpell == null) return false; 
			return ClassSpells.Contains(SelectedSpell); }
		/// <summary>
		/// Undoes both sides of the link that AddSpellToClass made, then refreshes the master view
		/// for the same reason.
		/// </summary>
		private void RemoveSpellFromClass()
		{
			SelectedSpell.Classes.Remove(SelectedClass);
			ClassSpells.Remove(SelectedSpell);
			SpellLists[0].CVS_SpellList.Refresh();
		}

		private bool CanAddBaseClass() { return true; }
		/// <summary>
		/// The new root class is given the current visibility toggles and the class-filter callback
		/// before it is inserted, so it behaves like the classes wired in InitializeFilters.
		/// </summary>
		private void AddBaseClass()
		{
			CharacterClass c = new CharacterClass("New Class", "", new List<CharacterClass>(), new List<string>(), true, true, false);
			c.RecursivelySetVisibility(ShowAllClasses, ShowHBFilterOptions, ShowUAFilterOptions);
			c.Function = ApplyClassFilter;
			CharacterClasses.Add(c);
		}

		private bool CanAddSubClass() { return (SelectedClass != null); }
		/// <summary>
		/// Set up the same way as a root class, but attached under SelectedClass in its Children
		/// list.
		/// </summary>
		private void AddSubClass() 
		{
			CharacterClass c = new CharacterClass("New Subclass", "", new List<CharacterClass>(), new List<string>(), false, true, false);
			c.RecursivelySetVisibility(ShowAllClasses, ShowHBFilterOptions, ShowUAFilterOptions);
			c.Function = ApplyClassFilter;
			SelectedClass.Children.Add(c);
		}

		private bool CanDeleteClass() { return (SelectedClass != null); }
		/// <summary>
		/// Asks for confirmation only when the class has subclasses. Spell links are removed before
		/// the class leaves the tree. A root class is held in CharacterClasses and a subclass in
		/// its parent's Children, which is why removal is split into two branches.
		/// </summary>
		private void DeleteClass() 
		{
			if (SelectedClass.Children.Count > 0)
			{
				MessageBoxResult result = MessageBox.Show("This class contains subclasses, which will also be deleted. Continue?", "Warning - Subclasses are not empty", MessageBoxButton.YesNo);
				if (result == MessageBoxResult.Yes)
				{
					SelectedClass.RemoveSelfAndChildrenFromSpells();
					if (SelectedClass.IsRoot)
						CharacterClasses.Remove(SelectedClass);
					else
						SelectedClass.Parent.Children.Remove(SelectedClass);
				}
			}
			else
			{
				SelectedClass.RemoveSelfAndChildrenFromSpells();
				if (SelectedClass.IsRoot)
					CharacterClasses.Remove(SelectedClass);
				else
					SelectedClass.Parent.Children.Remove(SelectedClass);
			}

			// Runs even when the user answers No. A deleted class may have been checked, so the
			// master list is filtered again.
			ApplyClassFilter();
		}

		private bool CanAddSchool() { return true; }
		/// <summary>
		/// Adds a school with an empty name, to be filled in through the data editor. It is wired
		/// to the school filter and to the current visibility toggles.
		/// </summary>
		private void AddSchool()
		{
			SpellSchool s = new SpellSchool("", true, false);
			s.Function = ApplySchoolFilter;
			s.SetVisibility(ShowHBFilterOptions, ShowUAFilterOptions);
			SpellSchools.Add(s);
		}

		private bool CanRemoveSchool() { return (DataEditorSelectedSchool != null); }
		/// <summary>
		/// The removed school may have been checked, so the master list is filtered again.
		/// </summary>
		private void RemoveSchool()
		{
			SpellSchools.Remove(DataEditorSelectedSchool);
			ApplySchoolFilter();
		}

		private bool CanAddSource() { return true; }
		private void AddSource()
		{
			SpellSource s = new SpellSource("", true, false);
			s.Function = ApplySourceFilter;
			s.SetVisibility(ShowHBFilterOptions, ShowUAFilterOptions);
			SpellSources.Add(s);
		}

		private bool CanRemoveSource() { return (DataEditorSelectedSource != null); }
		private void RemoveSource()
		{
			SpellSources.Remove(DataEditorSelectedSource);
			ApplySourceFilter();
		}

		private bool CanAddComponent() { return true; }
		/// <summary>
		/// Adds a component the same way AddSchool adds a school: empty fields, the
		/// component-filter callback, and the current visibility toggles.
		/// </summary>
		private void AddComponent()
		{
			SpellComponent c = new SpellComponent("", "", true, false);
			c.Function = ApplyComponentFilter;
			c.SetVisibility(ShowHBFilterOptions, ShowUAFilterOptions);
			SpellComponents.Add(c);
		}

		private bool CanRemoveComponent() { return (DataEditorSelectedComponent != null); }
		private void RemoveComponent()
		{
			SpellComponents.Remove(DataEditorSelectedComponent);
			ApplyComponentFilter();
		}

		public SpellComponent SelectedComponent
		{
			get
			{
				return m_selectedComponent;
			}
			set
			{
				m_selectedComponent = value;
				NotifyPropertyChanged("SelectedComponent");
			}
		}

		public CharacterClass SpellEditorSelectedClass
		{
			get
			{
				return m_spellEditorSelectedClass;
			}
			set
			{
				m_spellEditorSelectedClass = value;
				NotifyPropertyChanged("SpellEditorSelectedClass");
			}
		}

		public ICommand AddErrataCommand
		{
			get
			{
				if (m_addErrataCommand == null)
					m_addErrataCommand = new RelayCommand(param => AddErrataToSpell(),
						param => CanAddErrataToSpell());
				return m_addErrataCommand;
			}
		}
		public ICommand RemoveErrataCommand
		{
			get
			{
				if (m_removeErrataCommand == null)
					m_removeErrataCommand = new RelayCommand(param => RemoveErrataFromSpell(),
						param => CanRemoveErrata());
				return m_removeErrataCommand;
			}
		}
		public ICommand RemoveClassCommand 
		{
			get
			{
				if (m_removeClassCommand == null)
					m_removeClassCommand = new ActionCommand<CharacterClass>(RemoveClassFromSpell);
				return m_removeClassCommand;
			}
		}
		public ICommand AddClassToSpellCommand
		{
			get
			{
				if (m_addClassToSpellCommand == null)
					m_addClassToSpellCommand = new RelayCommand(param => AddClassToSpell(),
						param => CanAddClassToSpell());
				return m_addClassToSpellCommand;
			}
		}
		public ICommand RemoveComponentCommand
		{
			get
			{
				if (m_removeComponentCommand == null)
					m_removeComponentCommand = new ActionCommand<SpellComponent>(RemoveComponentFromSpell);
				return m_removeComponentCommand;
			}
		}
		public ICommand AddComponentCommand
		{
			get
			{
				if (m_addComponentCommand == null)
					m_addComponentCommand = new RelayCommand(param => AddComponentToSpell(),
						param => CanAddComponentToSpell());
				return m_addComponentCommand;
			}
		}

		private bool CanAddErrataToSpell() { return true; }
		/// <summary>
		/// Appends errata with the placeholder text "Month", "Year" and "Notes" to the spell being
		/// edited, then calls UpdateErrata.
		/// </summary>
		private void AddErrataToSpell()
		{
			SpellBeingEdited.ErrataList.Add(new Errata("Month", "Year", "Notes", SpellBeingEdited));
			SpellBeingEdited.UpdateErrata();
		}

		private bool CanRemoveErrata() { return ((SpellBeingEdited != null) && (SpellBeingEdited.ErrataList.Count > 0)); }
		/// <summary>
		/// Removes the newest (last) errata entry. CanRemoveErrata ensures there is a spell being
		/// edited and that its list has at least one entry.
		/// </summary>
		private void RemoveErrataFromSpell()
		{
			SpellBeingEdited.ErrataList.RemoveAt(SpellBeingEdited.ErrataList.Count - 1);
			SpellBeingEdited.UpdateErrata();
		}

		/// <summary>
		/// Called with the class as the command parameter, through ActionCommand. It unlinks both
		/// sides and refreshes the master view so the class filter sees the change.
		/// </summary>
		private void RemoveClassFromSpell(CharacterClass c)
		{
			SpellBeingEdited.RemoveClass(c);
			c.RemoveSpell(SpellBeingEdited);
			SpellLists[0].CVS_SpellList.Refresh();
		}

		/// <summary>
		/// Disabled unless a spell is being edited, a class is chosen, and that class is not yet on
		/// the spell.
		/// </summary>
		private bool CanAddClassToSpell()
		{
			if (SpellBeingEdited == null) return false;
			if (SpellEditorSelectedClass == null) return false;
			return !(SpellBeingEdited.Classes.Contains(SpellEditorSelectedClass));
		}
		private void AddClassToSpell()
		{
			SpellBeingEdited.AddClass(SpellEditorSelectedClass);
			SpellEditorSelectedClass.AddSpell(SpellBeingEdited);
			SpellLists[0].CVS_SpellList.Refresh();
		}

		/// <summary>
		/// Called with the component as the command parameter. UpdateComponents runs only when
		/// something was actually removed.
		/// </summary>
		private void RemoveComponentFromSpell(SpellComponent c)
		{
			if (SpellBeingEdited.Components.Contains(c))
			{
				SpellBeingEdited.Components.Remove(c);
				SpellBeingEdited.UpdateComponents();
			}
		}

		private bool CanAddComponentToSpell()
		{
			if (SelectedComponent == null) return false;
			return !(SpellBeingEdited.Components.Contains(SelectedComponent));
		}
		/// <summary>
		/// Rebuilds the spell's components in the order of the global SpellComponents list, not in
		/// the order they were added. For example, with global [V, S, M] and a spell holding [M],
		/// adding V gives previouslyValid [M, V], and the rebuild yields [V, M]. Any component not
		/// found in the global list is dropped.
		/// </summary>
		private void AddComponentToSpell()
		{
			if (!SpellBeingEdited.Components.Contains(SelectedComponent))
			{
				ObservableCollection<SpellComponent> previouslyValid = new ObservableCollection<SpellComponent>(SpellBeingEdited.Components);
				previouslyValid.Add(SelectedComponent);
				SpellBeingEdited.Components.Clear();
				foreach (SpellComponent s in SpellComponents)
				{
					if (previouslyValid.Contains(s))
						SpellBeingEdited.Components.Add(s);
				}
				SpellBeingEdited.UpdateComponents();
			}
		}

		/// <summary>
		/// Reads and writes go straight through to the model. The getter returns null until svm is
		/// set.
		/// </summary>
		public ObservableCollection<SpellList> SpellLists 
		{
			get
			{
				if (svm == null) return null;
				return svm.SpellLists;
			}
			set
			{
				svm.SpellLists = value;
				NotifyPropertyChanged("SpellLists");
			}
		}

		public ObservableCollection<CharacterClass> CharacterClasses 
		{
			get
			{
				if (svm == null) return null;
				return svm.CharacterClasses;
			}
			set
			{
				svm.CharacterClasses = value;
				NotifyPropertyChanged("CharacterClasses");
			}
		}

		/// <summary>
		/// The equality check avoids redundant notifications. CanFilter is announced too because it
		/// is computed from SelectedTab.
		/// </summary>
		public SpellList SelectedTab 
		{
			get
			{
				return m_selectedTab;
			}
			set
			{
				if (m_selectedTab == value) return;
				m_selectedTab = value;
				NotifyPropertyChanged("SelectedTab"); NotifyPropertyChanged("CanFilter");
			}
		} 
		/// <summary>
		/// Derived from the current tab's own selection. This class raises no change notification
		/// for it, so commands re-check it through their CanExecute methods.
		/// </summary>
		public Spell SelectedSpell 
		{
			get
			{
				if (SelectedTab != null) return SelectedTab.SelectedSpell;
				else return null;
			}
		}

		public ObservableCollection<SpellSchool> SpellSchools
		{
			get
			{
				return svm.SpellSchools;
			}
			set
			{
				svm.SpellSchools = value;
				NotifyPropertyChanged("SpellSchools");
			}
		}

		public ObservableCollection<SpellComponent> SpellComponents 
		{
			get
			{
				return svm.SpellComponents;
			}
			set
			{
				svm.SpellComponents = value;
				NotifyPropertyChanged("SpellComponents");
			}
		}

		public ObservableCollection<SpellSource> SpellSources 
		{
			get
			{
				return svm.SpellSources;
			}
			set
			{
				svm.SpellSources = value;
				NotifyPropertyChanged("SpellSources");
			}
		}

		public Spell SpellBeingEdited
		{
			get
			{
				return m_spellBeingEdited;
			}
			set
			{
				m_spellBeingEdited = value;
				NotifyPropertyChanged("SpellBeingEdited");
			}
		}

		/// <summary>
		/// These flags only record whether an editor is open. OpenDataEditor, CloseDataEditor,
		/// OpenSpellEditor and CloseSpellEditor toggle them.
		/// </summary>
		public bool CanOpenDataEditor 
		{ 
			get
			{
				return m_canOpenDataEditor;
			}
			set
			{
				m_canOpenDataEditor = value;
				NotifyPropertyChanged("CanOpenDataEditor");
			}
		}

		public bool CanOpenSpellEditor 
		{ 
			get
			{
				return m_canOpenSpellEditor;
			}
			set
			{
				m_canOpenSpellEditor = value;
				NotifyPropertyChanged("CanOpenSpellEditor");
			}
		}

		public string Version { get { return SpellViewerModel.Version; } }
		/// <summary>
		/// The sort and group descriptions are shared by every class view, so RefreshClassSpellList
		/// can find them with Contains.
		/// </summary>
		private SortDescription m_nameSort = new SortDescription("Name", ListSortDirection.Ascending);
		private SortDescription m_levelSort = new SortDescription("Level", ListSortDirection.Ascending);
		private PropertyGroupDescription m_groupDesc = new PropertyGroupDescription("Level");
		private bool m_canOpenDataEditor = true, m_canOpenSpellEditor = true;
		public SpellViewerModel svm;
		private CollectionView m_classSpellsCV;
		private CharacterClass m_selectedClass;
        private bool m_classIsSelected;
		private Spell m_dataEditorSelectedSpell;
		private SpellSchool m_dataEditorSelectedSchool;
		private SpellSource m_dataEditorSelectedSource;
		private SpellComponent m_dataEditorSelectedComponent;
		private RelayCommand m_addSpellToClassCommand, m_removeSpellFromClassCommand, m_addBaseClassCommand, m_addSubClassCommand, m_deleteClassCommand;
		private RelayCommand m_addSpellSchoolCommand, m_removeSpellSchoolCommand, m_addSpellSourceCommand, m_removeSpellSourceCommand, m_addSpellComponentCommand, m_removeSpellComponentCommand;
		private SpellList m_selectedTab;
		private SpellComponent m_selectedComponent;
		private CharacterClass m_spellEditorSelectedClass;
		private Spell m_spellBeingEdited;
		RelayCommand m_addErrataCommand, m_removeErrataCommand;
		private ActionCommand<CharacterClass> m_removeClassCommand;
		private RelayCommand m_addClassToSpellCommand;
		private ActionCommand<SpellComponent> m_removeComponentCommand;
		private RelayCommand m_addComponentCommand;

		//Filter Controls
		#region Filter Members

		private GroupFilter m_groupFilter;

		/// <summary>
		/// The starting values for the filter toggles. InitializeFilters sets them again through
		/// their setters.
		/// </summary>
		private bool m_ignoreUncheckedComponents = true, m_showHBFilterOptions = true, m_showUAFilterOptions = true;

		private string m_nameFilter;
		private ObservableCollection<Flag> m_levelFilter;
		private ObservableCollection<CharacterClass> m_classFilter;
		private bool m_showAllClasses;

		private RelayCommand m_nameFilterCommand, m_refreshFiltersCommand, m_resetFiltersCommand;

		#region Properties

		public bool CanFilter
		{
			get
			{
				return (SelectedTab == SpellLists[0]);		// not a perfect way of doing this; it would be better to see if SelectedTab is read-only - but there's no member to point to for that. 
			}
		}

		public string NameFilter
		{
			get
			{
				return m_nameFilter;
			}
			set
			{
				m_nameFilter = value;
				NotifyPropertyChanged("NameFilter");
			}
		}

		public ObservableCollection<Flag> LevelFilter
		{
			get
			{
				return m_levelFilter;
			}
			set
			{
				m_levelFilter = value;
				NotifyPropertyChanged("LevelFilter");
			}
		}

		public ObservableCollection<CharacterClass> ClassFilter 
		{ 
			get
			{
				return m_classFilter;
			}
			set
			{
				m_classFilter = value;
				NotifyPropertyChanged("ClassFilter");
			}
		}

		/// <summary>
		/// Changing this value shows or hides classes in the filter tree at once.
		/// </summary>
		public bool ShowAllClasses 
		{ 
			get
			{
				return m_showAllClasses;
			}
			set
			{
				if (m_showAllClasses == value)
					return;
				m_showAllClasses = value;
				NotifyPropertyChanged("ShowAllClasses");
				RefreshClassVisibility();
			}
		}

		/// <summary>
		/// Switches FilterByComponent between its any-match mode and its exact-match mode, then
		/// filters again.
		/// </summary>
		public bool IgnoreUncheckedComponents 
		{ 
			get
			{
				return m_ignoreUncheckedComponents;
			}
			set
			{
				if (m_ignoreUncheckedComponents == value)
					return;
				m_ignoreUncheckedComponents = value;
				NotifyPropertyChanged("IgnoreUncheckedComponents");
				ApplyComponentFilter();
			}
		}

		/// <summary>
		/// When false, homebrew schools, sources and components are hidden and unchecked, and
		/// FilterByHomebrew hides spells from homebrew sources.
		/// </summary>
		public bool ShowHBFilterOptions
		{
			get
			{
				return m_showHBFilterOptions;
			}
			set
			{
				if (m_showHBFilterOptions == value)
					return;
				m_showHBFilterOptions = value;
				NotifyPropertyChanged("ShowHBFilterOptions");
				SetFilterOptions();
			}
		}

		public bool ShowUAFilterOptions
		{
			get
			{
				return m_showUAFilterOptions;
			}
			set
			{
				if (m_showUAFilterOptions == value)
					return;
				m_showUAFilterOptions = value;
				NotifyPropertyChanged("ShowUAFilterOptions");
				SetFilterOptions();
			}
		}

		/// <summary>
		/// Unchecking hidden options matters: a checked but hidden school, source or component
		/// would keep narrowing the results with no visible way to clear it. The two Apply calls at
		/// the end each refresh the master list.
		/// </summary>
		private void SetFilterOptions()
		{
			RefreshClassVisibility();
			foreach (SpellSchool s in SpellSchools)
			{
				s.SetVisibility(ShowHBFilterOptions, ShowUAFilterOptions);
				if (!s.IsVisible) s.IsChecked = false;
			}
			foreach (SpellSource s in SpellSources)
			{
				s.SetVisibility(ShowHBFilterOptions, ShowUAFilterOptions);
				if (!s.IsVisible) s.IsChecked = false;
			}
			foreach (SpellComponent c in SpellComponents)
			{
				c.SetVisibility(ShowHBFilterOptions, ShowUAFilterOptions);
				if (!c.IsVisible) c.IsChecked = false;
			}

			ApplyHomebrewFilter();
			ApplyUnearthedArcanaFilter();
		}

		#endregion

		/// <summary>
		/// The NameFilter setter does not refresh anything, so typed text takes effect only when
		/// this runs (through NameFilterCommand) or when another refresh happens.
		/// </summary>
		private void ApplyNameFilter()
		{
			SpellLists[0].RefreshList();
		}
		/// <summary>
		/// Matches a case-insensitive substring using the current culture. For example, "fire"
		/// matches "Fireball". An empty or null NameFilter lets every spell through.
		/// </summary>
		private bool FilterByName(object e)
		{
			if (!String.IsNullOrEmpty(NameFilter))
			{
				Spell spell = e as Spell;
				if (spell == null)
					return false;

				if (spell.Name.IndexOf(NameFilter, StringComparison.CurrentCultureIgnoreCase) > -1)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
				return true;
		}

		private void ApplyLevelFilter()
		{
			SpellLists[0].RefreshList();
		}
		/// <summary>
		/// spell.Level is used directly as an index. A level 3 spell passes only if LevelFilter[3],
		/// the "3rd-level" flag, is set, or if no level flag is set at all.
		/// </summary>
		private bool FilterByLevel(object e)
		{
			Spell spell = e as Spell;
			if (spell == null)
				return false;

			if (!LevelFilter.Any(f => f.Value))
				return true;
			return LevelFilter[spell.Level].Value;
		}

		private void ApplyClassFilter()
		{
			SpellLists[0].RefreshList();
		}
		/// <summary>
		/// The class filter counts as active if any class anywhere in the tree reports a check. A
		/// spell then passes if any class in its own Classes list is checked.
		/// </summary>
		private bool FilterByClass(object e)
		{
			Spell spell = e as Spell;
			if (spell == null)
				return false;

			if (!CharacterClasses.Any(c => c.AnyChecked()))
				return true;
			return spell.Classes.Any(c => c.IsChecked.Value);
		}

		private void ApplySchoolFilter()
		{
			SpellLists[0].RefreshList();
		}
		/// <summary>
		/// Schools are matched to spell.School by name string, not by object.
		/// </summary>
		private bool FilterBySchool(object e)
		{
			Spell spell = e as Spell;
			if (spell == null)
				return false;

			if (!SpellSchools.Any(f => f.IsChecked))
				return true;

			return SpellSchools.Any(s => s.Name == spell.School && s.IsChecked);
		}

		private void ApplyComponentFilter()
		{
			SpellLists[0].RefreshList();
		}
		/// <summary>
		/// In any-match mode, a spell passes if it has at least one checked component. In
		/// exact-match mode, its components must match the checked set exactly. For example, with V
		/// and S checked and M unchecked, V,S passes, V,S,M fails because of M, and V alone fails
		/// because of S. With nothing checked, only spells having none of the listed components
		/// pass.
		/// </summary>
		private bool FilterByComponent(object e)
		{
			Spell spell = e as Spell;
			if (spell == null)
				return false;

			if (m_ignoreUncheckedComponents)
			{
				if (!SpellComponents.Any(f => f.IsChecked))
					return true;
				return SpellComponents.Any(f => f.IsChecked && spell.Components.Contains(f));
			}
			else
			{
				foreach (SpellComponent f in SpellComponents)
				{
					if (f.IsChecked && spell.Components.Contains(f))
					{
						continue;
					}
					else if (!f.IsChecked && !spell.Components.Contains(f))
					{
						continue;
					}
					else
						return false;
				}
				return true;
			}
		}

		private void ApplySourceFilter()
		{
			SpellLists[0].RefreshList();
		}
		/// <summary>
		/// Sources are matched to spell.SourceMaterial by name string.
		/// </summary>
		private bool FilterBySource(object e)
		{
			Spell spell = e as Spell;
			if (spell == null)
				return false;

			if (!SpellSources.Any(f => f.IsChecked))
				return true;
			return SpellSources.Any(f => f.IsChecked && f.Name == spell.SourceMaterial);
		}

		private void ApplyHomebrewFilter()
		{
			SpellLists[0].RefreshList();
		}
		/// <summary>
		/// Applies only when homebrew options are hidden. It then hides spells whose source is
		/// marked homebrew, and keeps spells whose source name matches no listed source.
		/// </summary>
		private bool FilterByHomebrew(object e)
		{
			Spell spell = e as Spell;
			if (spell == null)
				return false;

			if (!ShowHBFilterOptions)
			{
				SpellSource source = SpellSources.FirstOrDefault(s => s.Name == spell.SourceMaterial);
				if (source != null && source.IsHomebrew)
					return false;
			}
			return true;
		}

		private void ApplyUnearthedArcanaFilter()
		{
			SpellLists[0].RefreshList();
		}
		/// <summary>
		/// The same as FilterByHomebrew, but for sources marked as Unearthed Arcana, controlled by
		/// ShowUAFilterOptions.
		/// </summary>
		private bool FilterByUnearthedArcana(object e)
		{
			Spell spell = e as Spell;
			if (spell == null)
				return false;

			if (!ShowUAFilterOptions)
			{
				SpellSource source = SpellSources.FirstOrDefault(s => s.Name == spell.SourceMaterial);
				if (source != null && source.IsUnearthedArcana)
					return false;
			}
			return true;
		}

		public ICommand NameFilterCommand
		{
			get
			{
				if (m_nameFilterCommand == null)
					m_nameFilterCommand = new RelayCommand(param => SearchByName(),
						param => CanSearchByName());
				return m_nameFilterCommand;
			}
		}
		public ICommand RefreshFiltersCommand
		{
			get
			{
				if (m_refreshFiltersCommand == null)
					m_refreshFiltersCommand = new RelayCommand( param => RefreshFilters(),
						param => CanRefreshFilters());
				return m_refreshFiltersCommand;
			}
		}
		public ICommand ResetFiltersCommand
		{
			get
			{
				if (m_resetFiltersCommand == null)
					m_resetFiltersCommand = new RelayCommand(param => ResetFilters(),
						param => CanResetFilters());
				return m_resetFiltersCommand;
			}
		}

		private bool CanSearchByName() { return true; }
		private void SearchByName()
		{
			ApplyNameFilter();
		}

		private bool CanRefreshFilters() { return SelectedTab == SpellLists[0]; }
		/// <summary>
		/// CanRefreshFilters allows this only on the master tab, the only view that has the filter
		/// installed.
		/// </summary>
		private void RefreshFilters()
		{
			SelectedTab.CVS_SpellList.Refresh();
		}

		private bool CanResetFilters() { return true; }
		/// <summary>
		/// Clears every filter selection. It does not call RefreshList itself, and a null
		/// NameFilter is treated as no name filter.
		/// </summary>
		private void ResetFilters()
		{
			NameFilter = null;
			foreach (Flag f in LevelFilter)
				f.Value = false;
			foreach (CharacterClass c in CharacterClasses)
				c.RecursivelySetIsChecked(false);
			foreach (SpellSchool s in SpellSchools)
				s.IsChecked = false;
			foreach (SpellComponent c in SpellComponents)
				c.IsChecked = false;
			foreach (SpellSource s in SpellSources)
				s.IsChecked = false;
		}
		#endregion

		private RelayCommand 
			m_addSpellbookCommand, m_deleteSpellbookCommand, m_duplicateSpellbookCommand,
			m_removeSpellFromSpellbookCommand, m_addSpellToSpellbookCommand;

		public ICommand AddSpellbookCommand
		{
			get
			{
				if (m_addSpellbookCommand == null)
					m_addSpellbookCommand = new RelayCommand(
						param => AddSpellbook(),
						param => CanAddSpellbook());
				return m_addSpellbookCommand;
			}
		}
		public ICommand DeleteSpellbookCommand
		{
			get
			{
				if (m_deleteSpellbookCommand == null)
					m_deleteSpellbookCommand = new RelayCommand(
						param => DeleteSpellbook(param),
						param => CanDeleteSpellbook(param));
				return m_deleteSpellbookCommand;
			}
		}
		public ICommand DuplicateSpellbookCommand
		{
			get
			{
				if (m_duplicateSpellbookCommand == null)
					m_duplicateSpellbookCommand = new RelayCommand(
						param => DuplicateSpellbook(param),
						param => CanDuplicateSpellbook(param));
				return m_duplicateSpellbookCommand;
			}
		}
		public ICommand RemoveSpellFromSpellbookCommand
		{
			get
			{
				if (m_removeSpellFromSpellbookCommand == null)
					m_removeSpellFromSpellbookCommand = new RelayCommand(
						param => RemoveSpellFromSpellbook(),
						param => CanRemoveSpellFromSpellbook());
				return m_removeSpellFromSpellbookCommand;
			}
		}
		public ICommand AddSpellToSpellbookCommand
		{
			get
			{
				if (m_addSpellToSpellbookCommand == null)
					m_addSpellToSpellbookCommand = new RelayCommand(
						param => AddSpellToSpellbook(param),
						param => CanAddSpellToSpellbook(param));
				return m_addSpellToSpellbookCommand;
			}
		}

		private bool CanAddSpellbook() { return true; }
		/// <summary>
		/// Appends an empty spellbook but does not select it.
		/// </summary>
		private void AddSpellbook()
		{
			SpellLists.Add(new SpellList("Spellbook", false, new ObservableCollection<Spell>()));
			NotifyPropertyChanged("SpellLists");
		}

		/// <summary>
		/// Disabled for a null parameter and for read-only lists; the same rule applies to deleting
		/// and exporting lists.
		/// </summary>
		private bool CanDuplicateSpellbook(object obj)
		{
			if (obj == null) return false;
			SpellList s = obj as SpellList;
			return s.NotReadOnly;
		}
		private void DuplicateSpellbook(object obj)
		{
			if (obj == null) return;
			svm.DuplicateSpellbook(obj as SpellList);
			NotifyPropertyChanged("SpellLists");
		}

		private bool CanDeleteSpellbook(object obj) 
		{ 
			if (obj == null) return false;
			SpellList s = obj as SpellList;
			return s.NotReadOnly;
		}
		/// <summary>
		/// Keeps the same spellbook selected after removal when it can. For example, with tabs
		/// [Master, A, B, C]: if C (index 3) is selected and A (index 1) is removed, newIndex
		/// becomes 2, which is C after the shift. If the removed tab was the selected one, the tab
		/// before it is chosen. The result is clamped to 0, and the selection is reassigned only
		/// when the index actually changed. The spellbook's config is removed before the list
		/// itself is removed.
		/// </summary>
		private void DeleteSpellbook(object obj)
		{
			if (obj == null) return;
			SpellList spellbook = obj as SpellList;
			int newIndex = 0;
			int removingIndex = SpellLists.IndexOf(spellbook);
			int currentIndex = SpellLists.IndexOf(SelectedTab);
			if (currentIndex < removingIndex)
				newIndex = currentIndex;
			else if (currentIndex >= removingIndex)
				newIndex = currentIndex - 1;
			newIndex = (newIndex < 0) ? 0 : newIndex;
			spellbook.RemoveSpellbookConfig();
			SpellLists.Remove(spellbook);

			if (newIndex != currentIndex)
				SelectedTab = SpellLists[newIndex];
			NotifyPropertyChanged("SpellLists");
		}

		/// <summary>
		/// Removes the selected spell from the current spellbook. It is disabled on read-only tabs
		/// and when the spell is not in the tab.
		/// </summary>
		private bool CanRemoveSpellFromSpellbook() 
		{
			if (SelectedSpell == null) return false;
			if (SelectedTab.ReadOnly) return false;
			if (!SelectedTab.Contains(SelectedSpell)) return false;
			return true;
		}
		private void RemoveSpellFromSpellbook()
		{
			SelectedTab.RemoveSpell(SelectedSpell);
		}

		/// <summary>
		/// Has two modes. On a read-only tab, the parameter is the destination spellbook, and the
		/// command is disabled if that book already holds the spell. On a writable tab, the
		/// parameter must only be non-null, and the spell goes into the tab's prepared spells.
		/// </summary>
		private bool CanAddSpellToSpellbook(object obj)
		{
			if (SelectedSpell == null) return false;
			if (obj == null) return false;
			if (SelectedTab.ReadOnly)
			{
				SpellList s = obj as SpellList;
				return !s.Contains(SelectedSpell);
			}

			return !(SelectedTab.PreparedSpells.Contains(SelectedSpell));
		}
		private void AddSpellToSpellbook(object obj)
		{
			if (SelectedSpell == null) return;
			if (obj == null) return;
			if (SelectedTab.ReadOnly)
			{
				SpellList dest = obj as SpellList;
				dest.AddSpell(SelectedSpell);
			}
			else
				SelectedTab.AddPreparedSpell(SelectedSpell);
		}

		#region DataExport/Import Commands

		private RelayCommand m_exportAllCommand, m_importAllCommand, m_resetAllCommand;

		public ICommand ExportAllCommand
		{
			get
			{
				if (m_exportAllCommand == null)
					m_exportAllCommand = new RelayCommand(param=> ExportAll(), param => CanExportAll());
				return m_exportAllCommand;
			}
		}
		public ICommand ImportAllCommand
		{
			get
			{
				if (m_importAllCommand == null)
					m_importAllCommand = new RelayCommand(param => ImportAll(), param => CanImportAll());
				return m_importAllCommand;
			}
		}
		public ICommand ResetAllCommand
		{
			get
			{
				if (m_resetAllCommand == null)
					m_resetAllCommand = new RelayCommand(param => ResetAll(), param => CanResetAll());
				return m_resetAllCommand;
			}
		}
		
		private bool CanExportAll() { return true; }
		/// <summary>
		/// Opens the save dialog in the process's current directory. Nothing is written if the
		/// dialog is cancelled.
		/// </summary>
		private void ExportAll()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.DefaultExt = ".xml";
			dlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
			dlg.InitialDirectory = System.Environment.CurrentDirectory;
			dlg.FilterIndex = 0;
			dlg.RestoreDirectory = true;
			bool? result = dlg.ShowDialog();
			if (result == true)
			{
				this.svm.ExportRawData(dlg.FileName);
			}
		}

		private bool CanImportAll() { return true; }
		/// <summary>
		/// The imported data is made of new objects with no callbacks, so InitializeFilters wires
		/// them again before the master tab is reselected.
		/// </summary>
		private void ImportAll()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = ".xml";
			dlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
			dlg.InitialDirectory = System.Environment.CurrentDirectory;
			dlg.FilterIndex = 0;
			dlg.RestoreDirectory = true;
			bool? result = dlg.ShowDialog();
			if (result == true)
			{
				this.svm.ImportRawData(dlg.FileName);
				InitializeFilters();
				SelectedTab = SpellLists[0];
			}
		}

		private bool CanResetAll() { return true; }
		/// <summary>
		/// Runs only after the user confirms. Like ImportAll, it rewires the filters and reselects
		/// the master tab after the model is reset.
		/// </summary>
		private void ResetAll()
		{
			MessageBoxResult result = MessageBox.Show(
				"This will erase any edits to spells you've made, and delete any existing spellbooks. " +
				"Continue?", "Confirm Reset", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				this.svm.ResetToDefault();
				InitializeFilters();
				SelectedTab = SpellLists[0];
			}
		}

		private RelayCommand m_deleteSelectedSpellCommand;
		public ICommand DeleteSelectedSpellCommand
		{
			get
			{
				if (m_deleteSelectedSpellCommand == null)
					m_deleteSelectedSpellCommand = new RelayCommand(param => DeleteSelectedSpell(), param => CanDeleteSelectedSpell());
				return m_deleteSelectedSpellCommand;
			}
		}
		private bool CanDeleteSelectedSpell() { return true; }
		/// <summary>
		/// Asks for confirmation, then hands the deletion of the selected spell to the model.
		/// </summary>
		private void DeleteSelectedSpell()
		{
			MessageBoxResult result = MessageBox.Show("Are you sure? This action cannot be undone.",
				"Delete Spell", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
				svm.DeleteSpell(SelectedSpell);
		}

		#endregion

		private RelayCommand m_exportSpellListToXMLCommand, m_exportSpellListToTextCommand, m_importSpellListCommand;

		#region Import/Export List
		public ICommand ExportSpellListToXMLCommand
		{
			get
			{
				if (m_exportSpellListToXMLCommand == null)
					m_exportSpellListToXMLCommand = new RelayCommand(param => ExportSpellListToXML(param),
						param => CanExportSpellListToXML(param));
				return m_exportSpellListToXMLCommand;
			}
		}
		public ICommand ExportSpellListToTextCommand
		{
			get
			{
				if (m_exportSpellListToTextCommand == null)
					m_exportSpellListToTextCommand = new RelayCommand(param => ExportSpellListToText(param),
						param => CanExportSpellListToText(param));
				return m_exportSpellListToTextCommand;
			}
		}
		public ICommand ImportSpellListCommand
		{
			get
			{
				if (m_importSpellListCommand == null)
					m_importSpellListCommand = new RelayCommand(param => ImportSpellList(), param => CanImportSpellList());
				return m_importSpellListCommand;
			}
		}

		private bool CanExportSpellListToXML(object obj)
		{
			if (obj == null) return false;
			SpellList l = obj as SpellList;
			return l.NotReadOnly;
		}
		/// <summary>
		/// Suggests the list's name as the file name. On confirmation the list writes itself to the
		/// chosen path.
		/// </summary>
		private void ExportSpellListToXML(object obj)
		{
			if (obj == null) return;
			SpellList l = obj as SpellList;
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.DefaultExt = ".xml";
			dlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
			dlg.InitialDirectory = System.Environment.CurrentDirectory;
			dlg.FilterIndex = 0;
			dlg.FileName = l.Name;
			dlg.RestoreDirectory = true;
			bool? result = dlg.ShowDialog();
			if (result == true)
			{
				l.ExportSpellListToXML(dlg.FileName);
			}
		}

		private bool CanExportSpellListToText(object obj)
		{
			if (obj == null) return false;
			SpellList l = obj as SpellList;
			return l.NotReadOnly;
		}
		private void ExportSpellListToText(object obj)
		{
			if (obj == null) return;
			SpellList l = obj as SpellList;
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.DefaultExt = ".txt";
			dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			dlg.InitialDirectory = System.Environment.CurrentDirectory;
			dlg.FilterIndex = 0;
			dlg.FileName = l.Name;
			dlg.RestoreDirectory = true;
			bool? result = dlg.ShowDialog();
			if (result == true)
			{
				l.ExportSpellListToText(dlg.FileName);
			}
		}

		private bool CanImportSpellList() { return true; }
		/// <summary>
		/// The new SpellList is built from the parsed XML document together with svm, appended to
		/// the end, and selected.
		/// </summary>
		private void ImportSpellList()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = ".xml";
			dlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
			dlg.InitialDirectory = System.Environment.CurrentDirectory;
			dlg.FilterIndex = 0;
			dlg.RestoreDirectory = true;
			bool? result = dlg.ShowDialog();
			if (result == true)
			{
				if (!File.Exists(dlg.FileName))
				{
					MessageBox.Show("There was an error trying to load the spellbook: " + dlg.FileName);
					return;
				}
				SpellLists.Add(new SpellList(this.svm, XDocument.Load(dlg.FileName)));
				SelectedTab = SpellLists[SpellLists.Count - 1];
			}
		}

		#endregion

		private RelayCommand m_addPreparedSpellCommand, m_removePreparedSpellCommand;
		private RelayCommand m_addSelectedToInnateCommand, m_removeSelectedFromInnateCommand;

		public ICommand AddPreparedSpellCommand
		{
			get
			{
				if (m_addPreparedSpellCommand == null)
					m_addPreparedSpellCommand = new RelayCommand(param => AddSelectedToPrepared(), param => CanAddSelectedToPrepared());
				return m_addPreparedSpellCommand;
			}
		}
		public ICommand RemovePreparedSpellCommand
		{
			get
			{
				if (m_removePreparedSpellCommand == null)
					m_removePreparedSpellCommand = new RelayCommand(param => RemoveSelectedFromPrepared(param), param => CanRemoveSelectedFromPrepared(param));
				return m_removePreparedSpellCommand;
			}
		}

		public ICommand AddSelectedToInnateCommand
		{
			get
			{
				if (m_addSelectedToInnateCommand == null)
					m_addSelectedToInnateCommand = new RelayCommand(param => AddSelectedToInnate(), param => CanAddSelectedToInnate());
				return m_addSelectedToInnateCommand;
			}
		}
		public ICommand RemoveInnateCommand
		{
			get
			{
				if (m_removeSelectedFromInnateCommand == null)
					m_removeSelectedFromInnateCommand = new RelayCommand(param => RemoveSelectedFromInnate(param), param => CanRemoveSelectedFromInnate(param));
				return m_removeSelectedFromInnateCommand;
			}
		}
		
		private bool CanAddSelectedToPrepared()
		{
			if (SelectedSpell == null) return false;
			if (SelectedTab.ReadOnly) return false;
			return (!SelectedTab.PreparedSpells.Contains(SelectedSpell));
		}
		private void AddSelectedToPrepared()
		{
			SelectedTab.AddPreparedSpell(SelectedSpell);
		}

		/// <summary>
		/// The parameter is the spell row to remove, cast to Spell, rather than SelectedSpell.
		/// </summary>
		private bool CanRemoveSelectedFromPrepared(object obj)
		{
			if (obj == null) return false;
			if (SelectedTab == null) return false;
			if (SelectedTab.ReadOnly) return false;
			Spell s = (Spell)obj;
			return SelectedTab.PreparedSpells.Contains(s);
		}
		private void RemoveSelectedFromPrepared(object obj)
		{
			SelectedTab.RemovePreparedSpell((Spell)obj);
		}

		/// <summary>
		/// Innate spells are compared by ID, not by reference, so a spell whose ID already appears
		/// cannot be added twice.
		/// </summary>
		private bool CanAddSelectedToInnate()
		{
			if (SelectedTab == null) return false;
			if (SelectedTab.ReadOnly) return false;
			if (SelectedSpell == null) return false;
			if (SelectedTab.InnateSpells.Any(s => s.ID == SelectedSpell.ID)) return false;
			return true;
		}
		private void AddSelectedToInnate()
		{
			SelectedTab.AddInnateSpell(SelectedSpell);
		}

		/// <summary>
		/// The parameter is either null, meaning the selected spell, or an InnateSpellCounter row
		/// from the innate list. Each case gives an ID to look up. Removal for a counter row passes
		/// its Source spell.
		/// </summary>
		private bool CanRemoveSelectedFromInnate(object obj)
		{
			if (SelectedTab == null) return false;
			if (SelectedTab.ReadOnly) return false;
			string id = "";
			if (obj == null)
			{
				if (SelectedSpell == null) return false;
				id = SelectedSpell.ID;
			}
			else
			{
				InnateSpellCounter isc = (InnateSpellCounter)obj;
				if (isc == null) return false;
				id = isc.ID;
			}
			return SelectedTab.InnateSpells.Any(s => s.ID == id);
		}
		private void RemoveSelectedFromInnate(object obj)
		{
			if (obj == null)
				SelectedTab.RemoveInnateSpell(SelectedSpell);
			else
				SelectedTab.RemoveInnateSpell(((InnateSpellCounter)obj).Source);
		}

		private RelayCommand m_selectSpellCommand;
		public ICommand SelectSpellCommand
		{
			get
			{
				if (m_selectSpellCommand == null)
					m_selectSpellCommand = new RelayCommand(param => SelectSpell(param), param => CanSelectSpell(param));
				return m_selectSpellCommand;
			}
		}

		/// <summary>
		/// The parameter is a spell ID string, looked up in the current tab.
		/// </summary>
		private bool CanSelectSpell(object obj)
		{
			string s = obj as string;
			return SelectedTab.GetSpellByID(s) != null;
		}
		private void SelectSpell(object obj)
		{
			SelectedTab.SelectedSpell = SelectedTab.GetSpellByID(obj as string);
		}
		
		public void OpenDataEditor()
		{
			CanOpenDataEditor = false;
		}
		public void CloseDataEditor()
		{
			CanOpenDataEditor = true;
		}
		/// <summary>
		/// Has three modes. Duplicating copies the selected spell and appends "-copy" and a number
		/// to its name; the number is the first index for which the master list holds no spell with
		/// the copy's ID followed by that index, so "Fireball" becomes "Fireball-copy1" when no
		/// such spell exists. Creating starts from a blank spell. Both new forms are added to the
		/// master list, and also to the current tab when that is a different list. Otherwise the
		/// selected spell is edited in place. The first component is preselected for the component
		/// picker.
		/// </summary>
		public void OpenSpellEditor(bool create, bool dup)
		{
			CanOpenSpellEditor = false;
			if (create)
			{
				if (dup)
				{
					SpellBeingEdited = new Spell(SelectedSpell);
					SpellBeingEdited.Name = SpellBeingEdited.Name + "-copy";
					int index = 1;
					while (SpellLists[0].GetSpellByID(SpellBeingEdited.ID + index.ToString()) != null)
						index++;
					SpellBeingEdited.Name = SpellBeingEdited.Name + index.ToString();
				}
				else
					SpellBeingEdited = new Spell();
				SpellLists[0].AddSpell(SpellBeingEdited);
				if (SelectedTab != SpellLists[0])
					SelectedTab.AddSpell(SpellBeingEdited);
			}
			else
				SpellBeingEdited = SelectedSpell;
			SelectedComponent = SpellComponents[0];
		}
		/// <summary>
		/// Clears the edit state. Every list then calls RefreshConfig so it picks up any edited
		/// spell data.
		/// </summary>
		public void CloseSpellEditor()
		{
			CanOpenSpellEditor = true;
			SpellBeingEdited = null;
			SelectedComponent = null;
			foreach (SpellList l in SpellLists)
				l.RefreshConfig();
		}
	}
}
