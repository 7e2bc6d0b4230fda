using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// A class or subclass in the class tree, with the spells on its list. The link to a spell
	/// is kept on both sides: the class's SpellList and the spell's Classes.
	/// </summary>
	public class CharacterClass : FilterEntry
	{
		#region Private Members

		private string m_parentPath;
		private CharacterClass m_parent;
		private ObservableCollection<CharacterClass> m_children;
		private ObservableCollection<Spell> m_spellList;
		private bool? m_isChecked = false;
		private bool m_isRoot;

		#endregion // Private Members

		#region Public Properties

		/// <summary>
		/// The names from the root down to this class, such as "Cleric/Life Domain".
		/// </summary>
		public string Path
		{
			get
			{
				string parentPath = (m_parent != null) ? m_parent.Path : m_parentPath;
				return string.IsNullOrEmpty(parentPath) ? Name : parentPath + "/" + Name;
			}
		}

		public bool IsRoot { get { return m_isRoot; } }

		/// <summary>
		/// Set when the class is added to another's Children.
		/// </summary>
		public CharacterClass Parent
		{
			get { return m_parent; }
			private set
			{
				m_parent = value;
				NotifyPropertyChanged("Parent");
			}
		}

		public ObservableCollection<CharacterClass> Children { get { return m_children; } }

		public ObservableCollection<Spell> SpellList { get { return m_spellList; } }

		/// <summary>
		/// Never null. Checking or unchecking calls Function, which re-applies the filter.
		/// </summary>
		public bool? IsChecked
		{
			get { return m_isChecked; }
			set
			{
				m_isChecked = value ?? false;
				NotifyPropertyChanged("IsChecked");
				if (Function != null) Function();
			}
		}

		#endregion // Public Properties

		#region Constructors

		/// <param name="parentPath">The path of the parent; empty for a root, or for a class
		/// that gets its parent by being added to the parent's Children.</param>
		/// <param name="spellIds">The IDs of the class's spells, found in Defaults.Spells.</param>
		public CharacterClass(string name, string parentPath, List<CharacterClass> children, List<string> spellIds,
			bool isRoot, bool isHomebrew, bool isUnearthedArcana)
			: base(name, isHomebrew, isUnearthedArcana)
		{
			m_parentPath = parentPath;
			m_isRoot = isRoot;
			m_children = new ObservableCollection<CharacterClass>();
			m_children.CollectionChanged += OnChildrenChanged;
			foreach (CharacterClass c in children)
			{
				m_children.Add(c);
			}
			m_spellList = new ObservableCollection<Spell>();
			foreach (string id in spellIds)
			{
				Spell s = Defaults.GetSpellByID(id);
				if (s != null)
				{
					AddSpell(s);
					s.AddClass(this);
				}
			}
		}

		#endregion // Constructors

		#region Public Methods

		public void AddSpell(Spell s)
		{
			if (!SpellList.Contains(s)) SpellList.Add(s);
		}

		public void RemoveSpell(Spell s)
		{
			if (SpellList.Contains(s)) SpellList.Remove(s);
		}

		/// <summary>
		/// Whether this class or any of its subclasses is checked.
		/// </summary>
		public bool AnyChecked()
		{
			return GetAllChildren().Any(c => c.IsChecked == true);
		}

		/// <summary>
		/// This class followed by every subclass below it.
		/// </summary>
		public List<CharacterClass> GetAllChildren()
		{
			List<CharacterClass> l = new List<CharacterClass>() { this };
			foreach (CharacterClass c in Children)
			{
				l.AddRange(c.GetAllChildren());
			}
			return l;
		}

		public void RecursivelySetFunction(Action function)
		{
			foreach (CharacterClass c in GetAllChildren())
			{
				c.Function = function;
			}
		}

		public void RecursivelySetIsChecked(bool value)
		{
			foreach (CharacterClass c in GetAllChildren())
			{
				c.IsChecked = value;
			}
		}

		/// <summary>
		/// Subclasses are shown only with showAll; homebrew and Unearthed Arcana classes only
		/// while those are shown. A class that is hidden is also unchecked, so that it cannot
		/// keep filtering with no visible way to clear it.
		/// </summary>
		public void RecursivelySetVisibility(bool showAll, bool showHomebrew, bool showUnearthedArcana)
		{
			foreach (CharacterClass c in GetAllChildren())
			{
				c.IsVisible = (showAll || c.IsRoot) && c.ShownWith(showHomebrew, showUnearthedArcana);
				if (!c.IsVisible && c.IsChecked == true) c.IsChecked = false;
			}
		}

		/// <summary>
		/// Unlinks this class and every subclass from their spells, on both sides.
		/// </summary>
		public void RemoveSelfAndChildrenFromSpells()
		{
			foreach (CharacterClass c in GetAllChildren())
			{
				foreach (Spell s in c.SpellList.ToList())
				{
					s.RemoveClass(c);
				}
				c.SpellList.Clear();
			}
		}

		#endregion // Public Methods

		private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems == null) return;
			foreach (CharacterClass c in e.NewItems)
			{
				c.Parent = this;
			}
		}
	}
}
