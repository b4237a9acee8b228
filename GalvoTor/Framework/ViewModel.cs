namespace ValbeLia.GalvoTor.Framework
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Base of the dialogs' view models: property change notification and command bindings.
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Commands that already have a class binding on Window.
        /// </summary>
        private static readonly HashSet<ICommand> BoundCommands = new HashSet<ICommand>();

        private readonly Dictionary<ICommand, ExecutedRoutedEventHandler> handlers = new Dictionary<ICommand, ExecutedRoutedEventHandler>();

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Binds the command to the handler of this view model. A view model is not in the routed
        /// command path, so the binding is a class binding on Window that hands the command to the
        /// view model that is the window's DataContext.
        /// </summary>
        /// <param name="type">The view model type that owns the command.</param>
        /// <param name="command">The command.</param>
        /// <param name="handler">The handler.</param>
        protected void RegisterClassCommandBinding(Type type, RoutedUICommand command, ExecutedRoutedEventHandler handler)
        {
            this.handlers[command] = handler;

            lock (BoundCommands)
            {
                if (BoundCommands.Add(command))
                {
                    CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(command, OnExecuted, OnCanExecute));
                }
            }

            // The buttons asked CanExecute before the window had this view model as DataContext;
            // the requery runs once the window is shown.
            CommandManager.InvalidateRequerySuggested();
        }

        private static ExecutedRoutedEventHandler FindHandler(object sender, ICommand command)
        {
            ExecutedRoutedEventHandler handler = null;
            var viewModel = (sender as FrameworkElement)?.DataContext as ViewModel;
            viewModel?.handlers.TryGetValue(command, out handler);
            return handler;
        }

        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FindHandler(sender, e.Command)?.Invoke(sender, e);
        }

        private static void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FindHandler(sender, e.Command) != null;
        }

        #endregion
    }
}
