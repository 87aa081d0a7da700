/*
 * Adapts an Action<T> and a parameterless Func<bool> to WPF's ICommand, passing the bound command
 * parameter to the action as T. Whether the command can run never depends on that parameter.
 */
using System;
using System.Windows.Input;

namespace WLSDMonitor.Common.MVVM
{
    /// <summary>
    /// 汎用的なICommand
    /// </summary>
    /// <typeparam name="T">引き渡す任意の型を指定する</typeparam>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _Execute;
        private readonly Func<bool> _CanExecute;

        /// <summary>
        /// ExecuteもしくはcanExecinveメソッドに影響するが変更された時に発生するイベントで、
        /// このコマンドの　ソースで－コマンドの実行可能性 をチェックする
        /// </summary>
        public event EventHandler CanExecuteChanged;


        /// <summary>
        /// ターゲットメソッド
        /// </summary>
        /// <param name="execute">実行するメソッド</param>
        /// <param name="canExecute">実行していい条件</param>
        public DelegateCommand(Action<T> execute, Func<bool> canExecute)
        {
            // Both delegates are checked here so later calls never need to test for null.
            if (execute == null)
            {
                throw new ArgumentNullException("DelegateCommand:execute");
            }

            if (canExecute == null)
            {
                throw new ArgumentNullException("DelegateCommand:canExecute");
            }

            _Execute = execute;
            _CanExecute = canExecute;
        }

        /// <summary>
        /// 実行メソッド
        /// </summary>
        /// <returns>実行が可能ならばtrue</returns>
        public bool CanExecute()
        {
            return this._CanExecute();
        }
        /// <summary>
        /// Same as CanExecute(); the parameter is not consulted.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return this._CanExecute();
        }
        public void Execute(object parameter)
        {
            // The cast throws InvalidCastException for a value of another type, and throws on null
            // when T is a non-nullable value type; for a reference type, null passes through.
            _Execute((T)parameter);
        }
    }
}
