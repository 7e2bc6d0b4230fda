/*
 * Checks the built-in data set that TestBase reloads into Defaults before each test. The first
 * test treats each School, Component and Source value as an index into the matching Defaults list.
 * The second checks that spell IDs are unique and that each link between a spell and a class shows
 * on both sides.
 */
using SpellViewer.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SpellViewer.Tests
{
	public class DataSetTests : TestBase
	{
		[Fact]
		public void EnumValuesNameTheDefaultsEntryAtTheirIndex()
		{
			foreach (School s in Enum.GetValues(typeof(School)))
				Assert.Equal(s.ToString(), Defaults.SpellSchools[(int)s].Name);
			// Component.All is not matched to an entry of its own; it must instead equal the
			// number of components.
			foreach (Component c in Enum.GetValues(typeof(Component)).Cast<Component>().Where(c => c != Component.All))
				Assert.Equal(c.ToString(), Defaults.SpellComponents[(int)c].Initial);
			Assert.Equal((int)Component.All, Defaults.SpellComponents.Count);
			Assert.Equal(Enum.GetValues(typeof(Source)).Length, Defaults.SpellSources.Count);
			Assert.True(Defaults.SpellSources[(int)Source.UA].IsUnearthedArcana);
			Assert.True(Defaults.SpellSources[(int)Source.Homebrew].IsHomebrew);
			// A new spell's source is the homebrew one, so hiding homebrew hides it.
			Assert.Equal(new Spell().SourceMaterial, Defaults.SpellSources[(int)Source.Homebrew].Name);
			Assert.Equal("Player's Handbook", Spell("fireball").SourceMaterial);
		}

		[Fact]
		public void EverySpellHasAUniqueIdAndEveryClassLinkResolvesOnBothSides()
		{
			Assert.Equal(Defaults.Spells.Count, Defaults.Spells.Select(s => s.ID).Distinct().Count());
			// The flattened class tree; each spell's classes must be found in it below.
			List<CharacterClass> tree = Defaults.CharacterClasses.SelectMany(c => c.GetAllChildren()).ToList();
			foreach (CharacterClass c in tree)
				Assert.All(c.SpellList, s => Assert.Contains(c, s.Classes));
			foreach (Spell s in Defaults.Spells)
			{
				Assert.NotEmpty(s.Classes);
				Assert.All(s.Classes, c => Assert.Contains(s, c.SpellList));
				Assert.All(s.Classes, c => Assert.Contains(c, tree));
			}
		}
	}
}
