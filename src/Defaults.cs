/*
 * Holds the program's shared lookup tables as static lists, which Unload empties together. Spell's
 * enum-based constructor indexes these lists by enum value. GetClassByName searches the class
 * list, including each entry's children.
 */
using SpellViewer.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SpellViewer.ViewModel
{
    public partial class Defaults
    {
        public static List<SpellSchool> SpellSchools = new List<SpellSchool>();
        public static List<SpellComponent> SpellComponents = new List<SpellComponent>();
        public static List<SpellSource> SpellSources = new List<SpellSource>();
        public static List<CharacterClass> CharacterClasses = new List<CharacterClass>();
        public static List<Spell> Spells = new List<Spell>();

        public static void Unload()
        {
            SpellSchools.Clear();
            SpellComponents.Clear();
            SpellSources.Clear();
            Spells.Clear();
            CharacterClasses.Clear();
        }

        /// <summary>
        /// SingleOrDefault returns null when no spell has the ID and throws
        /// InvalidOperationException when two or more spells share it.
        /// </summary>
        public static Spell GetSpellByID(string id)
        {
            return Spells.SingleOrDefault(s => s.ID == id);
        }

        /// <summary>
        /// Checks each entry's GetAllChildren results in list order and returns the first name
        /// match. If nothing matches anywhere, it shows a message box and returns null, so callers
        /// must handle null.
        /// </summary>
        public static CharacterClass GetClassByName(string name)
        {
            foreach (CharacterClass cc in CharacterClasses)
            {
                CharacterClass c = cc.GetAllChildren().FirstOrDefault(t => t.Name == name);
                if (c != null) return c;
            }
            MessageBox.Show("Could not find class " + name + " in default list.");
            return null;
        }
    }
}
