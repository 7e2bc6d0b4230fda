using System;
using System.Windows.Input;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// A command that runs a delegate and asks another whether it may run.
	/// </summary>
	public class RelayCommand : ICommand
	{
		private readonly Action<object> m_execute;
		private readonly Predicate<object> m_canExecute;

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			m_execute = execute;
			m_canExecute = canExecute;
		}

		/// <summary>
		/// The view models raise no change of their own for most of what CanExecute reads (such
		/// as the selected spell), so WPF's requery after each input stands in for it.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return m_canExecute(parameter);
		}

		public void Execute(object parameter)
		{
			m_execute(parameter);
		}
	}
}
