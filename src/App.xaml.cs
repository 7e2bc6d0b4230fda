using System.Windows;

namespace SpellViewer
{
	public partial class App : Application
	{
	}
}
