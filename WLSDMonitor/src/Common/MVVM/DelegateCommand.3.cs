/*
 * Wraps delegates as WPF ICommand objects in two forms: a generic one that casts the command
 * parameter to T, and a parameterless one that ignores it. Both constructors reject null
 * delegates. CanExecute always defers to the supplied predicate without looking at the parameter.
 */
using System;
using System.Windows.Input;

namespace WLSDMonitor.Common.MVVM
{
    /// <summary>
    /// 汎用コマンド
    /// </summary>
    /// <typeparam name="T">パラメータの型</typeparam>
    public class DelegateCommand<T> : ICommand
    {
        // コマンド実行時のアクション(処理)
        private readonly Action<T> _Execute;
        // コマンドが実行可能か
        private readonly Func<bool> _CanExecute;
        //コマンド実行可否イベント
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="execute">処理内容c</param>
        /// <param name="canExecute">実行可否認証用</param>
        public DelegateCommand(Action<T> execute, Func<bool> canExecute)
        {
            // Passing null for either delegate throws ArgumentNullException at construction, so
            // Execute and CanExecute never meet a null delegate.
            _Execute = execute ?? throw new ArgumentNullException("DelegateCommand:execute");
            _CanExecute = canExecute ?? throw new ArgumentNullException("DelegateCommand:canExecute");

        }
        public bool CanExecute()
        {
            return _CanExecute();
        }

        public bool CanExecute(object parameter)
        {
            return _CanExecute();
        }

        public void Execute(object parameter)
        {
            // The parameter is cast directly to T. A parameter of another type throws
            // InvalidCastException, and a null parameter throws when T is a value type.
            _Execute((T)parameter);
        }
    }
    /// <summary>
    /// 汎用コマンド
    /// </summary>
    public class DelegateCommand : ICommand
    {
        // コマンド実行時のアクション(処理)
        private readonly Action _Execute;
        // コマンドが実行可能か
        private readonly Func<bool> _CanExecute;
        //コマンド実行可否イベント
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="execute">処理内容c</param>
        /// <param name="canExecute">実行可否認証用</param>
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _Execute = execute ?? throw new ArgumentNullException("DelegateCommand:execute");
            _CanExecute = canExecute ?? throw new ArgumentNullException("DelegateCommand:canExecute");

        }
        /// <summary>
        /// コマンド実行可否確認メソッド
        /// </summary>
        /// <returns>実行可能： ture　実行不能:fales</returns>
        public bool CanExecute(object parameter)
        {
            return _CanExecute();
        }
        /// <summary>
        /// コマンド実行
        /// </summary>
        public void Execute()
        {
            _Execute();
        }

        /// <summary>
        /// The binding's parameter is discarded and the stored action runs without arguments.
        /// </summary>
        public void Execute(object parameter)
        {
            _Execute();
        }
    }
}
