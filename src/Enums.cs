namespace SpellViewer.ViewModel
{
	// Each value is an index into its Defaults list (Spell's first constructor reads them so),
	// so the order here is the order in which Defaults.Load adds the entries.

	public enum School
	{
		Abjuration,
		Conjuration,
		Divination,
		Enchantment,
		Evocation,
		Illusion,
		Necromancy,
		Transmutation
	}

	public enum Component
	{
		V,
		S,
		M,
		/// <summary>Every component in Defaults.SpellComponents.</summary>
		All
	}

	public enum Source
	{
		PHB,
		XGE,
		UA,
		Homebrew
	}
}
