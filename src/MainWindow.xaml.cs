using SpellViewer.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace SpellViewer
{
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			DataContext = new SpellViewerVM();
		}

		private SpellViewerVM VM { get { return (SpellViewerVM)DataContext; } }

		private void NewSpell_Click(object sender, RoutedEventArgs e)
		{
			OpenSpellEditor(true, false);
		}

		private void DuplicateSpell_Click(object sender, RoutedEventArgs e)
		{
			if (VM.SelectedSpell != null) OpenSpellEditor(true, true);
		}

		private void EditSpell_Click(object sender, RoutedEventArgs e)
		{
			if (VM.SelectedSpell != null) OpenSpellEditor(false, false);
		}

		/// <summary>
		/// The editors are modeless; the view model's CanOpen flags keep a second copy from
		/// opening until the first is closed.
		/// </summary>
		private void OpenSpellEditor(bool create, bool dup)
		{
			VM.OpenSpellEditor(create, dup);
			SpellEditorWindow w = new SpellEditorWindow() { DataContext = VM, Owner = this };
			w.Closed += (s, e) => VM.CloseSpellEditor();
			w.Show();
		}

		private void DataEditor_Click(object sender, RoutedEventArgs e)
		{
			VM.OpenDataEditor();
			DataEditorWindow w = new DataEditorWindow() { DataContext = VM, Owner = this };
			w.Closed += (s, args) => VM.CloseDataEditor();
			w.Show();
		}

		/// <summary>
		/// The edited data set is kept for the next start; the spellbooks are saved at every
		/// change.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			VM.svm.SaveDataSet();
		}
	}
}
