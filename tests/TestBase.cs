using SpellViewer.Persistence;
using SpellViewer.ViewModel;
using System;
using System.IO;
using System.Linq;
using Xunit;

// Defaults and ConfigManager are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpellViewer.Tests
{
	/// <summary>
	/// Each test starts with the built-in data set and no saved spellbooks, in a folder of its
	/// own in place of the user's application-data folder.
	/// </summary>
	public abstract class TestBase
	{
		protected TestBase()
		{
			ConfigManager.Folder = Path.Combine(Path.GetTempPath(), "SpellViewerTests", Guid.NewGuid().ToString());
			ConfigManager.LoadSpellLists();
			Defaults.Unload();
			Defaults.Load();
		}

		protected static CharacterClass Class(string name)
		{
			// Defaults.GetClassByName names MessageBox, which Mono cannot load.
			return Defaults.CharacterClasses.SelectMany(c => c.GetAllChildren()).Single(c => c.Name == name);
		}

		protected static Spell Spell(string id)
		{
			return Defaults.GetSpellByID(id);
		}
	}
}
