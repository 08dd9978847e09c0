/*
 * Builds a WPF window bound to its own view model, and handles an Enter routed command by moving
 * focus onward from a focused text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PTest
{
	public partial class PTestView : Window
	{
		#region Declarations

		private readonly PTestViewModel _viewModel;

		public static RoutedCommand EnterKeyCmd = new RoutedCommand();
		#endregion
		
		public PTestView()
		{
			_viewModel = new PTestViewModel();
			this.InitializeComponent();
			this.DataContext = _viewModel;
		}

		public void OnEnterExecuted(Object sender, ExecutedRoutedEventArgs args)
		{
			var keyboardFocus = FocusManager.GetFocusedElement(this);
			var txtBox = keyboardFocus as TextBox;
			// If focus is not on a text box, nothing moves; Wrapped sends focus back to the first
			// element after the last.
			txtBox?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
		}
	}
}
