/*
 * Tests filtering in the view model: option and class visibility under the homebrew and Unearthed
 * Arcana switches and the show-all flag, the function called when an option or class is checked,
 * unlinking a deleted class's branch from spells, and how GroupFilter combines filters. TestBase
 * reloads Defaults before each test, so edits made here do not leak into other tests.
 */
using SpellViewer.ViewModel;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SpellViewer.Tests
{
	public class FilterTests : TestBase
	{
		[Fact]
		public void HomebrewAndUnearthedArcanaOptionsAreHiddenWithTheirSwitch()
		{
			SpellSource plain = new SpellSource("Plain", false, false);
			SpellSource homebrew = new SpellSource("Mine", true, false);
			SpellComponent ua = new SpellComponent("Focus", "F", false, true);

			foreach (FilterOption o in new FilterOption[] { plain, homebrew, ua })
				o.SetVisibility(false, false);
			// With both switches off, only the option flagged as neither homebrew nor Unearthed
			// Arcana stays visible.
			Assert.Equal(new[] { true, false, false }, new[] { plain.IsVisible, homebrew.IsVisible, ua.IsVisible });

			// The first argument lets homebrew options show and the second Unearthed Arcana ones;
			// each switch acts only on its own flag.
			homebrew.SetVisibility(true, false);
			ua.SetVisibility(true, false);
			Assert.True(homebrew.IsVisible);
			Assert.False(ua.IsVisible);
			ua.SetVisibility(false, true);
			Assert.True(ua.IsVisible);
		}

		[Fact]
		public void CheckingAnOptionOrAClassReappliesTheFilter()
		{
			int calls = 0;
			SpellSchool school = Defaults.SpellSchools[0];
			school.Function = () => calls++;
			school.IsChecked = true;
			Class("Cleric").RecursivelySetFunction(() => calls++);
			Class("Light Domain").IsChecked = true;
			// Two calls: one from checking the school and one from Light Domain, which got its
			// function through Cleric's recursive set.
			Assert.Equal(2, calls);
		}

		[Fact]
		public void ClassTreeVisibilityAndChecks()
		{
			CharacterClass wizard = Class("Wizard");
			CharacterClass evocation = Class("School of Evocation");
			CharacterClass ember = Class("Ember Adept");

			Assert.False(wizard.AnyChecked());
			evocation.IsChecked = true;
			Assert.True(wizard.AnyChecked());
			Assert.False(Class("Cleric").AnyChecked());

			// Subclasses show only with showAll; a class that is hidden is unchecked as well.
			wizard.RecursivelySetVisibility(false, true, true);
			Assert.True(wizard.IsVisible);
			Assert.False(evocation.IsVisible);
			Assert.False(evocation.IsChecked.Value);

			// With the first flag on, Evocation shows again, but Ember Adept stays hidden because
			// the second flag is now off.
			wizard.RecursivelySetVisibility(true, false, true);
			Assert.True(evocation.IsVisible);
			Assert.False(ember.IsVisible);

			// A check box never leaves the class in a third state.
			ember.IsChecked = null;
			Assert.False(ember.IsChecked.Value);
			wizard.RecursivelySetIsChecked(true);
			Assert.True(new List<CharacterClass> { wizard, evocation, ember }.All(c => c.IsChecked.Value));
		}

		[Fact]
		public void DeletingAClassUnlinksItAndItsSubclassesFromTheirSpells()
		{
			CharacterClass cleric = Class("Cleric");
			CharacterClass life = Class("Life Domain");
			Spell revivify = Spell("revivify");
			Assert.Contains(life, revivify.Classes);

			cleric.RemoveSelfAndChildrenFromSpells();

			Assert.All(cleric.GetAllChildren(), c => Assert.Empty(c.SpellList));
			Assert.DoesNotContain(cleric, revivify.Classes);
			Assert.DoesNotContain(life, revivify.Classes);
			Assert.DoesNotContain(Defaults.Spells, s => s.Classes.Intersect(cleric.GetAllChildren()).Any());
			// Other classes keep their links.
			Assert.Contains(Class("Paladin"), revivify.Classes);
			Assert.Contains(revivify, Class("Paladin").SpellList);
		}

		[Fact]
		public void GroupFilterPassesOnlyWhatEveryFilterPasses()
		{
			GroupFilter g = new GroupFilter();
			g.AddFilter(o => ((Spell)o).Level > 0);
			g.AddFilter(o => ((Spell)o).Ritual);
			// A spell passes only if every added filter returns true: Detect Magic, a 1st-level
			// ritual, passes, while Fireball, not a ritual, fails the second filter.
			Assert.True(g.Filter(Spell("detect_magic")));
			Assert.False(g.Filter(Spell("fireball")));
			Assert.False(g.Filter(Spell("guidance")));
		}
	}
}
