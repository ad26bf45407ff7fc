/*
 * Wraps another ICommand in a Freezable so that it can be declared as a resource, bound through
 * its Command dependency property, and used wherever an ICommand is expected. CanExecute and
 * Execute delegate to the wrapped command. The property-changed callback moves the subscription to
 * the inner command's CanExecuteChanged, so that its notifications are raised again with this
 * wrapper as sender.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Evravel.ViewUtils
{
    public class CommandReference : Freezable, ICommand
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference), new PropertyMetadata(new PropertyChangedCallback(OnCommandChanged)));

        public CommandReference()
        {
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool CanExecute(object parameter)
        {
            // With no inner command set, the wrapper reports that it cannot run instead of
            // throwing.
            return Command != null && Command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // Assumes Command is set, so callers should check CanExecute first.
            Command.Execute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        private void OnInnerCanExecuteChanged(object sender, EventArgs e)
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                // The sender is the wrapper rather than the inner command, so listeners see the
                // object they actually subscribed to.
                handler(this, e);
            }
        }

        /// <summary>
        /// Moves the forwarding of CanExecuteChanged from the replaced command to the new one.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandReference commandReference = d as CommandReference;

            ICommand oldCommand = e.OldValue as ICommand;
            ICommand newCommand = e.NewValue as ICommand;

            if (oldCommand != null)
            {
                // Without this detach, a replaced command would keep raising this wrapper's event
                // and keep the wrapper referenced.
                oldCommand.CanExecuteChanged -= commandReference.OnInnerCanExecuteChanged;
            }
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += commandReference.OnInnerCanExecuteChanged;
            }
        }

        /// <summary>
        /// Freezable cloning and freezing need a fresh instance of the concrete type; the Freezable
        /// copy logic then fills in the Command value.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CommandReference();
        }
    }
}
