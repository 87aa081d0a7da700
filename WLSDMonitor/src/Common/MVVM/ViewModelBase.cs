/*
 * Base for view models: subclasses call CallPropertyChanged with a property name to raise
 * PropertyChanged, so listeners learn which property changed.
 */
using System.ComponentModel;

namespace WLSDMonitor.Common.MVVM
{
    /// <summary>
    /// ビューモデルの基底クラス
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// プロパティ変更イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更を通知する
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        protected void CallPropertyChanged(string propertyName)
        {
            // With no handler attached, the null-conditional call raises nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
