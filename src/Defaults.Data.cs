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

			SpellComponents.AddRange(new List<SpellComponent>()
			{
				new SpellComponent("Verbal", "V", false, false),
				new SpellComponent("Somatic", "S", false, false),
				new SpellComponent("Material", "M", false, false)
			});

			SpellSources.AddRange(new List<SpellSource>()
			{
				new SpellSource("Player's Handbook", false, false),
				new SpellSource("Xanathar's Guide to Everything", false, false),
				new SpellSource("Unearthed Arcana", false, true),
				new SpellSource("Homebrew", true, false)
			});

			List<Component> vs = new List<Component>() { Component.V, Component.S };
			List<Component> all = new List<Component>() { Component.All };

			Spells.AddRange(new List<Spell>()
			{
				new Spell("fire_bolt", "Fire Bolt", 0, "1 action", "120 feet", "Instantaneous", false, false,
					"You hurl a mote of fire at a creature or object in range. On a hit with a ranged spell attack, the target takes 1d10 fire damage.\nA flammable object hit by it ignites if it isn't being worn or carried.",
					"The damage grows by 1d10 at 5th, 11th and 17th level.", "", School.Evocation, vs),
				new Spell("mage_hand", "Mage Hand", 0, "1 action", "30 feet", "1 minute", false, false,
					"A spectral hand appears at a point you choose within range. It can lift, carry or manipulate an object of up to 10 pounds, but cannot attack or activate magic items.",
					"", "", School.Conjuration, vs),
				new Spell("guidance", "Guidance", 0, "1 action", "Touch", "1 minute", true, false,
					"You touch a willing creature. Once before the spell ends, it can roll a d4 and add the number to one ability check of its choice.",
					"", "", School.Divination, vs),
				new Spell("toll_the_dead", "Toll the Dead", 0, "1 action", "60 feet", "Instantaneous", false, false,
					"A creature you can see within range must make a Wisdom saving throw or take 1d8 necrotic damage, or 1d12 if it is missing any of its hit points.",
					"The damage grows by one die at 5th, 11th and 17th level.", "", School.Necromancy, vs, Source.XGE),
				new Spell("cure_wounds", "Cure Wounds", 1, "1 action", "Touch", "Instantaneous", false, false,
					"A creature you touch regains hit points equal to 1d8 + your spellcasting ability modifier. It has no effect on undead or constructs.",
					"Each slot level above 1st adds 1d8 to the healing.", "", School.Evocation, vs),
				new Spell("detect_magic", "Detect Magic", 1, "1 action", "Self", "10 minutes", true, true,
					"For the duration, you sense the presence of magic within 30 feet of you, and can use your action to see a faint aura around any visible creature or object that bears magic, learning its school if any.",
					"", "", School.Divination, vs),
				new Spell("magic_missile", "Magic Missile", 1, "1 action", "120 feet", "Instantaneous", false, false,
					"You create three glowing darts of magical force. Each dart hits a creature of your choice that you can see within range and deals 1d4 + 1 force damage.",
					"Each slot level above 1st adds one more dart.", "", School.Evocation, vs, Source.PHB,
					new List<Errata>() { new Errata("November", "2018", "The darts strike at the same time; they can hit one creature or several.", null) }),
				new Spell("shield", "Shield", 1, "1 reaction, which you take when you are hit by an attack", "Self", "1 round", false, false,
					"An unseen barrier of magical force appears and protects you. Until the start of your next turn, you have a +5 bonus to AC, including against the triggering attack.",
					"", "", School.Abjuration, vs),
				new Spell("find_familiar", "Find Familiar", 1, "1 hour", "10 feet", "Instantaneous", false, true,
					"You gain the service of a familiar, a spirit that takes an animal form you choose. It acts independently of you but always obeys your commands.",
					"", "10 gp worth of charcoal, incense, and herbs that must be consumed by fire in a brass brazier", School.Conjuration, all),
				new Spell("misty_step", "Misty Step", 2, "1 bonus action", "Self", "Instantaneous", false, false,
					"Briefly surrounded by silvery mist, you teleport up to 30 feet to an unoccupied space that you can see.",
					"", "", School.Conjuration, new List<Component>() { Component.V }),
				new Spell("hold_person", "Hold Person", 2, "1 action", "60 feet", "1 minute", true, false,
					"Choose a humanoid that you can see within range. It must succeed on a Wisdom saving throw or be paralyzed for the duration. It repeats the save at the end of each of its turns.",
					"Each slot level above 2nd lets you target one more humanoid.", "a small, straight piece of iron", School.Enchantment, all),
				new Spell("fireball", "Fireball", 3, "1 action", "150 feet", "Instantaneous", false, false,
					"A bright streak flashes from your finger to a point you choose within range and blossoms into a burst of flame. Each creature in a 20-foot-radius sphere there makes a Dexterity saving throw, taking 8d6 fire damage on a failed save, or half as much on a success.",
					"Each slot level above 3rd adds 1d6 to the damage.", "a tiny ball of bat guano and sulfur", School.Evocation, all),
				new Spell("revivify", "Revivify", 3, "1 action", "Touch", "Instantaneous", false, false,
					"You touch a creature that has died within the last minute. It returns to life with 1 hit point, unless it died of old age.",
					"", "diamonds worth 300 gp, which the spell consumes", School.Necromancy, all),
				new Spell("polymorph", "Polymorph", 4, "1 action", "60 feet", "1 hour", true, false,
					"This spell transforms a creature that you can see within range into a new beast form, whose challenge rating is no higher than the target's level. An unwilling creature makes a Wisdom saving throw to avoid the effect.",
					"", "a caterpillar cocoon", School.Transmutation, all),
				new Spell("greater_invisibility", "Greater Invisibility", 4, "1 action", "Touch", "1 minute", true, false,
					"You or a creature you touch becomes invisible until the spell ends, even while it attacks or casts spells.",
					"", "", School.Illusion, vs),
				new Spell("cone_of_cold", "Cone of Cold", 5, "1 action", "Self (60-foot cone)", "Instantaneous", false, false,
					"A blast of cold air erupts from your hands. Each creature in a 60-foot cone makes a Constitution saving throw, taking 8d8 cold damage on a failed save, or half as much on a success.",
					"Each slot level above 5th adds 1d8 to the damage.", "a small crystal or glass cone", School.Evocation, all),
				new Spell("teleport", "Teleport", 7, "1 action", "10 feet", "Instantaneous", false, false,
					"This spell instantly carries you and up to eight willing creatures, or a single object, to a destination you select. How well you know the destination decides how closely you arrive.",
					"", "", School.Conjuration, new List<Component>() { Component.V }),
				new Spell("wish", "Wish", 9, "1 action", "Self", "Instantaneous", false, false,
					"Wish is the mightiest spell a mortal creature can cast. By simply speaking aloud, you can alter the very foundations of reality in accord with your desires.",
					"", "", School.Conjuration, new List<Component>() { Component.V }),
				new Spell("arcane_echo", "Arcane Echo", 2, "1 reaction, which you take when a creature within range casts a spell", "60 feet", "Instantaneous", false, false,
					"You catch the fading shape of a spell and repeat its first syllable, giving the caster disadvantage on the spell attack roll, or its target advantage on the saving throw.",
					"", "", School.Abjuration, new List<Component>() { Component.V }, Source.UA),
				new Spell("ember_ward", "Ember Ward", 1, "1 bonus action", "Self", "10 minutes", true, false,
					"Glowing embers circle you. A creature that hits you with a melee attack takes 1d6 fire damage.",
					"Each slot level above 1st adds 1d6 to the damage.", "a pinch of ash", School.Abjuration, all, Source.Homebrew)
			});

			List<CharacterClass> none = new List<CharacterClass>();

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
