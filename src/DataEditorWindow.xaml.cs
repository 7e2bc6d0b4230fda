using SpellViewer.ViewModel;
using System.Windows;

namespace SpellViewer
{
	/// <summary>
	/// Edits the class tree, the classes' spells, and the schools, sources and components.
	/// </summary>
	public partial class DataEditorWindow : Window
	{
		public DataEditorWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A TreeView's SelectedItem cannot be bound, so the choice is handed on here.
		/// </summary>
		private void Classes_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			((SpellViewerVM)DataContext).SelectedClass = e.NewValue as CharacterClass;
		}
	}
}
