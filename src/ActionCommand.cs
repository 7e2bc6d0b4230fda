using System;
using System.Windows.Input;

namespace SpellViewer.ViewModel
{
	/// <summary>
	/// A command that is always enabled and hands its parameter to an action.
	/// </summary>
	public class ActionCommand<T> : ICommand
	{
		private readonly Action<T> m_action;

		public ActionCommand(Action<T> action)
		{
			m_action = action;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			m_action((T)parameter);
		}
	}
}
