using SpellViewer.ViewModel;
using System.Windows;

namespace SpellViewer
{
	/// <summary>
	/// Edits the view model's SpellBeingEdited.
	/// </summary>
	public partial class SpellEditorWindow : Window
	{
		public SpellEditorWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A TreeView's SelectedItem cannot be bound, so the choice is handed on here.
		/// </summary>
		private void Classes_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			((SpellViewerVM)DataContext).SpellEditorSelectedClass = e.NewValue as CharacterClass;
		}
	}
}
