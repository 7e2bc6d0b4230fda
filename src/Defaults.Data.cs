/*
 * Builds the program's built-in data set by filling the Defaults lists in one pass of Load:
 * reference entries first, then spells that point at them by enum value, then the class tree that
 * points at spells by ID. Load only appends with AddRange and never clears anything, so calling it
 * a second time without emptying the lists first would add every entry again. Each class
 * constructor looks its spell IDs up through Defaults.GetSpellByID and links class and spell to
 * each other, which is why the classes can only be built once Spells is filled.
 */
using System.Collections.Generic;

namespace SpellViewer.ViewModel
{
    /// <summary>
    /// The built-in data set, used the first time the program starts and after a reset.
    /// </summary>
    public partial class Defaults
    {
        /// <summary>
        /// Fills the lists. Schools, components and sources come first, in the order of the
        /// School, Component and Source enums, since spells are made from those; classes come
        /// last, since they find their spells by ID.
        /// </summary>
        public static void Load()
        {
            // The eight schools go in the same order as the School enum, Abjuration to
            // Transmutation; moving an entry here without moving the enum value would make a
            // spell's School point at the wrong entry. No school sets either of the two flags, so
            // no school is ever hidden by the homebrew or Unearthed Arcana switches.
            SpellSchools.AddRange(new List<SpellSchool>()
            {
                new SpellSchool("Abjuration", false, false),
                new SpellSchool("Conjuration", false, false),
                new SpellSchool("Divination", false, false),
                new SpellSchool("Enchantment", false, false),
                new SpellSchool("Evocation", false, false),
                new SpellSchool("Illusion", false, false),
                new SpellSchool("Necromancy", false, false),
                new SpellSchool("Transmutation", false, false)
            });

            // Three entries, for the enum's V, S and M in that order; Component.All gets no entry
            // of its own, since it stands for all of them. The short string matches the name of
            // the enum value.
            SpellComponents.AddRange(new List<SpellComponent>()
            {
                new SpellComponent("Verbal", "V", false, false),
                new SpellComponent("Somatic", "S", false, false),
                new SpellComponent("Material", "M", false, false)
            });

            // The order matches the Source enum: PHB, XGE, UA, Homebrew. Only the last two set a
            // flag, and each sets a different one, so each of those two sources can be hidden by
            // its own switch while the printed books stay shown.
            SpellSources.AddRange(new List<SpellSource>()
            {
                new SpellSource("Player's Handbook", false, false),
                new SpellSource("Xanathar's Guide to Everything", false, false),
                new SpellSource("Unearthed Arcana", false, true),
                new SpellSource("Homebrew", true, false)
            });

            // Reused by every spell below with only verbal and somatic parts, such as fire bolt or
            // shield, instead of building a new list for each.
            List<Component> vs = new List<Component>() { Component.V, Component.S };
            // Reused by the spells that carry a material string, such as fireball with "bat guano,
            // sulfur" or revivify with its diamonds.
            List<Component> all = new List<Component>() { Component.All };

            // The first argument is the spell's ID, which the class lists below and the saved
            // spellbooks refer to; the twenty IDs here are all distinct. Spells that pass no
            // Source leave it to the constructor's default. Magic missile passes Source.PHB only
            // because its errata list comes after it by position. That Errata is built with a null
            // parent, so edits to it reach no spell until its Parent is set. Arcane echo and ember
            // ward are the UA and homebrew entries.
            Spells.AddRange(new List<Spell>()
            {
                new Spell("fire_bolt", "Fire Bolt", 0, "1 action", "120 feet", "Instantaneous", false, false,
                    "Make a ranged spell attack with a speck of flame against a creature or object in range: 1d10 fire damage on a hit.\nLoose flammable objects that it strikes catch fire.",
                    "+1d10 damage at character levels 5, 11 and 17.", "", School.Evocation, vs),
                new Spell("mage_hand", "Mage Hand", 0, "1 action", "30 feet", "1 minute", false, false,
                    "A ghostly hand that you steer handles objects of 10 pounds or less for you. It makes no attacks and uses no magic items.",
                    "", "", School.Conjuration, vs),
                new Spell("guidance", "Guidance", 0, "1 action", "Touch", "1 minute", true, false,
                    "One willing creature you touch gets a d4 to add to a single ability check it makes while the spell lasts.",
                    "", "", School.Divination, vs),
                new Spell("toll_the_dead", "Toll the Dead", 0, "1 action", "60 feet", "Instantaneous", false, false,
                    "A bell tolls for one target you can see: unless it passes a Wisdom save, it takes 1d8 necrotic damage, or 1d12 when already hurt.",
                    "One more damage die at character levels 5, 11 and 17.", "", School.Necromancy, vs, Source.XGE),
                new Spell("cure_wounds", "Cure Wounds", 1, "1 action", "Touch", "Instantaneous", false, false,
                    "Heals the creature you touch by 1d8 plus your spellcasting modifier. Undead and constructs gain nothing.",
                    "+1d8 healing for each slot level above 1st.", "", School.Evocation, vs),
                new Spell("detect_magic", "Detect Magic", 1, "1 action", "Self", "10 minutes", true, true,
                    "While it lasts, you know whether there is magic within 30 feet. Spend an action to make magical things in view glow faintly and learn their school.",
                    "", "", School.Divination, vs),
                new Spell("magic_missile", "Magic Missile", 1, "1 action", "120 feet", "Instantaneous", false, false,
                    "Three darts of force fly at targets you can see in range and never miss. Each deals 1d4 + 1 force damage.",
                    "One more dart for each slot level above 1st.", "", School.Evocation, vs, Source.PHB,
                    new List<Errata>() { new Errata("November", "2018", "All darts land together, on one target or spread over several.", null) }),
                new Spell("shield", "Shield", 1, "1 reaction, which you take when you are hit by an attack", "Self", "1 round", false, false,
                    "A field of force gives you +5 AC until your next turn starts. The attack that set it off faces that AC too.",
                    "", "", School.Abjuration, vs),
                new Spell("find_familiar", "Find Familiar", 1, "1 hour", "10 feet", "Instantaneous", false, true,
                    "A spirit serves you as a familiar in the animal shape you pick. It takes its own turns and follows your orders.",
                    "", "charcoal, incense and herbs (10 gp, burned), a brass brazier", School.Conjuration, all),
                new Spell("misty_step", "Misty Step", 2, "1 bonus action", "Self", "Instantaneous", false, false,
                    "In a puff of silver mist you vanish and reappear in a free space you can see, up to 30 feet off.",
                    "", "", School.Conjuration, new List<Component>() { Component.V }),
                new Spell("hold_person", "Hold Person", 2, "1 action", "60 feet", "1 minute", true, false,
                    "A humanoid you can see is paralyzed unless it passes a Wisdom save. It saves again after each of its turns.",
                    "One more humanoid for each slot level above 2nd.", "a straight piece of iron", School.Enchantment, all),
                new Spell("fireball", "Fireball", 3, "1 action", "150 feet", "Instantaneous", false, false,
                    "Fire bursts at a point in range. Each creature within 20 feet of it takes 8d6 fire damage, or half with a Dexterity save.",
                    "+1d6 damage for each slot level above 3rd.", "bat guano, sulfur", School.Evocation, all),
                new Spell("revivify", "Revivify", 3, "1 action", "Touch", "Instantaneous", false, false,
                    "A creature you touch that died no more than a minute ago lives again with 1 hit point. Old age is beyond its reach.",
                    "", "diamonds (300 gp, used up)", School.Necromancy, all),
                new Spell("polymorph", "Polymorph", 4, "1 action", "60 feet", "1 hour", true, false,
                    "Turns a creature you can see into a beast of challenge rating up to its level. An unwilling target may resist with a Wisdom save.",
                    "", "caterpillar cocoon", School.Transmutation, all),
                new Spell("greater_invisibility", "Greater Invisibility", 4, "1 action", "Touch", "1 minute", true, false,
                    "You or one creature you touch stays invisible for the duration, attacking and casting included.",
                    "", "", School.Illusion, vs),
                new Spell("cone_of_cold", "Cone of Cold", 5, "1 action", "Self (60-foot cone)", "Instantaneous", false, false,
                    "Freezing air fills a 60-foot cone from your hands: 8d8 cold damage to each creature in it, or half with a Constitution save.",
                    "+1d8 damage for each slot level above 5th.", "crystal or glass cone", School.Evocation, all),
                new Spell("teleport", "Teleport", 7, "1 action", "10 feet", "Instantaneous", false, false,
                    "Moves you and up to eight willing creatures, or one object, to a place of your choice. The better you know it, the closer you land.",
                    "", "", School.Conjuration, new List<Component>() { Component.V }),
                new Spell("wish", "Wish", 9, "1 action", "Self", "Instantaneous", false, false,
                    "Say what you want and reality bends to fit it. No other spell reaches as far.",
                    "", "", School.Conjuration, new List<Component>() { Component.V }),
                new Spell("arcane_echo", "Arcane Echo", 2, "1 reaction, which you take when a creature within range casts a spell", "60 feet", "Instantaneous", false, false,
                    "Echo a spell as it is cast near you: its attack roll has disadvantage, or its target has advantage on the save.",
                    "", "", School.Abjuration, new List<Component>() { Component.V }, Source.UA),
                new Spell("ember_ward", "Ember Ward", 1, "1 bonus action", "Self", "10 minutes", true, false,
                    "Embers orbit you, and each creature that hits you in melee takes 1d6 fire damage.",
                    "+1d6 damage for each slot level above 1st.", "ash", School.Abjuration, all, Source.Homebrew)
            });

            // One empty list handed to every class without subclasses; the constructor only reads
            // it and copies its entries into a new ObservableCollection, so no class keeps it or
            // adds to it.
            List<CharacterClass> none = new List<CharacterClass>();

            // Subclasses are built inside their parent's argument list, before the parent exists,
            // so they pass "" as parentPath; when the parent's constructor adds them to Children,
            // OnChildrenChanged sets Parent, and Path then reads, for example, "Cleric/Life
            // Domain". Top-level classes pass isRoot true and subclasses false, so subclasses are
            // shown only with showAll. Every ID listed here is in Spells, so none is dropped by
            // the lookup. Revivify is listed by both Cleric and Life Domain, so the spell is
            // linked to both; School of Evocation gets no spells. Ember Adept is the only homebrew
            // class and is hidden with homebrew, while Wizard lists ember_ward too.
            CharacterClasses.AddRange(new List<CharacterClass>()
            {
                new CharacterClass("Bard", "", none, new List<string>() { "mage_hand", "cure_wounds", "detect_magic", "hold_person", "polymorph", "greater_invisibility", "teleport" }, true, false, false),
                new CharacterClass("Cleric", "", new List<CharacterClass>()
                    {
                        new CharacterClass("Life Domain", "", none, new List<string>() { "revivify" }, false, false, false),
                        new CharacterClass("Light Domain", "", none, new List<string>() { "fireball" }, false, false, false)
                    },
                    new List<string>() { "guidance", "toll_the_dead", "cure_wounds", "detect_magic", "hold_person", "revivify" }, true, false, false),
                new CharacterClass("Druid", "", none, new List<string>() { "guidance", "cure_wounds", "detect_magic", "hold_person", "polymorph", "cone_of_cold" }, true, false, false),
                new CharacterClass("Paladin", "", none, new List<string>() { "cure_wounds", "detect_magic", "revivify" }, true, false, false),
                new CharacterClass("Ranger", "", none, new List<string>() { "cure_wounds", "detect_magic" }, true, false, false),
                new CharacterClass("Sorcerer", "", none, new List<string>() { "fire_bolt", "mage_hand", "detect_magic", "magic_missile", "shield", "misty_step", "hold_person", "fireball", "polymorph", "greater_invisibility", "cone_of_cold", "teleport", "wish" }, true, false, false),
                new CharacterClass("Warlock", "", new List<CharacterClass>()
                    {
                        new CharacterClass("The Fiend", "", none, new List<string>() { "fireball" }, false, false, false)
                    },
                    new List<string>() { "mage_hand", "toll_the_dead", "misty_step", "hold_person" }, true, false, false),
                new CharacterClass("Wizard", "", new List<CharacterClass>()
                    {
                        new CharacterClass("School of Evocation", "", none, new List<string>(), false, false, false),
                        new CharacterClass("Ember Adept", "", none, new List<string>() { "ember_ward" }, false, true, false)
                    },
                    new List<string>() { "fire_bolt", "mage_hand", "toll_the_dead", "detect_magic", "magic_missile", "shield", "find_familiar", "misty_step", "hold_person", "fireball", "polymorph", "greater_invisibility", "cone_of_cold", "teleport", "wish", "arcane_echo", "ember_ward" }, true, false, false)
            });
        }
    }
}
