/*
 * A spell school as a filter option, adding nothing to FilterOption.
 */
namespace SpellViewer.ViewModel
{
	public class SpellSchool : FilterOption
	{
		public SpellSchool(string name, bool isHomebrew, bool isUnearthedArcana)
			: base(name, isHomebrew, isUnearthedArcana)
		{
		}
	}
}
