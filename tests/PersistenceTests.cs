/*
 * Tests ConfigManager's storage of spellbooks in the per-test folder that TestBase sets: saving,
 * replacing by ID, reading back, deleting, and moving spell IDs when a spell is renamed. Spellbook
 * builds one config section with two spells, one prepared entry, one slot counter and one innate
 * counter, so each test has every kind of entry to check.
 */
using SpellViewer.Persistence;
using System.Linq;
using Xunit;

namespace SpellViewer.Tests
{
	public class PersistenceTests : TestBase
	{
		private static SpellListConfigSection Spellbook(string id, string name, string spellId)
		{
			SpellListConfigSection c = new SpellListConfigSection(id, name);
			c.Spells.Add(new SpellConfigSection(spellId));
			c.Spells.Add(new SpellConfigSection("shield"));
			c.Prepared.Add(new SpellConfigSection(spellId));
			c.Slots.Add(new SpellUsageConfigSection("1st-Level", 2, 4));
			c.Innate.Add(new SpellUsageConfigSection(spellId, 1, 3));
			return c;
		}

		[Fact]
		public void SavedSpellbookReadsBackWholeAndDeletedOneIsGone()
		{
			ConfigManager.SaveSpellList(Spellbook("a", "First", "fireball"));
			ConfigManager.SaveSpellList(Spellbook("b", "Second", "wish"));
			// Saving under a key that is there already replaces that spellbook.
			ConfigManager.SaveSpellList(Spellbook("a", "Renamed", "fireball"));

			SpellListConfigSection read = ConfigManager.LoadSpellLists().Single(c => c.ID == "a");
			Assert.Equal(2, ConfigManager.LoadSpellLists().Count);
			Assert.Equal("Renamed", read.Name);
			Assert.Equal(new[] { "fireball", "shield" }, read.Spells.Select(s => s.ID));
			Assert.Equal("fireball", read.Prepared.Single().ID);
			Assert.Equal(new[] { 2, 4 }, new[] { read.Slots["1st-Level"].Current, read.Slots["1st-Level"].Max });
			Assert.Equal(new[] { 1, 3 }, new[] { read.Innate["fireball"].Current, read.Innate["fireball"].Max });
			// Shield is in the spell list but has no innate entry, so looking it up by ID gives
			// null rather than failing.
			Assert.Null(read.Innate["shield"]);

			ConfigManager.DeleteSpellList(read);
			Assert.Equal("b", ConfigManager.LoadSpellLists().Single().ID);
		}

		[Fact]
		public void RenamingSpellMovesItsIdInEverySavedSpellbook()
		{
			ConfigManager.SaveSpellList(Spellbook("a", "First", "fireball"));
			ConfigManager.SaveSpellList(Spellbook("b", "Second", "fireball"));

			// Renaming rewrites the ID in each saved spellbook's spell, prepared and innate
			// entries, while the slot keyed by its level is untouched.
			Spell("fireball").Name = "Mage's Fire-Ball";

			foreach (SpellListConfigSection c in ConfigManager.LoadSpellLists())
			{
				Assert.Equal(new[] { "mages_fire_ball", "shield" }, c.Spells.Select(s => s.ID));
				Assert.Equal("mages_fire_ball", c.Prepared.Single().ID);
				Assert.Equal("mages_fire_ball", c.Innate.Single().ID);
				Assert.Equal("1st-Level", c.Slots.Single().ID);
			}
		}

		[Fact]
		public void RemovingByIdOrByItemLeavesTheOthers()
		{
			SpellListConfigSection c = Spellbook("a", "First", "fireball");
			// Spells.Remove takes an ID and Innate.Remove takes the entry itself; neither touches
			// Prepared, which still holds fireball.
			c.Spells.Remove("fireball");
			c.Innate.Remove(c.Innate["fireball"]);
			Assert.Equal("shield", c.Spells.Single().ID);
			Assert.Empty(c.Innate);
			Assert.Single(c.Prepared);
		}
	}
}
