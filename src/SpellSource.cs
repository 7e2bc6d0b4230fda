/*
 * A spell's source book as a filter option, adding nothing more.
 */
namespace SpellViewer.ViewModel
{
	public class SpellSource : FilterOption
	{
		public SpellSource(string name, bool isHomebrew, bool isUnearthedArcana)
			: base(name, isHomebrew, isUnearthedArcana)
		{
		}
	}
}
