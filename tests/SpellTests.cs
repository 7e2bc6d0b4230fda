/*
 * Tests what a Spell produces and how its copies and counters behave: the XML written for each
 * spell, the text block and display lines shown to the user, duplicating and applying edits back,
 * change notices after errata or component edits, and when a SpellSlotCounter reports changes.
 * Expected values come from built-in spells such as Fireball and Magic Missile, which TestBase
 * reloads fresh.
 */
using SpellViewer.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SpellViewer.Tests
{
	public class SpellTests : TestBase
	{
		[Fact]
		public void ToXMLWritesComponentsMaterialClassesAndErrata()
		{
			Spell fireball = Spell("fireball");
			// The spell editor's box breaks lines with "\r\n".
			fireball.Description = "Line one\r\nLine two\nLine three";
			fireball.ErrataList.Add(new Errata("May", "2019", "Errata text", fireball));

			XElement x = fireball.ToXML();

			Assert.Equal("fireball", x.Element("ID").Value);
			Assert.Equal("3", x.Element("Level").Value);
			Assert.Equal("Evocation", x.Element("School").Value);
			Assert.Equal("false", x.Element("IsRitual").Value);
			Assert.Equal(new[] { "Verbal", "Somatic", "Material" }, x.Element("Components").Elements("Component").Select(e => e.Value));
			Assert.Equal("bat guano, sulfur", x.Element("Materials").Value);
			// ToXML turns both "\r\n" and "\n" into a literal backslash followed by n, as the
			// verbatim string shows.
			Assert.Equal(@"Line one\nLine two\nLine three", x.Element("Description").Value);
			Assert.Equal("Player's Handbook", x.Element("Source").Value);
			XElement errata = x.Element("ErrataList").Elements("Errata").Single();
			Assert.Equal(new[] { "May", "2019", "Errata text" }, errata.Elements().Select(e => e.Value));
			// Both sides are sorted, so only the set of class entries matters; a subclass is
			// written as its root and its own name joined by a slash.
			Assert.Equal(new[] { "Sorcerer", "Wizard", "Cleric/Light Domain", "Warlock/The Fiend" }.OrderBy(s => s),
				x.Element("Classes").Elements("Class").Select(e => e.Value).OrderBy(s => s));
		}

		[Fact]
		public void ADuplicateIsLinkedToTheClassesAndHasErrataOfItsOwn()
		{
			Spell missile = Spell("magic_missile");
			Spell copy = new Spell(missile);

			// The copy gets its own class collection holding the same classes and is added to each
			// of those classes' spell lists.
			Assert.NotSame(missile.Classes, copy.Classes);
			Assert.Equal(missile.Classes, copy.Classes);
			Assert.All(copy.Classes, c => Assert.Contains(copy, c.SpellList));

			copy.ErrataList[0].Text = "Changed";
			Assert.NotEqual("Changed", missile.ErrataList[0].Text);
			// Errata are copied one by one, each pointing back to the copy as its Parent.
			Assert.Same(copy, copy.ErrataList[0].Parent);

			// An edited copy applied back keeps the original's class links.
			copy.Description = "Edited";
			missile.CopyFrom(copy);
			Assert.Equal("Edited", missile.Description);
			Assert.Equal(copy.Classes, missile.Classes);
		}

		[Fact]
		public void ToTextBlockGivesTheWholeSpell()
		{
			string n = Environment.NewLine;
			// Hold Person shows its material in parentheses and an indented At Higher Levels line;
			// Misty Step has neither.
			Assert.Equal("Hold Person" + n + "2nd-level Enchantment" + n + n
				+ "Casting Time: 1 action" + n + "Range: 60 feet" + n
				+ "Components: V,S,M (a straight piece of iron)" + n
				+ "Duration: Concentration, up to 1 minute" + n + n
				+ Spell("hold_person").Description + n + n
				+ "  At Higher Levels: One more humanoid for each slot level above 2nd." + n + n
				+ "Source: Player's Handbook", Spell("hold_person").ToTextBlock());

			Assert.Equal("Misty Step" + n + "2nd-level Conjuration" + n + n
				+ "Casting Time: 1 bonus action" + n + "Range: Self" + n + "Components: V" + n
				+ "Duration: Instantaneous" + n + n + Spell("misty_step").Description + n + n
				+ "Source: Player's Handbook", Spell("misty_step").ToTextBlock());
		}

		[Fact]
		public void DisplayLinesOfASpell()
		{
			// A cantrip puts its school before the word cantrip; a leveled spell starts with an
			// ordinal and adds "(ritual)" when it applies.
			Assert.Equal("Necromancy cantrip", Spell("toll_the_dead").DisplayLevel);
			Assert.Equal("1st-level Divination (ritual)", Spell("detect_magic").DisplayLevel);
			Assert.Equal("9th-level Conjuration", Spell("wish").DisplayLevel);
			Assert.Equal("V,S,M (bat guano, sulfur)", Spell("fireball").DisplayComponents);
			Assert.Equal("Concentration, up to 1 hour", Spell("polymorph").DisplayDuration);
			// Only root classes are named.
			Assert.Equal("Cleric, Paladin", Spell("revivify").ClassesToString);

			Spell missile = Spell("magic_missile");
			missile.ErrataList.Add(new Errata("May", "2019", "Second.", missile));
			// Each erratum is prefixed by its month and year, and entries are joined with "\n";
			// the flag is true for Magic Missile and false for Wish.
			Assert.Equal("November 2018: " + missile.ErrataList[0].Text + "\nMay 2019: Second.", missile.DisplayErrata);
			Assert.True(missile.DisplayErrataFlag);
			Assert.False(Spell("wish").DisplayErrataFlag);
		}

		[Fact]
		public void EditedErrataAndComponentsRefreshWhatTheWindowShows()
		{
			Spell missile = Spell("magic_missile");
			List<string> changed = new List<string>();
			missile.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

			missile.ErrataList[0].Text = "New text";
			Assert.Contains("DisplayErrata", changed);

			changed.Clear();
			// The component is added straight to the collection; UpdateComponents then raises the
			// DisplayComponents notice, and the text becomes V,S,M.
			missile.Components.Add(Defaults.SpellComponents[(int)Component.M]);
			missile.UpdateComponents();
			Assert.Contains("DisplayComponents", changed);
			Assert.Equal("V,S,M", missile.DisplayComponents);
		}

		[Fact]
		public void SpellSlotEditsReportTheCounterButItsCreationDoesNot()
		{
			List<SpellSlotCounter> updates = new List<SpellSlotCounter>();
			SpellSlotCounter slot = new SpellSlotCounter(updates.Add, "3rd-Level", 1, 2);
			Assert.Empty(updates);

			// Each later change to Max or Current reports the counter itself, so these two edits
			// give two entries.
			slot.Max = 3;
			slot.Current = 0;
			Assert.Equal(2, updates.Count);
			Assert.All(updates, u => Assert.Same(slot, u));
			Assert.Equal("3rd-Level", slot.ID);
			Assert.Equal(new[] { 0, 3 }, new[] { slot.Current, slot.Max });
		}
	}
}
